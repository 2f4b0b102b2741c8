/*
 * Declares the JSON message classes for base editing, units, buildings, god powers, traps,
 * citizens, visitors and zone chat, with no logic of their own. Each class sets PKID from PacketID
 * in a field initializer, so a new instance already carries its packet id. Most requests pair with
 * a StoC result that repeats the request's key fields next to a result enum. A reply can therefore
 * be matched to its request from the packet alone. UnitDestroy, UnitMove, BuildingRepair and
 * BusinessHarvest have no result class declared here, and BuildingCompleted has no request.
 */
using GameFramework;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The arrays form three groups by suffix, R, B and D. Only the R group carries template ids beside
/// its GUIDs and coordinates.
/// </summary>
public class JSONPG_CtoS_MultiEdit
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_MultiEdit;
	public int[] GUIDs_R;
	public int[] TmpIDs_R;
	public int[] Xs_R;
	public int[] Ys_R;
	public int[] GUIDs_B;
	public int[] Xs_B;
	public int[] Ys_B;
	public int[] GUIDs_D;
	public int[] Xs_D;
	public int[] Ys_D;
}

/// <summary>
/// Only a result code comes back, so a failure gives no detail on which entry caused it.
/// </summary>
public class JSONPG_StoC_MultiEditResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_MultiEditResult;
	public ENUM_MultiEditResult emResult;
}

/// <summary>
/// emType selects the unit kind, and the result repeats all five key fields of this request.
/// </summary>
public class JSONPG_CtoS_UnitCreate
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_UnitCreate;
	public ENUM_UnitType emType;
	public int iGUID;
	public int iTmpID;
	public int x;
	public int y;
}

public class JSONPG_StoC_UnitCreateResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_UnitCreateResult;
	public ENUM_UnitCreateResult emResult;
	public ENUM_UnitType emType;
	public int iGUID;
	public int iTmpID;
	public int x;
	public int y;
}

/// <summary>
/// Identifies the unit to cancel by kind and GUID only.
/// </summary>
public class JSONPG_CtoS_UnitCreateCancel
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_UnitCreateCancel;
	public ENUM_UnitType emType;
	public int iGUID;
}

public class JSONPG_StoC_UnitCreateCancelResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_UnitCreateCancelResult;
	public ENUM_UnitCreateCancelResult emResult;
	public ENUM_UnitType emType;
	public int iGUID;
}

/// <summary>
/// Destroy and move are sent with no result type declared alongside them.
/// </summary>
public class JSONPG_CtoS_UnitDestroy
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_UnitDestroy;
	public ENUM_UnitType emType;
	public int iGUID;
}

public class JSONPG_CtoS_UnitMove
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_UnitMove;
	public ENUM_UnitType emType;
	public int iGUID;
	public int iNewX;
	public int iNewY;
}

public class JSONPG_CtoS_BuildingUpgrade
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_BuildingUpgrade;
	public int iGUID;
}

public class JSONPG_StoC_BuildingUpgradeResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_BuildingUpgradeResult;
	public ENUM_BuildingUpgradeResult emResult;
	public int iGUID;
}

public class JSONPG_CtoS_BuildingUpgradeCancel
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_BuildingUpgradeCancel;
	public int iGUID;
}

/// <summary>
/// The class name and the enum both end in Rs rather than Result, so lookups must use these exact
/// names.
/// </summary>
public class JSONPG_StoC_BuildingUpgradeCancelRs
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_BuildingUpgradeCancelRs;
	public ENUM_BuildingUpgradeCancelRs emResult;
	public int iGUID;
}

/// <summary>
/// Carries nothing but PKID, so the packet id alone makes up the request.
/// </summary>
public class JSONPG_CtoS_BuildingRepair
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_BuildingRepair;
}

public class JSONPG_CtoS_BusinessHarvest
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_BusinessHarvest;
	public int iBuildingGUID;
	public int iCount;
}

/// <summary>
/// God powers are keyed by slot position, not GUID. Create and its cancel carry a count, but
/// upgrade does not.
/// </summary>
public class JSONPG_CtoS_GodPowerCreate
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_GodPowerCreate;
	public int iPos;
	public int iCount;
}

public class JSONPG_StoC_GodPowerCreateResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_GodPowerCreateResult;
	public ENUM_GodPowerCreateResult emResult;
	public int iPos;
	public int iCount;
}

public class JSONPG_CtoS_GodPowerCreateCancel
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_GodPowerCreateCancel;
	public int iPos;
	public int iCount;
}

public class JSONPG_StoC_GodPowerCreateCancelResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_GodPowerCreateCancelResult;
	public ENUM_GodPowerCreateCancelResult emResult;
	public int iPos;
	public int iCount;
}

public class JSONPG_CtoS_GodPowerUpgrade
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_GodPowerUpgrade;
	public int iPos;
}

public class JSONPG_StoC_GodPowerUpgradeResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_GodPowerUpgradeResult;
	public ENUM_GodPowerUpgradeResult emResult;
	public int iPos;
}

public class JSONPG_CtoS_GodPowerUpgradeCancel
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_GodPowerUpgradeCancel;
	public int iPos;
}

/// <summary>
/// The class name ends in Rs while its enum ends in Result.
/// </summary>
public class JSONPG_StoC_GodPowerUpgradeCancelRs
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_GodPowerUpgradeCancelRs;
	public ENUM_GodPowerUpgradeCancelResult emResult;
	public int iPos;
}

