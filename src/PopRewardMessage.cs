/*
 * Fills a reward pop-up: the gift icon and star level come from SpriteHelper, the amount is shown
 * as "X" plus the number, and the icon is scaled by gift type before a sound effect plays. The
 * title text is set once in Awake from string 177.
 */
using UnityEngine;

public class PopRewardMessage : MonoBehaviour  
{
    public tk2dSprite m_BG;
    public TextMesh m_Title;
    public tk2dSprite m_Icon;
    public tk2dSprite m_StarLv;
    public TextMesh m_Amount;
   

    // Use this for initialization
    protected virtual void Awake () {
        m_Title.text = GameDataDB.StrID(177);
    }

    public void SetMessage(ENUM_GiftType giftType, int giftID, int amount)
    {
        SpriteHelper.SetGiftIconSprite(m_Icon, m_StarLv, giftType, giftID);
        SetAmount(amount);

        // Types with no case keep whatever icon scale the object already had, including one set by
        // an earlier call on the same object.
        switch (giftType)
        {
            case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
                m_Icon.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
                break;
            case ENUM_GiftType.ENUM_GiftType_Gold:
                m_Icon.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                break;
            case ENUM_GiftType.ENUM_GiftType_SP:
                m_Icon.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                break;
            case ENUM_GiftType.ENUM_GiftType_GachaTicket:
                // Only gacha tickets look up their item-mall entry, whose icon resource ID decides
                // the scale.
                S_ItemMall_Tmp itemMall = GameDataDB.ItemMallDB.GetData(giftID);
                if (itemMall.IconResID == "Icon_Ticket_new") // 抽抽樂票券
                {
                    m_Icon.transform.localScale = new Vector3(0.9f, 0.9f, 1f); // 高價類後端暫無已區分
                }
                else
                {
                    m_Icon.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_Item:
                m_Icon.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                break;
            case ENUM_GiftType.ENUM_GiftType_Citizen:
                // Citizen icons get the smallest scale, half size.
                m_Icon.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                break;
            case ENUM_GiftType.ENUM_GiftType_EP_STR:
            case ENUM_GiftType.ENUM_GiftType_EP_AGI:
            case ENUM_GiftType.ENUM_GiftType_EP_INT:
            case ENUM_GiftType.ENUM_GiftType_EP_ETC:
                m_Icon.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
                break;
            default:
                break;
        }
        Project2App.PlaySoundEffectOneShotByGUID(20201);
    }

    public void SetAmount(int amount)
    {
        // An amount of 5 shows as "X5".
        m_Amount.text = ("X" + amount.ToString());
    }

}
