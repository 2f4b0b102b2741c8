/// <summary>
/// One display row: a template and how many stored entries share it, as counted by
/// ProduceBuildingShowData.
/// </summary>
public class BuildingShowData
{
    /// <summary>
    /// 該輛物件的模板
    /// </summary>
    public S_Unit_Tmp Tmp;
    /// <summary>
    /// 該輛物件擁有的數量
    /// </summary>
    public int Amount;
}
