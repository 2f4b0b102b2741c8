/// <summary>
/// 開始進行PVE戰鬥(C)
/// </summary>
public class JSONPG_CtoS_StartPveGame
{
    public int   PKID = 2500;
    /// <summary>
    /// Type 0 only previews the rival; type 1 fetches the real data and starts the battle.
    /// </summary>
    public int   iType;                  // 0: 預覽資料, 1: 取得實際資料
    /// <summary>
    /// For example, 23 means the fourth level (index 3) of map 2.
    /// </summary>
    public int   iTmpID;                 // PveID (MapID*10 + LevelIndex)
    /// <summary>
    /// Lets the server tell whether the rival has changed since the preview was taken.
    /// </summary>
    public uint  uiLastLogoutTime;       // 預覽資料時記錄之對手上次登出時間
}
