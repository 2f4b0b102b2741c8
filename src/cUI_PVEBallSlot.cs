/*
 * A PVE stage button built on cUI_BallBaseSlot, whose Init must run first because m_AnimContent,
 * m_MainSprite and m_PVEGiftIcon are inherited from it. SetData shows the lock and gray tint for
 * closed stages, zero to three stars from the saved score, a chapter-stage label derived from the
 * GUID and a default-warriors tip. It also shows the gift icon of the first quest matching this
 * stage and the chapter's current difficulty. SetSelected shows a pulsing light driven by DOTween.
 */
using UnityEngine;
using DG.Tweening;

public class cUI_PVEBallSlot : cUI_BallBaseSlot
{
	public tk2dSprite m_ClearSprite;
	public tk2dSprite m_LockedSprite;
	public GameObject m_StatusContent;
	public TMPro.TextMeshPro m_StageText;
	/// <summary>
	/// Filled and empty arrays share an index per star position.
	/// </summary>
	public tk2dSprite[] m_StarIcon = new tk2dSprite[3];
	public tk2dSprite[] m_StarIcon_Empty = new tk2dSprite[3];
	public tk2dSprite m_BookLight;
	public tk2dSprite m_DefaultWarriorsTip;

	public S_Pve_Tmp m_PveTemplete;

	public override void Init(tk2dUIItem GameObjectParent)
	{
		base.Init(GameObjectParent);
		m_LockedSprite = m_AnimContent.transform.Find("LockedSprite").GetComponent<tk2dSprite>();
		m_LockedSprite.gameObject.SetActive(false);
		m_StatusContent = GameObjectParent.transform.Find("StatusContent").gameObject;
		m_StageText = m_StatusContent.transform.Find("StageBG/StageText").GetComponent<TMPro.TextMeshPro>();
		m_DefaultWarriorsTip = m_StatusContent.transform.Find("StageBG/DefaultWarriorsTip").GetComponent<tk2dSprite>();
		for (int n = 0; n < 3; n++)
		{
			// Children are named StarIcon0 to StarIcon2 under both parents.
			m_StarIcon[n] = m_StatusContent.transform.Find("StarIcon/StarIcon" + n).GetComponent<tk2dSprite>();
			m_StarIcon[n].gameObject.SetActive(true);
			m_StarIcon_Empty[n] = m_StatusContent.transform.Find("StarIcon_Empty/StarIcon" + n).GetComponent<tk2dSprite>();
			m_StarIcon_Empty[n].gameObject.SetActive(false);
		}
		m_BookLight = m_AnimContent.transform.Find("BookLight").GetComponent<tk2dSprite>();
	}

	public void SetData(S_Pve_Tmp sData)
	{
		if(sData == null)
		{
			return;
		}

		m_PveTemplete = sData;

		bool isPveStageOpen = GUIPVE.IsStageOpen(sData);

		// Hidden first, so a reused slot showing an open stage loses an older lock.
		m_LockedSprite.gameObject.SetActive(false);
		if(isPveStageOpen == false)
		{
			//Lock
			m_LockedSprite.gameObject.SetActive(true);
			//Default Gray
			m_MainSprite.color = Mit2DUtility.ConvertRGBToColor(105, 95, 85);
		}
		else
		{
			m_MainSprite.color = Color.white;
		}

		//Init Star Icon Status
		for (int i = 0; i < 3; ++i)
		{
			m_StarIcon[i].gameObject.SetActive(false);
			m_StarIcon_Empty[i].gameObject.SetActive(false);
		}

		S_PveLevelData data = null;
		int clear = 0;
		// A stage with no saved record keeps clear at 0 and shows three empty stars.
		Project2App.instance.roleSystem.GetRoleData().pveLevelData.TryGetValue(sData.GUID, out data);

		if(data != null)
		{
            //@LocalNote 
			clear = Mathf.Min (data.score, 3);
			clear = Mathf.Max (0, clear);

			for (var n = 0; n < clear; n++)
			{
				m_StarIcon[n].gameObject.SetActive(true);
			}

			for (var n = clear; n < 3; n++)
			{
				m_StarIcon_Empty[n].gameObject.SetActive(true);
			}
		}
		else
		{
			for (var n = 0; n < 3; n++)
			{
				m_StarIcon_Empty[n].gameObject.SetActive(true);
			}
		}

		// The GUID encodes chapter*10+stage, shown 1-based and padded: GUID 23 gives "03-04".
		int chapter = sData.GUID / 10;
		int stage = sData.GUID % 10;
		string t = string.Format("{0}-{1}", (chapter + 1).ToString().PadLeft(2, '0'), (stage + 1).ToString().PadLeft(2, '0'));
		m_StageText.text = t;

		if(sData.DefaultWarriors == 0)
		{
			m_DefaultWarriorsTip.gameObject.SetActive(false);
		}
		else
		{
			m_DefaultWarriorsTip.gameObject.SetActive(true);
		}

		bool haveSrore = false;
		// Any star at all counts as cleared for the gift icon.
		if(clear > 0 )
		{
			haveSrore =true;
		}

		SetGiftIcon(sData, haveSrore);
	}

	private void SetGiftIcon(S_Pve_Tmp pveTmp, bool haveSrore)
	{
		int chapterID = pveTmp.GUID / 10;
		// hardLv is indexed by chapter, so it needs an entry for GUID/10.
		int pveDiff = Project2App.instance.roleSystem.GetRoleData().pveData.hardLv[chapterID];
		// QuestDB is read through a shared cursor, so it is reset before the walk.
		GameDataDB.QuestDB.ResetByOrder();
		int len = GameDataDB.QuestDB.GetDataSize();
		m_PVEGiftIcon.gameObject.SetActive(false);
		for(var n = 0; n < len; n++)
		{
			S_Quest_Tmp qData = GameDataDB.QuestDB.GetDataByOrder();
			// Matches Pve quests whose FinishCond1 is this stage and FinishCond2 the chapter's
			// current difficulty. The icon stays hidden if none matches.
			if(qData.QuestType == ENUM_QuestType.ENUM_QuestType_Pve && qData.FinishCond1 == pveTmp.GetGUID() && qData.FinishCond2 == pveDiff)
			{
				m_PVEGiftIcon.gameObject.SetActive(true);
				m_PVEGiftIcon.SetGiftIconData(qData.RewardBoxID, haveSrore);
				break;
			}
		}
	}

	public void SetSelected(bool ifShow)
	{
		if(ifShow == true)
		{
			// Skipped while the light already shows, so repeated calls do not restart the pulse.
			// DOKill drops any old tween before the scale resets to 1 and yoyos to 0.6 each
			// second, forever.
			if(m_BookLight.gameObject.activeInHierarchy == false)
			{
				m_BookLight.gameObject.SetActive(true);
				m_BookLight.transform.DOKill();
				m_BookLight.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
				m_BookLight.transform.DOScale(0.6f, 1f).SetLoops(-1,LoopType.Yoyo).SetEase(Ease.InOutSine);
			}
		}
		else
		{
			m_BookLight.gameObject.SetActive(false);
		}
	}
}
