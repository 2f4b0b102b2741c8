/*
 * Plain data records shared across the game: grid coordinates, the state of one combat, its finish
 * summary, damage taken from one attacker, item-mall purchase counts, PVP ranking rows and zone
 * chat messages. Only S_CombatData has behaviour, an Init that resets its per-battle values.
 */
using System;


public class S_coor 
{
	public int x;
	public int y;
}

public class S_CombatData
{
	public ulong combatDBID;
	public ENUM_PrepareCombatMode mode;
	public int rivalPos;
	public int atkRoleDBID;
	public int resGold;
	public int resSP;
	public DateTime createTime;
	public int totalBuildingHP; //Info by server
	public int checkLV;

	public int defRoleDBID;
	public string defGName;
	public int defGIcon1;
	public int defGIcon2;
	public int defGIcon3;
	
	//Local information
	public ENUM_CombatSysType combatMode;
	public bool isPreview;
	public string accountName;	
	public int gotedGold;
	public int gotedSP;
	public int gotedPercent;
	public float combatStartTime;
	public float battleConfirmStartTime;
	public float combatTimer;
	public float battleConfirmTimer;
	public int buildingCounter;	//摧毀的建築物數量
	public int bizCounter;
	public int bizTotal;
	public int defCounter;
	public int defTotal;
	public int starCounter;
	public bool starChecker;
	public bool percentChecker50;
	public bool percentChecker75;
	public DateTime lastDispatchTime;
	public int spentItemMallPointSum;
	public ENUM_CombatState state;
	public bool isPve;			//AtkerSide isPve? 
	public int pveGuid;
	public float defAtkGoldResRatio;
	public float defAtkSPResRatio;

	/// <summary>
	/// Init resets only the listed fields. Others, such as mode, resGold, resSP, bizCounter,
	/// defCounter, state and isPve, keep whatever they held, so a reused instance carries them over
	/// unless they are set elsewhere.
	/// </summary>
	public void Init()
	{
		atkRoleDBID = 0;
		defRoleDBID = 0;		
		gotedGold = 0;
		gotedSP = 0;
		gotedPercent = 0;
		combatStartTime = 0;
		combatTimer = 0;
		buildingCounter = 0;	//摧毀的建築物數量	
		starCounter = 0;
		starChecker = false;
		percentChecker50 = false;
		percentChecker75 = false;
		// The Unix epoch start means any later recorded dispatch time compares as newer.
		lastDispatchTime = new DateTime(1970, 1, 1);
		spentItemMallPointSum = 0;
		// Uses GameDefine.INVALID_GUID (-1) rather than 0, so a real PVE GUID of 0 stays distinct
		// from the reset value.
		pveGuid = GameDefine.INVALID_GUID;
	}
}

public class S_FinishCombatData
{
	public int gotGold;
	public int gotSP;

	public int score;
	public int damagePercent;
    public int bCountCan_All;
    public int bCountCan_Biz;
    public int bCountCan_Def;
    public int bCountGot_All;
    public int bCountGot_Biz;
    public int bCountGot_Def;
    public int troopCost;
	public int gmCost;
    public int gpCost;
    public int imCost;
    public int tacticalCostA;
    public int tacticalCostB;
}

public class S_UnderAttackData
{
	public ENUM_AttackerType attackType;
	public int guid;
	public int totalDmg;	
}

public class S_ItemMallBuyHistory
{
    public int itemDBFID;
    public int count;
}

public class S_PVPChart
{
	public int rank;
	public int pvpExp;
	public int roleDBID; 
    public string roleName;
	public string openID;
    public string guildName;
	
	public int icon1;
	public int icon2;
	public int icon3;
	public int gameLv;
}

public class S_ZoneMessageData
{
	public int roleDBID;
	public string roleName;
    public DateTime CreateTime;
	public string content;
}
