/*
 * Defines the packets for claiming mail attachments and redeeming serial codes, plus the handler
 * for both replies. A successful attachment claim resolves the mail from the role's mailData by
 * position, or builds a temporary mail for serial-reward results. It then turns that mail's
 * rewards into HUD pop messages. Serial-redeem failures map to specific or generic strings, and
 * success notifies RedeemInput. Both handlers close the wait overlay first.
 */
using System.Collections.Generic;
using UnityEngine;
using GameFramework;

// 客戶端=>服務器
public class JSONPG_CtoS_GetMailAttachment
{
    /// <summary>
    /// Key into the role's mailData dictionary, both when sending and when the result comes back.
    /// </summary>
    public int iPos;
    public int PKID = 800;
}

// 服務器=>客戶端
public class JSONPG_StoC_GetMailAttachmentResult
{
    public ENUM_GetMailAttachmentResult emResult;
    public int iPos;
    public ENUM_MailType emMailType;
    /// <summary>
    /// Read only when the position is not found locally and the mail type is a serial reward; it
    /// then becomes the temporary mail's gift box.
    /// </summary>
    public int iGiftBoxID;
    public int PKID = 801;
}

// 客戶端=>服務器
public class JSONPG_CtoS_GetSerialReward
{
    public string strSerial;
    public int PKID = 802;
}

// 服務器=>客戶端
public class JSONPG_StoC_GetSerialRewardResult
{
    public ENUM_GetSerialRewardResult emResult;
    public int PKID = 803;
}

public class JsonSlot_Mail : BaseHandler
{
    public JsonSlot_Mail(NetGameApplication gameApplication)
        : base(gameApplication)
    {

    }

    protected override void initServerHandler()
    {
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GetMailAttachmentResult, typeof(JSONPG_StoC_GetMailAttachmentResult), _JSONPG_StoC_GetMailAttachmentResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GetSerialRewardResult, typeof(JSONPG_StoC_GetSerialRewardResult), _JSONPG_StoC_GetSerialRewardResult);
    }

    void _JSONPG_StoC_GetMailAttachmentResult(object data)
    {
        JSONPG_StoC_GetMailAttachmentResult pg = data as JSONPG_StoC_GetMailAttachmentResult;

        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        // Every failure result uses the same base string, and the result code is always appended
        // below.
        if (pg.emResult != ENUM_GetMailAttachmentResult.ENUM_GetMailAttachmentRs_Success)
        {
            string error = string.Empty;

            switch (pg.emResult)
            {
                case ENUM_GetMailAttachmentResult.ENUM_GetMailAttachmentRs_GetRoleFail:
                case ENUM_GetMailAttachmentResult.ENUM_GetMailAttachmentRs_ParamError:
                case ENUM_GetMailAttachmentResult.ENUM_GetMailAttachmentRs_NoAttachment:
                case ENUM_GetMailAttachmentResult.ENUM_GetMailAttachmentRs_GetAttachmentFail:
                    error = GameDataDB.StrID(7183);
                    break;

                default:
                    error = GameDataDB.StrID(7183);
                    break;
            }

            error += string.Format(GameDataDB.StrID(7106), (int)pg.emResult);
            Singleton<GUIMessageBox>.instance.Show(error, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
        }
        else
        {
            S_MailData mailData = null;

            // Lookup order: a local mail at this position is used first. Otherwise a temporary
            // mail is built for serial-reward results. Anything else reaches the null check and
            // returns with no pop messages.
            if (Project2App.instance.roleSystem.GetRoleData().mailData.ContainsKey(pg.iPos))
            {
                mailData = Project2App.instance.roleSystem.GetRoleData().mailData[pg.iPos];

                if (mailData == null)
                {
                    Mit2DUtility.DebugErrorLogForUnityEditor("Client端信件資料錯誤");
                    return;
                }
            }
            else if (pg.emMailType == ENUM_MailType.ENUM_MailType_Sys_SerialReward)   // 為了可以顯示兌換碼獎勵，程式會自己先從mail.txt裡塞資料
            {
                // The temporary mail sets only the type, the gift box and the Priceless money
                // type, and exists just to feed GetRewardItemList.
                mailData = new S_MailData();
                mailData.mailType = pg.emMailType;
                mailData.giftBoxID = pg.iGiftBoxID;
                mailData.moneyType = ENUM_MoneyType.ENUM_MoneyType_Priceless;
            }

            if (mailData == null)
            {
                Mit2DUtility.DebugErrorLogForUnityEditor("mailData 錯誤");
                return;
            }

            // 取得趴趴跳訊息
            List<RewardItemData> rewardItems = Mit2DUtility.GetRewardItemList(mailData);

            // Each reward item becomes one HUD pop message with its gift type, ID and amount; an
            // empty list shows nothing.
            for (int i = 0; i < rewardItems.Count; ++i)
            {
                var rewardItem = rewardItems[i];
                GUIHUD.instance.AddPopMessage(rewardItem.m_GiftType, rewardItem.m_GiftID, rewardItem.m_Amount);
            }
        }
    }

    void _JSONPG_StoC_GetSerialRewardResult(object data)
    {
        JSONPG_StoC_GetSerialRewardResult pg = data as JSONPG_StoC_GetSerialRewardResult;

        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (pg.emResult != ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_Success)
        {
            string error = string.Empty;

            // Server or database errors show the generic string with the code. A missing serial, a
            // serial already received and a group already received each show their own string
            // without the code. An unlisted result shows the generic string alone.
            switch (pg.emResult)
            {
                case ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_GetRoleFail:
                case ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_SerialError:
                case ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_QueryError:
                case ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_GiftBoxIDNotExist:
                case ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_UpdateDBFail:
                case ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_AddMailFail:
                    error = GameDataDB.StrID(7184) + string.Format(GameDataDB.StrID(7106), (int)pg.emResult);
                    break;

                case ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_SerialNotExist:
                    error = GameDataDB.StrID(7185);
                    break;

                case ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_HasReceived:
                    error = GameDataDB.StrID(7186);
                    break;

                case ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_GroupHasReceived:
                    error = GameDataDB.StrID(7187);
                    break;

                default:
                    error = GameDataDB.StrID(7184);
                    break;
            }

            Singleton<GUIMessageBox>.instance.Show(error, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
        }
        else
        {
            Singleton<RedeemInput>.instance.GetRedeemSuccess();
        }
    }

    // 向服務器領取信件附件
    public static bool GetMailAttachment(int pos)
    {
        // pos must be a key in mailData, because the dictionary indexer throws for a missing key.
        S_MailData mailData = Project2App.instance.roleSystem.GetRoleData().mailData[pos];
        // Mail with gift box -1 and the Priceless money type is rejected with a message and is not
        // sent.
        if (mailData.giftBoxID == -1 && mailData.moneyType == ENUM_MoneyType.ENUM_MoneyType_Priceless)
        {
            Singleton<GUIMessageBox>.instance.Show("信件錯誤", "信件錯誤", ENUM_MessageBoxType.OK);
            return false;
        }


        JSONPG_CtoS_GetMailAttachment pg = new JSONPG_CtoS_GetMailAttachment();
        pg.iPos = pos;
        SwdServerService.send(pg);

        return true;
    }

    // 向服務器領取兌換碼
    public static bool GetSerialReward(string serial)
    {
        // No local check is made; the serial is sent as given, and every outcome comes from the
        // server result.
        JSONPG_CtoS_GetSerialReward pg = new JSONPG_CtoS_GetSerialReward();
        pg.strSerial = serial;
        SwdServerService.send(pg);

        return true;
    }
}
