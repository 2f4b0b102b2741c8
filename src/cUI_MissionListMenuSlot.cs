/*
 * Fills one reused mission row from MissionShowData. SetData first clears per-row state: a running
 * countdown, the removal callback and the refresh flag. It then draws a progress bar for counted
 * mission types and picks one of four button looks from the quest state. It also shows the first
 * gift and clears a finished mission's new mark in saved system data. When the mission has a
 * deadline, UpdateMissionDeadLine repeats every second through Unity's Invoke and, once the
 * deadline passes, hands the row's transform to the callback taken from the data.
 */
using System;
using UnityEngine;

public class cUI_MissionListMenuSlot : MonoBehaviour
{
	//Slot Icon 
	public tk2dSprite m_StatusIcon;
	public tk2dSprite m_TypeIcon;
	
	public TextMesh m_TimeText;

	public TextMesh m_GiftTitleText;
	public TextMesh m_TitleText;

	public SmartTextMesh m_DetailText;

	public TMPro.TextMeshPro m_ProgressText;
	public tk2dUIProgressBar m_ProgressBar;

	//Gift
	public tk2dSprite m_GiftIcon;
	public tk2dSprite m_StarIcon;
	public TMPro.TextMeshPro m_GiftValue;

	//Button
	public tk2dUIItem m_Button;
	public tk2dSprite m_DisabledButton;
	public tk2dSprite m_Icon;
	public TextMesh m_ButtonText;

