/*
 * Fills one achievement list row from an AchievementShowData. It formats the detail text, sets the
 * progress bar, picks one of four button looks from the state, and shows the first reward.
 */
using UnityEngine;

public class cUI_AchievementListMenuSlot : MonoBehaviour {

	public tk2dSprite m_StatusIcon;
	public tk2dSprite m_TypeIcon;
	public TextMesh m_GiftTitleText;
	
	public TextMesh m_TitleText;
	
	public SmartTextMesh m_DetailText;
	
	public TMPro.TextMeshPro m_ProgressText;
	public tk2dUIProgressBar m_ProgressBar;

	public tk2dSprite m_GiftIcon;
	public tk2dSprite m_StarIcon;
	public TMPro.TextMeshPro m_GiftValue;
	
	public tk2dUIItem m_Button;
	public tk2dSprite m_DisabledButton;
	public tk2dSprite m_Icon;
	public TextMesh m_ButtonText;
	
	
	public void SetData(AchievementShowData data)
	{
		m_GiftTitleText.text = GameDataDB.StrID(2210);
		m_TypeIcon.SetSprite(data.IconName);
        m_TitleText.text = data.Name;
        
        string str = data.Note;
        // Only two achievements fill a placeholder in the note. Twins uses the Level of the unit
        // template whose ID is FinishCond, and AllUnitLeveling uses FinishCond itself; other notes
        // are shown as stored.
        switch((ENUM_ACHIEVEMENT)data.GUID)
        {
        	case ENUM_ACHIEVEMENT.Twins:
        		S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(data.FinishCond);
				str = string.Format(str, unitTmp.Level);
        		break;
        	case ENUM_ACHIEVEMENT.AllUnitLeveling:
        		str = string.Format(str, data.FinishCond);
        		break;
        }
        m_DetailText.UnwrappedText = str;
		// The text is only marked for layout here; UpdateDetail forces the layout at once.
		m_DetailText.NeedsLayout = true;
		
		if (data.ShowProgressBar == true)
		{
			int progress = data.Progress;
			// Progress is capped at the goal, so 12 of 10 shows "10/10" with a full bar. N0 adds
			// the culture's group separator, e.g. 1500 as "1,500" in en-US.
			if (data.Progress > data.FinishCond)
				progress = data.FinishCond;
			
			m_ProgressBar.gameObject.SetActive(true);
			m_ProgressBar.Value = (float)progress / (float)data.FinishCond;
			m_ProgressText.text = string.Format("{0:N0}/{1:N0}", progress, data.FinishCond);
		}
		else
		{
			m_ProgressBar.gameObject.SetActive(false);
		}
		
		// Signin, Invitefriend and Watchvideo get a text button instead of the lock while in
		// progress. States not handled here leave the button look unchanged.
		switch(data.State)
		{
			//進行中
			case ENUM_Achievement_State.InProgress:
				//是否客製化狀態
				if ((ENUM_ACHIEVEMENT)data.GUID == ENUM_ACHIEVEMENT.Signin ||
				    (ENUM_ACHIEVEMENT)data.GUID == ENUM_ACHIEVEMENT.Invitefriend ||
				    (ENUM_ACHIEVEMENT)data.GUID == ENUM_ACHIEVEMENT.Watchvideo)
					SetSlotGoTo();
				else
					SetSlotNotAchieved();
				break;
			//達成 
			case ENUM_Achievement_State.Achieved:
				
				SetSlotAchieved();
				break;
			//Level不足領最後一個
			case ENUM_Achievement_State.FinishLastStage:
				
				SetSlotFinishLastStage();
				break;
		}
		
        // Only the first gift is shown, so Gifts must hold at least one entry.
        S_GiftData giftData = data.GiftData.Gifts[0];
		m_GiftValue.text = string.Format("{0:N0}", giftData.Count);
		SpriteHelper.SetGiftIconSprite(m_GiftIcon, m_StarIcon, giftData.Type, giftData.ID);
	}
	
	public void SetSlotAchieved()
	{
		m_StatusIcon.gameObject.SetActive(true);
		m_Button.enabled = true;
		m_DisabledButton.gameObject.SetActive(false);
		m_Icon.SetSprite("Icon_CanGet");
		m_Icon.gameObject.SetActive(true);
		m_ButtonText.gameObject.SetActive(false);
	}
	
	public void SetSlotNotAchieved()
	{
		m_StatusIcon.gameObject.SetActive(false);
		m_Button.enabled = false;
		m_DisabledButton.gameObject.SetActive(true);
		m_Icon.SetSprite("Icon_Lock");
		m_Icon.gameObject.SetActive(true);
		m_ButtonText.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Same look as achieved, but with the button disabled and its dark cover shown, so the reward
	/// cannot be claimed from this slot.
	/// </summary>
	public void SetSlotFinishLastStage()
	{
		m_StatusIcon.gameObject.SetActive(true);
		m_Button.enabled = false;
		m_DisabledButton.gameObject.SetActive(true);
		m_Icon.SetSprite("Icon_CanGet");
		m_Icon.gameObject.SetActive(true);
		m_ButtonText.gameObject.SetActive(false);
	}
	
	public void SetSlotGoTo()
	{
		m_StatusIcon.gameObject.SetActive(false);
		m_Button.enabled = true;
		m_DisabledButton.gameObject.SetActive(false);
		m_Icon.gameObject.SetActive(false);
		m_ButtonText.gameObject.SetActive(true);
		m_ButtonText.text = GameDataDB.StrID(2211);
	}
	
	public void UpdateDetail()
	{
		m_DetailText.NeedsLayout = true;
		m_DetailText.ForceUpdate();
	}
}