/// <summary>
/// Both the castle level and the gift slot are echoed in the result.
/// </summary>
public class JSONPG_CtoS_GetVisitorGift
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_GetVisitorGift;
	public int iCastleLv_C;
	public int iGiftPos;
}

public class JSONPG_StoC_GetVisitorGiftResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_GetVisitorGiftResult;
	public ENUM_GetVisitorGiftResult emResult;
	public int iCastleLv_C;
	public int iGiftPos;
}

/// <summary>
/// Keyed by the trap GUID plus its template id, both echoed back.
/// </summary>
public class JSONPG_CtoS_TrapCreate
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_TrapCreate;
	public int iGUID;
	public int iTmpID;
}

public class JSONPG_StoC_TrapCreateResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_TrapCreateResult;
	public ENUM_TrapCreateResult emResult;
	public int iGUID;
	public int iTmpID;
}

/// <summary>
/// Two GUID arrays are sent, and the result reports only a code.
/// </summary>
public class JSONPG_CtoS_TrapSetup
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_TrapSetup;
	public int[] TrapGUIDs;
	public int[] RoadGUIDs;
}

public class JSONPG_StoC_TrapSetupResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_TrapSetupResult;
	public ENUM_TrapSetupResult emResult;
}


/// <summary>
/// Server-pushed, with no request class; emType tells which kind of completion happened.
/// </summary>
public class JSONPG_StoC_BuildingCompleted
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_BuildingCompleted;
	public ENUM_BuildingCompletedType emType;
	public int iGUID;
}

public class JSONPG_CtoS_BuildingAssign
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_BuildingAssign;
	public int iBuildingGUID;
	public int iPos;
	public int iCitizenGUID;
}

/// <summary>
/// iOrgCitizenGUID is the one field beyond the request's own values.
/// </summary>
public class JSONPG_StoC_BuildingAssignResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_BuildingAssignResult;
	public ENUM_BuildingAssignResult emResult;
	public int iBuildingGUID;
	public int iPos;
	public int iCitizenGUID;
	public int iOrgCitizenGUID;
}

/// <summary>
/// Addresses a defense position by building GUID, slot and index, all echoed back.
/// </summary>
public class JSONPG_CtoS_SetBunkerDefPos
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_SetBunkerDefPos;
	public int iBuildingGUID;
	public int iPos;
	public int iDefPosIndex;
}

public class JSONPG_StoC_SetBunkerDefPosResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_SetBunkerDefPosResult;
	public ENUM_SetBunkerDefPosResult emResult;
	public int iBuildingGUID;
	public int iPos;
	public int iDefPosIndex;
}

/// <summary>
/// Several source GUIDs are sent for one target, and the result returns only the target GUID.
/// </summary>
public class JSONPG_CtoS_CitizenIntensify
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_CitizenIntensify;
	public int iGUID;
	public int[] SourceGUIDList;
}

public class JSONPG_StoC_CitizenIntensifyResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_CitizenIntensifyResult;
	public ENUM_CitizenIntensifyResult emResult;
	public int iGUID;
}

public class JSONPG_CtoS_CitizenEvolution
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_CitizenEvolution;
	public int iType;
	public int iGUID;
}

public class JSONPG_StoC_CitizenEvolutionResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_CitizenEvolutionResult;
	public ENUM_CitizenEvolutionResult emResult;
	public int iType;
	public int iGUID;
}

/// <summary>
/// The lock state is an int, not a bool, in both request and result.
/// </summary>
public class JSONPG_CtoS_SetCitizenStaffLock
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_SetCitizenStaffLock;
	public int iGUID;
	public int iLock;
}

public class JSONPG_StoC_SetCitizenStaffLockResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_SetCitizenStaffLockResult;
	public ENUM_SetCitizenStaffLockResult emResult;
	public int iGUID;
	public int iLock;
}

/// <summary>
/// emType selects the deploy action for a barrack slot and citizen.
/// </summary>
public class JSONPG_CtoS_BarrackDeploy
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_BarrackDeploy;
	public ENUM_BarrackDeployType emType;
	public int iPos;
	public int iCitizenGUID;
}

public class JSONPG_StoC_BarrackDeployResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_BarrackDeployResult;
	public ENUM_BarrackDeployResult emResult;
	public ENUM_BarrackDeployType emType;
	public int iPos;
	public int iCitizenGUID;
}

/// <summary>
/// The price is sent by the client and echoed by the server.
/// </summary>
public class JSONPG_CtoS_VisitorEmploy
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_VisitorEmploy;
	public int iTmpID;
	public int iPrice;
}

public class JSONPG_StoC_VisitorEmployResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_VisitorEmployResult;
	public ENUM_VisitorEmployResult emResult;
	public int iTmpID;
	public int iPrice;
}

/// <summary>
/// Targets a role by numeric id and a string open id; the result holds only a code.
/// </summary>
public class JSONPG_CtoS_VisitSomeone
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_VisitSomeone;
	public int iRoleDBID;
	public string strOpenID;
}

public class JSONPG_StoC_VisitSomeoneResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_VisitSomeoneResult;
	public ENUM_VisitSomeoneResult emResult;
}

/// <summary>
/// Free text is sent as is; the result holds only a code.
/// </summary>
public class JSONPG_CtoS_SendZoneMsg
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_SendZoneMsg;
	public string strContent;
}

public class JSONPG_StoC_SendZoneMsgResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_SendZoneMsgResult;
	public ENUM_SendZoneMsgResult emResult;
}
