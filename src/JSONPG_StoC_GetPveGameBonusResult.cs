/// <summary>
/// 取得進行PVE戰鬥的獎勵回復(S)
/// </summary>
public class JSONPG_StoC_GetPveGameBonusResult
{
    public int                        PKID = 2504;
    /// <summary>
    /// A non-success result opens an error box, but the handler still ends combat when the game is
    /// in combat mode.
    /// </summary>
    public ENUM_GetPveGameBonusResult emResult;
    /// <summary>
    /// The handler divides this by 10 to index pveData.hardLv.
    /// </summary>
    public int                        iTmpID;
    public int                        iScore;
    public int                        iGold;
    public int                        iSP;
    public int                        iExtraBonusA;
    public int                        iExtraBonusB;
    public int                        iExtraBonusC;
}
