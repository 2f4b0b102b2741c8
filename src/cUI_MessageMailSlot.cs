/*
 * Binds one mail row in the message list to a MailShowData. Init must run first: it finds the
 * child views under fixed paths and subscribes the row click to opening the full message and the
 * get button to claiming the attachment. SetData fills the title and content, shows or enables the
 * claim button, and stores the data that both click handlers read later. Claiming first asks
 * Mit2DUtility.CheckMailRewardLimitEnough. A Null result claims at once; the listed gift types
 * open a confirm box whose buttons either claim or close the message window with a store or
 * citizen-list flag set on GUIMessage.
 */
using UnityEngine;

public class cUI_MessageMailSlot 
{
	public tk2dUIItem m_Base;
	public TextMesh m_Title;
	public SmartTextMesh m_ContentText;
	public tk2dUIItem m_GetButton;
	public tk2dSprite m_GetBtnDisableSprite;
	/// <summary>
	/// Both click handlers dereference this, so SetData must have run with non-null data before
	/// either button is clicked.
	/// </summary>
	private MailShowData m_MailShowData;
	public tk2dSprite m_NewIcon;
	public int m_SlotGUID;

	public void Init(GameObject GameObjectParent)
	{
		//model
		m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
		m_Base.OnClickUIItem += ShowMessageContent;
		// Every lookup is relative to the row object. Transform.Find returns null for a missing
		// path, so the chained GetComponent would then throw.
		m_Title = m_Base.transform.Find("ButtonGraphic/TitleText").GetComponent<TextMesh>();
		m_ContentText = m_Base.transform.Find("ButtonGraphic/NoPicContent/Text").GetComponent<SmartTextMesh>();
		m_GetButton = m_Base.transform.Find("ButtonGraphic/GetButton").GetComponent<tk2dUIItem>();
		m_GetBtnDisableSprite = m_GetButton.transform.Find("ButtonGraphic_Disable").GetComponent<tk2dSprite>();
		m_NewIcon = GameObjectParent.transform.Find("ButtonGraphic/NewIcon").GetComponent<tk2dSprite>();
		m_GetButton.OnClickUIItem += GetGiftItem;
	}

	public void SetData(MailShowData sData, bool ifIsNew)
	{
		// Null data logs and returns, leaving the views and m_MailShowData from the previous call
		// unchanged.
		if(sData == null)
		{
			Mit2DUtility.DebugErrorLogForUnityEditor("傳入資料為空資料");
			return;
		}

		// A mail with no title takes its name and note from GiftBoxDB, keyed by giftBoxID. These
		// are the _CH fields, with no language conversion.
		if(string.IsNullOrEmpty(sData.mailData.title))
		{
			S_GiftBox_Tmp giftData = GameDataDB.GiftBoxDB.GetData(sData.mailData.giftBoxID);
			m_Title.text = giftData.Name_CH;
			m_ContentText.UnwrappedText = giftData.Note_CH;
		}
		else
		{
            //@LocalNote
			if(Project2App.GetGameSystemData().languageType == ENUM_LanguageType.ENUM_LanguageType_ZHCN)
			{
				// Only the simplified-Chinese setting converts the mail's own text; every other
				// language shows it as sent.
				m_Title.text = ChineseConvertor.TCtoSC(sData.mailData.title);
				m_ContentText.UnwrappedText = ChineseConvertor.TCtoSC(sData.mailData.content);
			}
			else
			{
				m_Title.text = sData.mailData.title;
				m_ContentText.UnwrappedText = sData.mailData.content;
			}
		}

		// 不需要領取按鈕
		if(sData.mailData.giftBoxID == -1 && sData.mailData.moneyType == ENUM_MoneyType.ENUM_MoneyType_Priceless)
		{
			m_GetButton.gameObject.SetActive(false);
		}
		else
		{
			// The button is shown when the mail has a gift box or any money type other than
			// Priceless, e.g. giftBoxID -1 with Gold. attachState 1 enables it; any other value
			// turns the item off and shows the disabled overlay.
			m_GetButton.gameObject.SetActive(true);

			if(sData.mailData.attachState == 1)
			{
				m_GetButton.enabled = true;
				m_GetBtnDisableSprite.gameObject.SetActive(false);
			}
			else
			{
				m_GetButton.enabled = false;
				m_GetBtnDisableSprite.gameObject.SetActive(true);
			}
		}

		if(ifIsNew)
		{
			m_NewIcon.gameObject.SetActive(true);
		}
		else
		{
			m_NewIcon.gameObject.SetActive(false);
		}
		
		// Marks the wrapped content for layout and forces it now, so the new text is wrapped
		// before the row is drawn.
		m_ContentText.NeedsLayout = true;
		m_ContentText.ForceUpdate();

		// Stored only after every view has been set.
		m_MailShowData = sData;
	}

