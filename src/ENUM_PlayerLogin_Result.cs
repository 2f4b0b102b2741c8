//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------

public enum ENUM_PlayerLogin_Result
{
    /// <summary>
    /// Codes are grouped by source: 10 to 17 from Sec, 100 to 103 from the gate server, and 104 to
    /// 107 from the login server.
    /// </summary>
    ENUM_PlayerLogin_NULL = 0,

    ENUM_PlayerLogin_Success = 1,

    // Sec
    ENUM_PlayerLogin_QueryError = 10,          //查詢相關資料時出錯
    ENUM_PlayerLogin_CreateAccountFail = 11,    //創建帳號失敗
    ENUM_PlayerLogin_SIDPasswordNotExist = 12,  //sid不存在或密碼不存在，說明dll登入時有問題
    ENUM_PlayerLogin_SIDPasswordError = 13,     //密碼錯誤
    ENUM_PlayerLogin_LoginTypeError = 14,       //登入型態錯誤
    ENUM_PlayerLogin_OpenIDNotExist = 15,       //第三方登入，但是沒有OpenID
    ENUM_PlayerLogin_WorldIDError = 16,         //登入創角時, 給的世界不對, 可能是登入的世界和創角的世界不同
    ENUM_PlayerLogin_LoginDuplicate_AccountLock = 17,   // 該登入的帳號已被鎖定

    // Gate Server
    ENUM_PlayerLogin_ServerShutdown = 100,      //伺服器關閉
    ENUM_PlayerLogin_LoginDuplicate_CliLock = 101,
    ENUM_PlayerLogin_LoginDuplicate_DBLock = 102,
    ENUM_PlayerLogin_ConnectionsFull = 103,     // Server has reach maximum connection number

    //Login Server
    ENUM_PlayerLogin_AccountNotExist = 104,
    ENUM_PlayerLogin_PasswordError = 105,
    ENUM_PlayerLogin_Banned = 106,              // SysBanned
    ENUM_PlayerLogin_LoginLockEnable = 107,     // Maintenance
    ENUM_PlayerLogin_GetUCIDError = 200,         // 帳號未註冊UCID登入失敗

    /// <summary>
    /// Max is 201, one past GetUCIDError, so it is not the member count.
    /// </summary>
    ENUM_PlayerLogin_Max,

};