	private DateTime m_MissionDeadLine;
	/// <summary>
	/// Set only when the mission has a deadline, and called once that deadline passes.
	/// </summary>
	private Action<Transform> m_RemoveSlotCallBack;
	//是否顯示刷新按鈕
	public bool m_ShowRefreshButton { get; private set; }
	
	
	public void SetData(MissionShowData data)
	{
		m_GiftTitleText.text = GameDataDB.StrID(2210);
		m_TypeIcon.SetSprite(data.IconName);
		m_TitleText.text = data.Name;

		m_DetailText.UnwrappedText = data.Note;
		m_DetailText.NeedsLayout = true;

		// Rows are reused, so a countdown started for an earlier mission is stopped before new
		// data is shown.
		if(IsInvoking("UpdateMissionDeadLine"))
		{
			CancelInvoke("UpdateMissionDeadLine");
		}

		m_RemoveSlotCallBack = null;
		m_ShowRefreshButton = false;

		// && binds before ||, so the counted types are the enum range from KillCitizen00 up to but
		// not including ClearStageHard, plus UseGodPower.
		if(data.FinishType >= ENUM_QuestFinishType.ENUM_QFType_KillCitizen00 && data.FinishType < ENUM_QuestFinishType.ENUM_QFType_ClearStageHard || data.FinishType == ENUM_QuestFinishType.ENUM_QFType_UseGodPower)
		{
			// Progress is capped at the goal: 12 of 10 shows "10/10" with a full bar.
			int process = data.Progress;
			if(process > data.FinishCond1)
			{
				process = data.FinishCond1;
			}

			m_ProgressBar.gameObject.SetActive(true);
			m_ProgressBar.Value = (float)process / (float)data.FinishCond1;
			// N0 adds group separators per the current culture, e.g. "1,500/2,000".
			m_ProgressText.text = string.Format("{0:N0}/{1:N0}", process, data.FinishCond1);
		}
		else
		{
			m_ProgressBar.gameObject.SetActive(false);
		}

		// Finish gives a claimable button. InProgress gives refresh, go-to or locked. Any other
		// state is treated as already claimed.
		if(data.state == ENUM_QuestState.ENUM_QuestState_Finish)
		{
			SetSlotFinish();

			if(data.IsNewQuest)
			{
				// Seeing a finished mission removes its new mark and saves at once. Clearing the
				// flag on the data keeps a redraw from saving again.
				Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewQuest(data.GUID);
				Project2App.instance.m_GameDataManager.SaveData();
				data.IsNewQuest = false;
			}
		}
		else if(data.state == ENUM_QuestState.ENUM_QuestState_InProgress)
		{
			// A daily random mission not refreshed since the day changed shows the refresh button.
			if(data.ShowRefreshButton)
			{
				SetSlotRefresh();
			}
			else if(data.FinishType == ENUM_QuestFinishType.ENUM_QFType_InviteFriend)
			{
				// Invite-friend missions get a text button instead of the lock.
				SetSlotGoTo();
			}
			else
			{
				SetSlotInProgress();
			}

			if(data.IsNewQuest)
			{
				tk2dSpriteCollectionData resourceMissionUISprite = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("MissionUIIconCollection");
				if(resourceMissionUISprite == null)
				{
					Mit2DUtility.DebugErrorLogForUnityEditor("Resources tk2dSpriteCollectionData can't find!  CollectionName:CommonUIIconCollection");
				}
				else
				{
					m_StatusIcon.SetSprite(resourceMissionUISprite, "StatusIcon_01");
					m_StatusIcon.gameObject.SetActive(true);
				}
			}
			else
			{
				// Status icons for the other states are set inside SetSlotFinish and
				// SetSlotGotGift.
				m_StatusIcon.gameObject.SetActive(false);
			}
		}
		else
		{
			SetSlotGotGift();
		}

		// Only the first gift is shown, and Gifts must hold at least one entry.
		S_GiftData giftData = data.GiftData.Gifts[0];

		//Set gift icon
		m_GiftValue.text = string.Format("X{0:N0}", giftData.Count);

		SpriteHelper.SetGiftIconSprite(m_GiftIcon, m_StarIcon, giftData.Type, giftData.ID);

		if(data.MissionDeadLine != null)
		{
			m_TimeText.gameObject.SetActive(true);
			m_MissionDeadLine = Convert.ToDateTime(data.MissionDeadLine);
			// The callback is stored only together with a deadline, so the countdown always has a
			// callback to call.
			m_RemoveSlotCallBack = data.RemoveSlotCallBack;
			// The first update runs at the next invoke, not inside SetData: a passed deadline removes
			// the row, which must not happen while the list is being filled.
			InvokeRepeating("UpdateMissionDeadLine", 0, 1);
		}
		else
		{
			m_TimeText.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Claimable look: enabled button, can-get icon and status sprite StatusIcon_02.
	/// </summary>
	public void SetSlotFinish()
	{	
		m_StatusIcon.gameObject.SetActive(true);

		tk2dSpriteCollectionData resourceCommonUIElementSprite = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIElementCollection");
		if(resourceCommonUIElementSprite == null)
		{
			Mit2DUtility.DebugErrorLogForUnityEditor("Resources tk2dSpriteCollectionData can't find!  CollectionName:CommonUIIconCollection");
		}
		else
		{
			m_StatusIcon.SetSprite(resourceCommonUIElementSprite, "StatusIcon_02");
		}

		m_Button.enabled = true;
		m_DisabledButton.gameObject.SetActive(false);
		m_Icon.SetSprite("Icon_CanGet");
		m_Icon.gameObject.SetActive(true);
		m_ButtonText.gameObject.SetActive(false);
	}

	/// <summary>
	/// The only place that raises m_ShowRefreshButton, so readers can tell a refresh click from a
	/// claim.
	/// </summary>
	public void SetSlotRefresh()
	{
		m_Button.enabled = true;
		m_DisabledButton.gameObject.SetActive(false);

		m_ShowRefreshButton = true;

		m_Icon.SetSprite("Icon_Refresh_Special");
		m_Icon.gameObject.SetActive(true);
		m_ButtonText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Locked look: disabled button with a lock icon.
	/// </summary>
	public void SetSlotInProgress()
	{
		m_Button.enabled = false;
		m_DisabledButton.gameObject.SetActive(true);

		m_Icon.SetSprite("Icon_Lock");
		m_Icon.gameObject.SetActive(true);
		m_ButtonText.gameObject.SetActive(false);
	}

	public void SetSlotGoTo()
	{
		m_Button.enabled = true;
		m_DisabledButton.gameObject.SetActive(false);
		m_Icon.gameObject.SetActive(false);
		m_ButtonText.gameObject.SetActive(true);
		m_ButtonText.text = GameDataDB.StrID(2211);
	}

	/// <summary>
	/// Claimed look: the same status sprite as finished, but with the button disabled.
	/// </summary>
	public void SetSlotGotGift()
	{
		m_StatusIcon.gameObject.SetActive(true);
		
		tk2dSpriteCollectionData resourceCommonUIElementSprite = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIElementCollection");
		if(resourceCommonUIElementSprite == null)
		{
			Mit2DUtility.DebugErrorLogForUnityEditor("Resources tk2dSpriteCollectionData can't find!  CollectionName:CommonUIIconCollection");
		}
		else
		{
			m_StatusIcon.SetSprite(resourceCommonUIElementSprite, "StatusIcon_02");
		}

		m_Button.enabled = false;
		m_DisabledButton.gameObject.SetActive(true);

		m_Icon.SetSprite("Icon_CanGet");
	}
	
	public void UpdateMissionDeadLine()
	{
		// Raw Ticks ignore DateTimeKind, so the deadline is read as the same clock as local
		// DateTime.Now.
		DateTime today = DateTime.Now;
		TimeSpan span = new TimeSpan(today.Ticks);
		TimeSpan dead = new TimeSpan(m_MissionDeadLine.Ticks);
		if (span.CompareTo(dead) >= 0)
		{
			// The repeat stops before the row is handed over, so the callback fires once.
			CancelInvoke("UpdateMissionDeadLine");
			m_RemoveSlotCallBack(transform);
		}
		else
		{
			TimeSpan t = dead - span;
			if (t.TotalHours >= 1)
			{
				// Days fold into hours: 1 day 2 h 5 min shows "26H 05M".
				m_TimeText.text = string.Format("{0} {1:00}H {2:00}M", GameDataDB.StrID(2207), (t.Hours + t.Days * 24), t.Minutes);
			}
			else
			{
				m_TimeText.text = string.Format("{0} {1:00}M {2:00}S", GameDataDB.StrID(2207), t.Minutes, t.Seconds);
				// The color changes at 30:00 and below: 30:01 keeps the normal color, 30:00
				// switches. Color is only set in this under-an-hour branch.
				if (t.TotalMinutes < 30 || (t.Minutes == 30 && t.Seconds == 0))
				{
					m_TimeText.color = Mit2DUtility.ConvertRGBToColor(255, 36, 13);
				}
				else
				{
					m_TimeText.color = Mit2DUtility.ConvertRGBToColor(194, 192, 173);
				}
			}
		}
	}

	//強制更新詳細介紹
	public void UpdateDetail()
	{
		// SetData only marks the detail for layout; this forces it now.
		m_DetailText.NeedsLayout = true;
		m_DetailText.ForceUpdate();
	}
}
