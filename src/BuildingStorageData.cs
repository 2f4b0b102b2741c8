/// <summary>
/// One stored, not-yet-placed object: its GUID and the template it shows as. Several entries can
/// share a template.
/// </summary>
public class BuildingStorageData
{
    /// <summary>
    /// 該輛物件的GUID,可以用此GUID反查到單位
    /// </summary>
    public int BuindingGUID;
    /// <summary>
    /// 該輛物件的模板
    /// </summary>
    public S_Unit_Tmp Tmp;
}