	private void GetGiftItem(tk2dUIItem uiItem)
	{
		ENUM_GiftType giftType = Mit2DUtility.CheckMailRewardLimitEnough(m_MailShowData.mailData);
		// Null means no holding limit blocks this mail, so it claims directly with no dialog.
		if(giftType == ENUM_GiftType.ENUM_GiftType_Null)
		{
			GetReward(null);
		}
		else
		{
			// Gift types not listed below fall through the switch and nothing happens on click.
			switch (giftType)
			{
			// Currency and energy types show a warning whose OK still claims; no cancel callback
			// is set here.
			case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
			case ENUM_GiftType.ENUM_GiftType_Gold:
			case ENUM_GiftType.ENUM_GiftType_SP:
			case ENUM_GiftType.ENUM_GiftType_EP_STR:
			case ENUM_GiftType.ENUM_GiftType_EP_AGI:
			case ENUM_GiftType.ENUM_GiftType_EP_INT:
			case ENUM_GiftType.ENUM_GiftType_EP_ETC:
				// "您的持有量已滿，請先整理"
				Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
				Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(7017));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetReward);
				Singleton<GUIOKCancelBox>.instance.OpenEX();

				if(giftType == ENUM_GiftType.ENUM_GiftType_Gold || giftType ==ENUM_GiftType.ENUM_GiftType_SP)
				{
					// For Gold or SP, the guide with GUID 40 is also played, but only if it has
					// not been played before.
					if(!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(40))
					{
						Singleton<GUIUserGuide>.instance.PlayByGUID(40);
					}
				}
				break;
			// Neither button claims here: cancel leads to SetCallStore and OK to
			// SetCallCitizenList, with both button texts replaced.
			case ENUM_GiftType.ENUM_GiftType_Citizen:
				// "您沒有居民倉位，是否要去添購"
				Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
				Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(7016));
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonText(GameDataDB.StrID(1424));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(3601));
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(this.SetCallStore);
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(this.SetCallCitizenList);
				Singleton<GUIOKCancelBox>.instance.OpenEX(); 
				break;
			// Gacha tickets and items share one message, and OK claims.
			case ENUM_GiftType.ENUM_GiftType_GachaTicket:
			case ENUM_GiftType.ENUM_GiftType_Item:
				Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
				Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(7018));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(this.GetReward);
				Singleton<GUIOKCancelBox>.instance.OpenEX();
				break;
			}
		}
	}

	/// <summary>
	/// The parameter is unused, so the direct call can pass null and the dialog can pass its own
	/// button.
	/// </summary>
	private void GetReward(tk2dUIItem uiItem)
	{
		// The wait overlay shows only when GetMailAttachment returns true.
		if(JsonSlot_Mail.GetMailAttachment(m_MailShowData.Key))
		{
			Singleton<GUIWaitServerResponse>.instance.Show();
		}
	}


	private void ShowMessageContent(tk2dUIItem uiItem)
	{
		Singleton<GUIMessageMenuBox>.instance.Show(m_MailShowData);
	}

	//打開 store 的 button 包含 OpenEX 和 Close
	public void SetCallStore(tk2dUIItem uiItem)
	{
		// Only sets the flag and closes; acting on the flag is left to GUIMessage.
		Singleton<GUIMessage>.instance.m_callStore = true;
		Singleton<GUIMessage>.instance.CloseEX();
	}

	// 打開居民名單的 button 包含 OpenEX 和 Close
	public void SetCallCitizenList(tk2dUIItem uiItem)
	{
		// Same pattern as SetCallStore, with the citizen-list flag.
		Singleton<GUIMessage>.instance.m_callCitizenList = true;
		Singleton<GUIMessage>.instance.CloseEX();
	}
}
