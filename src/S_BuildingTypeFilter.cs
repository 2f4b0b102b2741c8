/// <summary>
/// Holds building-list filter state: a sort type that starts as Gold, and six type flags that the
/// constructor sets to true.
/// </summary>
public class S_BuildingTypeFilter
{
    /// <summary>
    /// 类型
    /// </summary>
    public ENUM_BuildingListBuildingSortType m_Type;
    /// <summary>
    /// 类型
    /// </summary>
    public bool[] type = new bool[6];

    public S_BuildingTypeFilter()
    {
        m_Type = ENUM_BuildingListBuildingSortType.Gold;
        for (int i = 0; i < type.Length; i++)
        {
            type[i] = true;
        }
    }
}

/// <summary>
/// 建筑属性排序
/// </summary>
public class S_BuildingAttributeSort
{
    public ENUM_BuildingListAttributeSortType sortType;
    /// <summary>
    /// The empty constructor leaves this false, so a new sort starts unreversed.
    /// </summary>
    public bool reverseSort;

    public S_BuildingAttributeSort()
    {
    }
}
