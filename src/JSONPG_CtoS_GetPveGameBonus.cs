/// <summary>
/// 取得進行PVE戰鬥的獎勵(C)
/// </summary>
public class JSONPG_CtoS_GetPveGameBonus
{
    /// <summary>
    /// Packet ID 2503. JsonSlot_Pve.GetPveGameBonus fills the fields below, and the reply it
    /// handles carries PKID 2504.
    /// </summary>
    public int   PKID = 2503;
    public int   iTmpID;
    /// <summary>
    /// GetPveGameBonus sends only scores from 1 to 3 and non-negative gold and SP.
    /// </summary>
    public int   iScore;
    public int   iGold;
    public int   iSP;
    public int   iExtraBonusA;
    public int   iExtraBonusB;
    public int   iExtraBonusC;
}
