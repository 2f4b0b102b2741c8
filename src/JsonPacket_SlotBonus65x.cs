using UnityEngine;

#region SrocToClient

//S->C Sync 洗牌獎勵資料

public class JSONPG_StoC_RoleSync_RoleSlotBonusData_All
{
	/// <summary>
	/// Flattened form of S_SlotBonusData: fields _0 to _13 fill the two 14-entry arrays.
	/// </summary>
	public int				iRoleDBID;
	public int				iPayCount;			//付費次數
	public int				iFreeSlotCount;		//免費次數
	public string			RefreshTime;		//上次免費刷新時間
	public string			AvailableTime;		//上次免費領取時間
	
	public int				iSlotBoxTmpID_0;	//各洗牌獎勵編號
	public int				iState_0;			//各洗牌狀態，0:未洗牌;1:已洗牌;2:已領取
	public int				iSlotBoxTmpID_1;	//各洗牌獎勵編號
	public int				iState_1;			//各洗牌狀態，0:未洗牌;1:已洗牌;2:已領取
	public int				iSlotBoxTmpID_2;	//各洗牌獎勵編號
	public int				iState_2;			//各洗牌狀態，0:未洗牌;1:已洗牌;2:已領取
	public int				iSlotBoxTmpID_3;	//各洗牌獎勵編號
	public int				iState_3;			//各洗牌狀態，0:未洗牌;1:已洗牌;2:已領取
	public int				iSlotBoxTmpID_4;	//各洗牌獎勵編號
	public int				iState_4;			//各洗牌狀態，0:未洗牌;1:已洗牌;2:已領取
	public int				iSlotBoxTmpID_5;	//各洗牌獎勵編號
	public int				iState_5;			//各洗牌狀態，0:未洗牌;1:已洗牌;2:已領取
	public int				iSlotBoxTmpID_6;	//各洗牌獎勵編號
	public int				iState_6;			//各洗牌狀態，0:未洗牌;1:已洗牌;2:已領取
	public int				iSlotBoxTmpID_7;	//各洗牌獎勵編號
	public int				iState_7;			//各洗牌狀態，0:未洗牌;1:已洗牌;2:已領取
	public int				iSlotBoxTmpID_8;	//各洗牌獎勵編號
	public int				iState_8;			//各洗牌狀態，0:未洗牌;1:已洗牌;2:已領取
	public int				iSlotBoxTmpID_9;	//各洗牌獎勵編號
	public int				iState_9;			//各洗牌狀態，0:未洗牌;1:已洗牌;2:已領取
	public int				iSlotBoxTmpID_10;	//各洗牌獎勵編號
	public int				iState_10;			//各洗牌狀態，0:未洗牌;1:已洗牌;2:已領取
	public int				iSlotBoxTmpID_11;	//各洗牌獎勵編號
	public int				iState_11;			//各洗牌狀態，0:未洗牌;1:已洗牌;2:已領取
	public int				iSlotBoxTmpID_12;	//各洗牌獎勵編號
	public int				iState_12;			//各洗牌狀態，0:未洗牌;1:已洗牌;2:已領取
	public int				iSlotBoxTmpID_13;	//各洗牌獎勵編號
	public int				iState_13;			//各洗牌狀態，0:未洗牌;1:已洗牌;2:已領取
	/// <summary>
	/// Note this sync uses ID 145, outside the 650 range of the other slot bonus messages.
	/// </summary>
	public int PKID = 145; //ENUM_JSONPG_StoC_RoleSync_RoleSlotBonusData_All
};

#endregion
#region ClientToServer

//C->S 請求領取洗牌獎勵協定
public class JSONPG_CtoS_GetSlotBonus//650
{
	/// <summary>
	/// No payload; the server picks which reward is taken.
	/// </summary>
	public int PKID = 650; //ENUM_JSONPG_CtoS_GetSlotBonus
};

//C->S 請求刷新洗牌獎勵協定
public class JSONPG_CtoS_RefreshSlotBonus//652
{
	public int PKID = 652; //ENUM_JSONPG_CtoS_RefreshSlotBonus
};

#endregion

#region SrocToClient

//S->C 領取洗牌獎勵結果
public class JSONPG_StoC_GetSlotBonusResult//651
{
	public ENUM_GetSlotBonusResult emResult;			//處理結果，ENUM_GetSlotBonusResult
	/// <summary>
	/// Index into the 14 reward entries whose state becomes taken.
	/// </summary>
	public int iIndex;										//洗牌獎勵編號
	public int PKID = 651; //ENUM_JSONPG_StoC_GetSlotBonusResult
};

#endregion
