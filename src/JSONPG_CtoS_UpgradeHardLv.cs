/// <summary>
/// 升級地圖難度(C)
/// </summary>
public class JSONPG_CtoS_UpgradeHardLv
{
    public int PKID = 2505;
    /// <summary>
    /// Must be between 0 and 9; the client checks this before sending.
    /// </summary>
    public int iMapIndex;
}
