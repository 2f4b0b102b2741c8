//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_BuildingCompletedType
{
    /// <summary>
    /// FlashDOne starts at 1, so Offline is 2 and OfflineRival is 3; no member is 0.
    /// </summary>
    ENUM_BuildingCompletedType_FlashDOne = 1,
    ENUM_BuildingCompletedType_Offline,
    ENUM_BuildingCompletedType_OfflineRival,
}
