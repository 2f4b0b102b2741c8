/*
 * Slides achievement and mission notices up from the bottom of the screen one at a time, holding
 * each for 2 s. Pending messages live in m_MessageList, which Awake takes from the saved game
 * system data. ShowMessage opens the next one only when the bar is inactive, isEnable is true and
 * the list is non-empty. Close calls ShowMessage again, so the list drains in order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

[PrefabAttribute("Prefabs/HUD/Menu/MessageUnderBar")]
public class GUIMessageUnderBar : Singleton<GUIMessageUnderBar>
{

    List<string> m_MessageList;

    public tk2dSlicedSprite m_MsgBG;
	public TextMesh m_MessageText;
    
    private bool m_Enable;

    protected virtual void Awake()
    {
         InitPos();

         m_MessageList = Project2App.instance.m_GameDataManager.m_GameSystemData.GetMessageToShowList();
         // 放到畫面下面
         Vector3 localPos = this.gameObject.transform.localPosition;
         // Half the GUI camera's native height below centre, the bottom edge; e.g. -384 for a
         // height of 768.
         localPos.y = -(Project2App.instance.dalvitix2DSystem.GetGUICamera().nativeResolutionHeight / 2);
         this.gameObject.transform.localPosition = localPos;
    }

    void Start()
    {
       
    }

    public override void Close()
    {
        base.Close();
	
        ShowMessage();
    }

    void CloseDlg()
    {
        Close();
    }

    public override void Open()
    {
        base.Open();
        

        float initPosX = this.gameObject.transform.localPosition.y;
        Sequence seq = DOTween.Sequence();
        
        // Moves up by the background's height in 0.5 s, waits 2 s, moves back in 0.5 s, then
        // closes; initPosX holds the starting local y.
        seq.Append(this.gameObject.transform.DOLocalMoveY(initPosX + m_MsgBG.dimensions.y , 0.5f, true)).AppendInterval(2.0f)
            .Append(this.gameObject.transform.DOLocalMoveY(initPosX, 0.5f, true)).AppendCallback(CloseDlg);
    }

	public static void AddAchievementMessage(int index) {
		S_Achievement_Tmp date = GameDataDB.AchievementDB.GetData(index);
        
		// Each achievement is announced once: its GUID is recorded as shown, so later calls with
		// the same index do nothing.
		if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckAchievementShowExist(date.GetGUID())== false) {
			Project2App.instance.m_GameDataManager.m_GameSystemData.AddAchievementShow(date.GetGUID());
			
			string message = string.Format("{0} {1} {2}", GameDataDB.StrID(1714), date.Name_CH, GameDataDB.StrID(1716));
            // An awake bar takes the message directly; otherwise the message is appended to the
            // saved list and written out.
            if(Singleton<GUIMessageUnderBar>.m_IsAwake)
            {
                Singleton<GUIMessageUnderBar>.instance.AddMessage(message);
            }
            else
            {
                Project2App.instance.m_GameDataManager.m_GameSystemData.AddMessageToShowList(message);
                Project2App.instance.m_GameDataManager.SaveData();
            }
		}
    }
	
	public static void AddMissionMessage(int GUID) {
		if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckQuestShowExist(GUID) == false)
		{
			Project2App.instance.m_GameDataManager.m_GameSystemData.AddQuestShow(GUID);
			S_Quest_Tmp date = GameDataDB.QuestDB.GetData(GUID);
			
			// Same pattern as achievements, with strings 1713 and 1715 around the quest name.
			string message = string.Format("{0} {1} {2}", GameDataDB.StrID(1713), date.Name_CH, GameDataDB.StrID(1715));
			if(Singleton<GUIMessageUnderBar>.m_IsAwake)
            {
                Singleton<GUIMessageUnderBar>.instance.AddMessage(message);
            }
            else
            {
                Project2App.instance.m_GameDataManager.m_GameSystemData.AddMessageToShowList(message);
                Project2App.instance.m_GameDataManager.SaveData();
            }
		}
		
	}
	
    public void AddMessage(string message)
    {
		m_MessageList.Add(message);
		Project2App.instance.m_GameDataManager.SaveData();
        ShowMessage();
    }

    public bool isEnable
    {
        get {return m_Enable;}
        // Setting true tries to show a waiting message at once; setting false does not hide one
        // already on screen.
        set { m_Enable = value;
        if(m_Enable == true)
        {
            ShowMessage();
        }
        }
    }

    void ShowMessage()
    {
            if (!this.gameObject.activeInHierarchy && m_Enable == true && m_MessageList.Count > 0)
            {
                OpenDlg();
            }
    }

    void OpenDlg()
    {
        if (m_MessageList.Count > 0)
        {
			// Wrapped at 50 by TextMeshHelper.WarpWord, then removed from the list and the data
			// saved before the bar slides in.
			m_MessageText.text = TextMeshHelper.WarpWord( m_MessageList[0] ,50);
            m_MessageList.RemoveAt(0);
			Project2App.instance.m_GameDataManager.SaveData();
            Open();
        }
    }


}

/// <summary>
/// Display fields for one mission entry.
/// </summary>
public class MissionShowData
{
	public int Key;
	public int GUID;
	public bool IsNewQuest;
	public bool ShowRefreshButton;
	public string IconName;
	public string Name;
	public string Note;
	public int FinishCond1;
	public int Progress;
	public ENUM_QuestFinishType FinishType;
	public ENUM_QuestState state;
	public S_GiftBox_Tmp GiftData;
	public string MissionDeadLine;
	public Action<Transform> RemoveSlotCallBack;
	
	public int TopPriority;
	public int SortValue;
}

/// <summary>
/// Display fields for one achievement entry.
/// </summary>
public class AchievementShowData
{
	public int GUID;
	public int Type;
	public string IconName;
	public string Name;
	public string Note;
	public int FinishCond;
	public int Progress;
	public bool ShowProgressBar;
	public ENUM_Achievement_State State;
	public S_GiftBox_Tmp GiftData;
	public int SortValue;
}
