/*
 * Draws one reward icon for a gift box. It looks the box up and shows only its first gift. The
 * gift type decides the icon scale, and citizen gifts also get a frame for their star level. A
 * flag then marks the reward as already collected by showing a check sprite and fading the icon.
 */
using UnityEngine;

public class cUI_PveGiftIcon : MonoBehaviour
{
	public tk2dSprite	m_Icon;
	public tk2dSprite 	m_Frame;
	public tk2dSprite 	m_StarIcon;
	public tk2dSprite m_GotIcon;
	
	public void SetGiftIconData(int giftBoxGUID, bool haveSrore)
	{
		S_GiftBox_Tmp gb = GameDataDB.GiftBoxDB.GetData(giftBoxGUID);
		// Only index 0 is read, so any further gifts in the box are not shown.
		S_GiftData data = gb.Gifts[0];
		
		SpriteHelper.SetGiftIconSprite(m_Icon, m_StarIcon, data.Type, data.ID);
		// The frame is reset on every call so a reused icon drops an earlier citizen star frame;
		// the citizen case below replaces it again.
		m_Frame.SetSprite("Frame1_new");

		// Types without a case keep whatever scale the icon already had.
		switch(data.Type)
		{
			case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
				m_Icon.transform.localScale = new Vector3(0.84f, 0.84f, 1.0f);
				break;
			case ENUM_GiftType.ENUM_GiftType_Gold:
				m_Icon.transform.localScale = new Vector3(1f, 1f, 1f);
				break;			
			case ENUM_GiftType.ENUM_GiftType_SP:
				m_Icon.transform.localScale = new Vector3(1f, 1f, 1f);	
				break;			
			case ENUM_GiftType.ENUM_GiftType_GachaTicket:
				S_ItemMall_Tmp imt = GameDataDB.ItemMallDB.GetData(data.ID);
				if(imt.IconResID == "Icon_Ticket_new")
				{
					m_Icon.transform.localScale = new Vector3(1.0f, 1.0f, 1f);
				}
				else
				{
					m_Icon.transform.localScale = new Vector3(1, 1, 1f);	
				}
				break;
			case ENUM_GiftType.ENUM_GiftType_Item:
				m_Icon.transform.localScale = new Vector3(0.77f, 0.77f, 1f);
				break;
			case ENUM_GiftType.ENUM_GiftType_Citizen:
				m_Icon.transform.localScale = new Vector3(0.56f, 0.56f, 1f);		
				S_Citizen_Tmp citizen = GameDataDB.CitizenDB.GetData(data.ID);
				// The frame name is built from the star level, e.g. StarLV 3 gives "Frame1_Star3".
				string fs = "Frame1_Star" + citizen.StarLV.ToString();
				m_Frame.SetSprite(fs);
				break;			
			case ENUM_GiftType.ENUM_GiftType_EP_STR:
			case ENUM_GiftType.ENUM_GiftType_EP_AGI:
			case ENUM_GiftType.ENUM_GiftType_EP_INT:
			case ENUM_GiftType.ENUM_GiftType_EP_ETC:
				m_Icon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);			
				break;			
		}
		
		// Collected gifts show the got sprite and draw the icon at 70% alpha; otherwise the sprite
		// is hidden and alpha is restored to full.
		if(haveSrore == true)
		{
			m_GotIcon.gameObject.SetActive(true);
			m_Icon.color = new Color(1, 1, 1, 0.7f);
		}
		else
		{
			m_GotIcon.gameObject.SetActive(false);
			m_Icon.color = new Color(1, 1, 1, 1);
		}
		
	}
}
