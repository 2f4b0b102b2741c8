/*
 * Shows one reward entry as an icon, a star level and an "X<amount>" count. SetData lets
 * SpriteHelper.SetGiftIconSprite choose the icon and star sprites, then rescales the icon by gift
 * type: 1.2 for mall points, 0.6 for citizens, 1.0 for the other listed types. Unlisted types keep
 * whatever scale the icon already had.
 */
using UnityEngine;

public class cUI_MessageRewardItem : MonoBehaviour 
{
	public tk2dSprite m_Icon;
	public tk2dSprite m_StarLv;
	public TextMesh m_Amount;

	public void SetData(ENUM_GiftType giftType, int giftID, int amount)
	{
		SpriteHelper.SetGiftIconSprite(m_Icon, m_StarLv, giftType, giftID);
		SetAmount(amount);

		switch (giftType)
		{
		case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
			// z stays 1 in every case; only x and y change.
			m_Icon.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
			break;
		case ENUM_GiftType.ENUM_GiftType_Gold:
			m_Icon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			break;
		case ENUM_GiftType.ENUM_GiftType_SP:
			m_Icon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			break;
		case ENUM_GiftType.ENUM_GiftType_GachaTicket:
			S_ItemMall_Tmp itemData = GameDataDB.ItemMallDB.GetData(giftID);
			if(itemData.IconResID == "Icon_Ticket_new")
			{
				m_Icon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
			else
			{
				m_Icon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
			break;
		case ENUM_GiftType.ENUM_GiftType_Item:
			m_Icon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			break;
		case ENUM_GiftType.ENUM_GiftType_Citizen:
			// Citizen icons are drawn at 0.6 of their size.
			m_Icon.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);
			break;
		case ENUM_GiftType.ENUM_GiftType_EP_STR:
		case ENUM_GiftType.ENUM_GiftType_EP_AGI:
		case ENUM_GiftType.ENUM_GiftType_EP_INT:
		case ENUM_GiftType.ENUM_GiftType_EP_ETC:
			m_Icon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			break;
		// Unlisted types keep the scale set by an earlier SetData, so a reused entry can carry its
		// old scale over.
		default:
			break;
		}
	}

	public void SetAmount(int amount)
	{
		// No digit grouping here: 1500 becomes "X1500".
		m_Amount.text = "X"+amount.ToString();
		// Needs a MitOutlineText on the same object; the outline is refreshed after every text
		// change.
		m_Amount.GetComponent<MitOutlineText>().UpdateFont();
	}
}
