/// <summary>
/// 升級地圖難度回復(S)
/// </summary>
public class JSONPG_StoC_UpgradeHardLvResult
{
    /// <summary>
    /// On success, level positions iMapIndex*10 through iMapIndex*10+7 are reset.
    /// </summary>
    public int iMapIndex;
    public int PKID = 2506;
    public ENUM_UpgradeHardLvResult emResult;
}
