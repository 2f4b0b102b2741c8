/*
 * Sends achievement requests to the server and handles their results. GetAchievementReward checks
 * locally that the achievement template exists, that the next unclaimed stage lies in 0–4 and is
 * already finished, and that its gift-box template exists. CompleteAchievement checks only the
 * template. Both return false without sending when a check fails, after showing a debug message
 * box. Both result handlers close the wait dialog and show an error for any non-success code, and
 * a successful reward claim notifies the mission list's achievement controller.
 */
using System;
using UnityEngine;
using GameFramework;

#region 領取成就獎勵
[Serializable]
public class JSONPG_CtoS_GetAchievementReward
{
    public ENUM_AchievementType emType;
    public int PKID = 500;
}

[Serializable]
public class JSONPG_StoC_GetAchievementRewardResult
{
    public ENUM_GetAchievementRewardResult emResult;
    public ENUM_AchievementType emType;
    public int PKID = 501;
}
#endregion

#region 完成成就
[Serializable]
public class JSONPG_CtoS_CompleteAchievement
{
    public ENUM_AchievementType emType;
    public int PKID = 502;
}

[Serializable]
public class JSONPG_StoC_CompleteAchievementResult
{
    public ENUM_CompleteAchievementResult emResult;
    public ENUM_AchievementType emType;
    public int PKID = 503;
}
#endregion

public class JsonSlot_Achievement : BaseHandler
{

    public JsonSlot_Achievement(NetGameApplication gameApplication)
        : base(gameApplication)
    {

    }

    protected override void initServerHandler()
    {
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GetAchievementRewardResult, typeof(JSONPG_StoC_GetAchievementRewardResult), _JSONPG_StoC_GetAchievementRewardResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_CompleteAchievementResult, typeof(JSONPG_StoC_CompleteAchievementResult), _JSONPG_StoC_CompleteAchievementResult);
    }

    private void _JSONPG_StoC_GetAchievementRewardResult(object data)
    {
        JSONPG_StoC_GetAchievementRewardResult revPack = data as JSONPG_StoC_GetAchievementRewardResult;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (revPack.emResult != ENUM_GetAchievementRewardResult.ENUM_GetAchievementRewardRs_Success)
        {
            string Msg = GameDataDB.StrID(7111) + string.Format(GameDataDB.StrID(7106), (int)(ENUM_GetAchievementRewardResult)revPack.emResult);
            Singleton<GUIMessageBox>.instance.Show(Msg, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        // Reached only on success, because the failure branch returns early.
        Singleton<GUIMissionListMenu>.instance.m_AchievementDynamicListController.GetRewardSuccess();
    }

    private void _JSONPG_StoC_CompleteAchievementResult(object data)
    {
        JSONPG_StoC_CompleteAchievementResult revPack = data as JSONPG_StoC_CompleteAchievementResult;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (revPack.emResult != ENUM_CompleteAchievementResult.ENUM_CompleteAchievementRs_Success)
        {
            string Msg = GameDataDB.StrID(7188) + string.Format(GameDataDB.StrID(7106), (int)(ENUM_CompleteAchievementResult)revPack.emResult);
            Singleton<GUIMessageBox>.instance.Show(Msg, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            // A successful completion needs no further client action here.
            return;
        }
    }

    #region 領取已達成條件之獎勵
    public static bool GetAchievementReward(ENUM_AchievementType type)
    {
        // The enum value serves both as the template ID and as the index into the role's
        // rewardStage and finishStage arrays.
        int index = (int)type;

        S_Achievement_Tmp achTmp = GameDataDB.AchievementDB.GetData(index);
        if (achTmp == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得成就樣版", "JSONPG_CtoS_GetAchievementReward Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        int rewardStage = Project2App.instance.roleSystem.GetRoleData().achievement.rewardStage[index];
        int finishStage = Project2App.instance.roleSystem.GetRoleData().achievement.finishStage[index];

        // rewardStage is the next stage to claim. With rewardStage 2 and finishStage 3 the claim
        // passes and box index 2 is used. With rewardStage 3 and finishStage 3 it is rejected
        // because no newer stage is finished. The bounds keep the RewardBoxID index within 0–4.
        if (rewardStage < 0 || rewardStage >= 5 || rewardStage >= finishStage)
        {
            string error = string.Format("條件不符, index:{0}, rewardStage:{1}, finishStage:{2}", index, rewardStage, finishStage);
            Singleton<GUIMessageBox>.instance.DebugShow("條件不符", "JSONPG_CtoS_GetAchievementReward Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // The gift-box template is only checked for existence and is not sent.
        S_GiftBox_Tmp giftBoxTmp = GameDataDB.GiftBoxDB.GetData(achTmp.RewardBoxID[rewardStage]);
        if (giftBoxTmp == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得禮包樣版", "JSONPG_CtoS_GetAchievementReward Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Only the achievement type is sent, and the server works out the stage.
        JSONPG_CtoS_GetAchievementReward package = new JSONPG_CtoS_GetAchievementReward()
        {
            emType = type
        };

        SwdServerService.send(package);
        return true;
    }
    #endregion

    #region 達成成就
    /// <summary>
    /// Unlike GetAchievementReward, this checks no stage data and only needs the template to exist.
    /// </summary>
    public static bool CompleteAchievement(ENUM_AchievementType type)
    {
        int index = (int)type;

        S_Achievement_Tmp achTmp = GameDataDB.AchievementDB.GetData(index);
        if (achTmp == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得成就樣版", "JSONPG_CtoS_GetAchievementReward Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        JSONPG_CtoS_CompleteAchievement package = new JSONPG_CtoS_CompleteAchievement()
        {
            emType = type
        };

        SwdServerService.send(package);
        return true;
    }
    #endregion
}
