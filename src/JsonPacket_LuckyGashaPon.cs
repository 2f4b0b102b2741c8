/*
 * Defines JSON payloads for claiming a time-card bonus and for using an item, each request paired
 * with a server result type. Every class fixes its packet ID in the PKID field initializer.
 */
using UnityEngine;

#region Room Time Card

//5. C -> S
public class JSONPG_CtoS_GetTimeCardBonus//422
{
	
	public int PKID = 422; //ENUM_JSONPG_CtoS_GetTimeCardBonus
};

//5-1. S -> C
public class JSONPG_StoC_GetTimeCardBonusResult//423
{
	public ENUM_GetTimeCardBonusResult emResult;
	
	public int PKID = 423; //ENUM_JSONPG_StoC_GetTimeCardBonusResult
};

#endregion

#region Use Item

//9. C -> S
public class JSONPG_CtoS_UseItem//424
{
	public int				iGUID;
	
	public int PKID = 424; //ENUM_JSONPG_CtoS_UseItem
};

//9-1. S -> C
public class JSONPG_StoC_UseItemResult//425
{
	public ENUM_UseItemResult emResult;
	public int				iGUID;
	
	public int PKID = 425; //ENUM_JSONPG_StoC_UseItemResult
};

#endregion
