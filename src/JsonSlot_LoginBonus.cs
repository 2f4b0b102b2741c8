/*
 * Claims one login-bonus day and handles the reply. GetLoginBonus accepts progress 1–6 only when
 * that day's state entry is still 0, then sends the request. The result handler closes the wait
 * overlay. On success it marks the day's state as 1 and tells GUILoginReward; on failure it shows
 * a message.
 */
using GameFramework;

// 客戶端=>服務器
// 啟動連線後只會通知一次！！要記錄在客戶端！！
public class JSONPG_CtoS_GetLoginBonus
{
    public int iProgress;
    public int PKID = 600;
}

// 服務器=>客戶端
public class JSONPG_StoC_GetLoginBonusResult
{
    public ENUM_GetLoginBonusResult emResult;
    public int iProgress;
    public int PKID = 601;
}

public class JsonSlot_LoginBonus : BaseHandler
{
    public JsonSlot_LoginBonus(NetGameApplication gameApplication)
        : base(gameApplication)
    {

    }

    protected override void initServerHandler()
    {
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GetLoginBonusResult, typeof(JSONPG_StoC_GetLoginBonusResult), _JSONPG_StoC_GetLoginBonusResult);
    }

    void _JSONPG_StoC_GetLoginBonusResult(object data)
    {
        JSONPG_StoC_GetLoginBonusResult pg = data as JSONPG_StoC_GetLoginBonusResult;

        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (pg.emResult != ENUM_GetLoginBonusResult.ENUM_GetLoginBonusRs_Success)
        {
            string error = string.Empty;

            switch (pg.emResult)
            {
                // ProgressError shows the base string alone, while any other failure appends the
                // formatted result code.
                case ENUM_GetLoginBonusResult.ENUM_GetLoginBonusRs_ProgressError:
                    error = GameDataDB.StrID(7179);
                    break;

                default:
                    error = GameDataDB.StrID(7179) + string.Format(GameDataDB.StrID(7106), (int)pg.emResult);
                    break;
            }

            Singleton<GUIMessageBox>.instance.Show(error, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
        }
        else
        {
            // Progress is 1-based but the state array is 0-based: progress 3 sets index 2 to 1,
            // which makes GetLoginBonus reject a second request for that day.
            Project2App.instance.roleSystem.UpdateRoleLoginBonusData_state(pg.iProgress - 1, 1);

            Singleton<GUILoginReward>.instance.SetRewardItemGot(pg.iProgress);
        }
    }

    // 向服務器領取登入獎勵
    // progress: 1,2,3,4,5,6
    public static bool GetLoginBonus(int progress)
    {
        if (progress < 1 || progress > 6)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("進度不正確", "JSONPG_CtoS_GetLoginBonus Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Only a state of 0 may be claimed; any other value stops the request before it is sent.
        if (Project2App.instance.roleSystem.GetRoleData().loginBonusData.state[progress - 1] != 0)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("狀態不正確", "JSONPG_CtoS_GetLoginBonus Failed!", ENUM_MessageBoxType.OK);
            return false;
        }


        JSONPG_CtoS_GetLoginBonus pg = new JSONPG_CtoS_GetLoginBonus();
        pg.iProgress = progress;
        SwdServerService.send(pg);

        return true;
    }
}
