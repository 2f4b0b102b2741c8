/*
 * Declares packet shapes only, with no handler. There is a server notice carrying the player
 * role's game object ID, a request and result for deploying a citizen to a defense PK position,
 * and a request and result for fetching a PK rival. Each shape carries a fixed PKID.
 */
using UnityEngine;
using GameFramework;

// 服務器=>客戶端
// 取得角色GameObj的ID
public class JSONPG_StoC_PlayerRoleGameObjID
{
    public int PlayerRoleGameObjID;    // 角色GameObjectID
    public int PKID = 98;
}

/// <summary>
/// 防禦比武公民佈署
/// </summary>
// 客戶端=>服務器
public class JSONPG_CtoS_PKDefCitizenDeploy
{
    public ENUM_PKDefCitizenDeployType emType;
    public int iPos;
    public int iCitizenGUID;
    public int PKID = 2600;
}

// 服務器=>客戶端
public class JSONPG_StoC_PKDefCitizenDeployResult
{
    public ENUM_PKDefCitizenDeployResult emResult;
    public ENUM_PKDefCitizenDeployType emType;
    /// <summary>
    /// Echoes the deploy type, position and citizen GUID from the request alongside the result
    /// code.
    /// </summary>
    public int iPos;
    public int iCitizenGUID;
    public int PKID = 2601;
}

// 客戶端=>服務器
public class JSONPG_CtoS_GetPKRival
{
    public int iLastRoleDBID;
    public int PKID = 2602;
}

// 服務器=>客戶端
public class JSONPG_StoC_GetPKRivalResult
{
    public ENUM_GetPKRivalResult emResult;
    /// <summary>
    /// The rival's role ID, names and PK score, sent together with the result code.
    /// </summary>
    public int iRoleDBID;
    public string strRoleName;
    public string strGuildName;
    public int iPKScore;
    public int PKID = 2603;
}
