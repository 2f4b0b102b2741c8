using System;
using UnityEngine;

/// <summary>
/// Binds one chapter button in the PVE chapter list; Init must run before the other methods.
/// SetData sets the lock state, picks a sprite from GUIPVE's name list by chapter and totals earned
/// against possible stars for the ten GUIDs starting at the given one. It also shows the
/// raise-difficulty button when allowed and splits Name_CH at "@" for the name text. SetEmpty
/// clears the binding, and SetSelected toggles the highlight.
/// </summary>
public class cUI_PVECollegeSlot
{
	public tk2dUIItem m_Base;

	public tk2dSprite m_SpriteIcon;
	public tk2dTextMesh m_DebugGUIDText;

	public tk2dSprite m_SelectSprite;

	public GameObject m_SelectContent;
	public GameObject m_DisableContent;
	public TMPro.TextMeshPro m_DifficultyText;
	public TMPro.TextMeshPro m_NameText;
	public TextMesh m_StarText;
	public tk2dUIItem m_EnhanceDifficultyButton;

	public S_Pve_Tmp m_PveTemplete;
	/// <summary>
	/// Holds the bound template's GUID, or -1 after SetEmpty.
	/// </summary>
	public int m_GUID;

	public void Init(GameObject GameObjectParent)
	{
		//model
		m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
		m_SpriteIcon = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteIcon").GetComponent<tk2dSprite>();
		m_DebugGUIDText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/TextDebugGUID").GetComponent<tk2dTextMesh>();
		m_DebugGUIDText.text = "GUID 0";
	
		// state
		m_SelectContent = GameObjectParent.transform.Find("ButtonGraphic/SelectContent").gameObject;
		m_SelectContent.SetActive(false);
		m_SelectSprite = m_SelectContent.transform.Find("SelectSprite").GetComponent<tk2dSprite>();
		m_DisableContent = GameObjectParent.transform.Find("ButtonGraphic/DisableContent").gameObject;
		m_DisableContent.SetActive(false);

		m_DifficultyText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/DifficultyText").GetComponent<TMPro.TextMeshPro>();
		m_NameText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/NameText").GetComponent<TMPro.TextMeshPro>();
		m_StarText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/StarText").GetComponent<TextMesh>();

		//  btn
		m_EnhanceDifficultyButton = GameObjectParent.transform.Find("EnhanceDifficultyButton").GetComponent<tk2dUIItem>();
		m_EnhanceDifficultyButton.gameObject.SetActive(false);
	}

	public void SetData(S_Pve_Tmp sData)
	{
		if(sData == null)
		{
			return;
		}

		m_PveTemplete = sData;
		m_GUID = sData.GUID;

		bool isPveStageOpen = GUIPVE.IsStageOpen(sData);

		m_Base.enabled = true;
		m_DisableContent.SetActive(false);
		// A closed chapter disables the item, shows the overlay, grays the icon and hides the
		// difficulty.
		if(isPveStageOpen == false)
		{
			//Lock
			m_Base.enabled = false;
			m_DisableContent.SetActive(true);

			//Default Gray
			m_SpriteIcon.color = Mit2DUtility.ConvertRGBToColor(105, 95, 85);

			m_DifficultyText.gameObject.SetActive(false);
		}
		else
		{
			m_SpriteIcon.color = Color.white;
			m_DifficultyText.gameObject.SetActive(true);
		}

		int chapter = sData.GUID / 10;
		int chapterSpriteCount = Singleton<GUIPVE>.instance.m_RefCollegeNameList.Count;
		// Chapters past the list reuse its last sprite: with 5 names, chapter 7 uses index 4. The
		// list must not be empty.
		int sIndex = Mathf.Min (chapter, chapterSpriteCount - 1);
		string s_name = Singleton<GUIPVE>.instance.m_RefCollegeNameList [sIndex];
		m_SpriteIcon.SetSprite(s_name);
		m_SelectSprite.SetSprite(s_name+"_Shine");

		m_DebugGUIDText.text = string.Format("{0:N0}", sData.GUID);

		//SetStarText
		int pveStart = sData.GUID;
		// Covers ten GUIDs from the given one, e.g. 20 to 29, so sData is expected to be the
		// chapter's first stage.
		int pveEnd = sData.GUID + 10 - 1;
		int TotalStar = 0;
		S_Pve_Tmp tmp = null;
		int len = GameDataDB.PveDB.GetDataSize ();
		GameDataDB.PveDB.ResetByOrder ();
		// Every stage found in range adds 3. The walk relies on PveDB order rising by GUID and
		// stops at the first GUID past the range, so 8 stages give 24.
		for (var n = 0; n < len; ++n) 
		{
			tmp = GameDataDB.PveDB.GetDataByOrder ();
			if (tmp == null)
			{
				continue;
			}
			if (tmp.GUID < pveStart)
			{
				continue;
			}
			else if (tmp.GUID > pveEnd)
			{
				break;
			}
			TotalStar += 3;	//3 star max of every stage.
		}

		S_PveLevelData data = null;
		int score=0;
		// Stages with no saved record add nothing.
		for (var n = pveStart; n <= pveEnd; ++n)
		{
			data = null;
			Project2App.instance.roleSystem.GetRoleData().pveLevelData.TryGetValue(n, out data);
			if (data == null) 
			{
				continue;
			}
			//@LocalNote 
			int clear = Mathf.Min (data.score, 3);
			clear = Mathf.Max (0, data.score);
			score += clear;
		}
		m_StarText.text = string.Format("{0:N0} / {1:N0}",score ,TotalStar);
		m_StarText.GetComponent<MitShadowText>().UpdateFont();

		//show button
		int chapterID = sData.GUID / 10;
		// hardLv is stored 0-based and shown 1-based: 0 displays as StrID(164) followed by 1.
		int currentPvELv = Project2App.instance.roleSystem.GetRoleData().pveData.hardLv[chapterID];

		// The button needs both room below MaxHardLv and the role's upgrade condition.
		if(currentPvELv < sData.MaxHardLv && Project2App.instance.roleSystem.GetRoleData().CheckCond_PveUpgradeHardLv(chapterID))
		{
			m_EnhanceDifficultyButton.gameObject.SetActive(true);
		}
		else
		{
			m_EnhanceDifficultyButton.gameObject.SetActive(false);
		}

		string result_name = sData.Name_CH;
		string diff;
		// The text after the first "@" becomes the name: "A@B" shows "B". Without "@", both texts
		// keep their old values and an error is logged.
		int sRightIndex = result_name.IndexOf("@");
		if(sRightIndex >= 0)
		{
			diff = result_name.Substring(sRightIndex + "@".Length);
			m_DifficultyText.text = string.Format("{0}{1}", GameDataDB.StrID(164), currentPvELv + 1);
			m_NameText.text = diff;
		}
		else
		{
			Mit2DUtility.DebugErrorLogForUnityEditor("PVE資料錯誤");
		}
	}

	public void SetEmpty()
	{
		m_PveTemplete = null;
		m_GUID = -1;
		// Only the binding and the button change; the other views keep what they showed.
		m_EnhanceDifficultyButton.gameObject.SetActive(false);
	}

	public void SetSelected(bool ifSelected)
	{
		if(ifSelected == true)
		{
			m_SelectContent.gameObject.SetActive(true);
		}
		else
		{
			m_SelectContent.gameObject.SetActive(false);
		}
	}
}
