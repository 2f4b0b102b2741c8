/// <summary>
/// Login steps run 0 to 10, with policy steps at 1 to 4 and game server steps at 5 to 10; Max is
/// 11.
/// </summary>
public enum ENUM_ShowLoginStep
{
    BeginLogin = 0,

    Policy_Connect = 1,
    Policy_Success = 2,
    Policy_Version = 3,
    Policy_WorldInfo = 4,

    GameServer_Connect = 5,
    GameServer_Success = 6,
    GameServer_AccountInfo = 7,
    GameServer_GameObjID = 8,
    GameServer_RoleBaseData = 9,
    GameServer_RoleDataFinish = 10,

    Max = 11

};
