/*
 * Login-level data for one account. As a struct its strings start null, so init sets the type to
 * its NULL value, every string to empty and every number to zero.
 */
using UnityEngine;

public struct S_AccountData{
    public ENUM_AccountType accountType;   /// 帳號類型
    public int accountDBID; /// 帳號資料庫ID
    public string accountName; //拿來搜sever的名字
    public uint supportCode; /// 推廣碼
    public string password; /// 密碼
    public string openID;   /// Facebook的ID    
    public int maxRoleCount;  /// 創角牌數
    public int roleSize;

    public void init()
    {
        accountType = ENUM_AccountType.ENUM_AccountType_NULL;
        accountDBID = 0;
        accountName = string.Empty;
        supportCode = 0;
        password = string.Empty;
        openID = string.Empty;
        maxRoleCount = 0;
        roleSize = 0;
    }
}
