/*
 * Fills one slot of a combat troop list with either a god-power card or a citizen unit, reading
 * the combat manager and the game data tables. Init must run first. It binds the slot's child
 * sprites and texts by name, disables the button and hides the debug text. SetData then picks a
 * branch by id range and sets portrait, frame, star, level and a usage count. It returns early,
 * leaving the earlier contents in place, when a lookup fails.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class cUI_CSMSandTroopsSlot {
	
	public tk2dUIItem 		m_Button;
	public tk2dSprite 		m_ButtonGraphic;
	public tk2dSprite		m_Portrait;		
	public TMPro.TextMeshPro	m_GUIDText;
	public tk2dSprite		m_StarIcon;
	public TMPro.TextMeshPro	m_LevelText;
	public TMPro.TextMeshPro	m_TimesText;

	/// <summary>
	/// Last id passed to SetData, kept with the 10000 offset for god-power cards.
	/// </summary>
	private int					m_GUID;
	private S_CitizenData 		m_CitizenData;
	private int					m_SlotGUID;
	
	public void Init(GameObject parentGameObject, int slotGUID)
	{	
		m_SlotGUID = slotGUID;
		
		// 按鈕 物件		
		m_Button = parentGameObject.GetComponent<tk2dUIItem>();
		m_Button.enabled = false;
		
		// 按鈕的背景顏色
		m_ButtonGraphic = parentGameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>();	

		// 英雄的圖示
		m_Portrait = parentGameObject.transform.Find("Portrait").GetComponent<tk2dSprite>();		
		
		// debug 
		m_GUIDText = parentGameObject.transform.Find("GUIDText").GetComponent<TMPro.TextMeshPro>();	
		
		// 星級icon
		m_StarIcon = parentGameObject.transform.Find("StarIcon").GetComponent<tk2dSprite>();
		m_GUIDText.gameObject.SetActive(false);
		
		// 英雄的等級文字
		m_LevelText = parentGameObject.transform.Find("LevelText").GetComponent<TMPro.TextMeshPro>();
		
		// 英雄的次數
		m_TimesText = parentGameObject.transform.Find("TimesText").GetComponent<TMPro.TextMeshPro>();
		
	}

	public void SetData(int citizenGUID)
	{
		m_GUID = citizenGUID;
		
		// Ids from 10000 up are god-power cards, and their template id is the id minus 10000, so
		// 10023 looks up template 23. Lower ids index the citizen data of a combat side.
		if(citizenGUID >= 10000) // 神力卡
		{
			S_GodPower_Tmp tmp = GameDataDB.GodPowerDB.GetData(citizenGUID-10000);
			if(tmp!=null)
			{
				tk2dSpriteCollectionData collection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("PlayerSkillIconCollection");
				if(!m_Portrait.SetSprite(collection, tmp.SkillIconResID))
				{
					Debug.LogWarning("Portrait icon can't find! GodPowerTempleteID: " + tmp.GUID + ", ResID: " + tmp.SkillIconResID);
				}
			}
	
			// This position and scale are set even when the template lookup failed; the rest of
			// the slot is then left as it was.
			m_Portrait.gameObject.transform.localPosition = new Vector3(-2f, 2f, m_Portrait.gameObject.transform.localPosition.z);
			m_Portrait.scale = new Vector3(0.95f, 0.95f, 1.0f);
			if(tmp == null)
				return;
			
			// Level is the template GUID with its first digit dropped, and 0 becomes 10. GUID 23
			// gives 3; GUID 20 gives 0 and so level 10.
			int level = Convert.ToInt32(tmp.GUID.ToString().Substring(1));
			if(level==0)
				level = 10;
			
			m_LevelText.text = "<sub>Lv </sub>" + level.ToString();
			
			
			int times = 0;
			// Takes the count of the first used-god-power entry whose guid matches; with no entry
			// the slot shows x0.
			for(int i=0; i< Project2App.instance.combatManager.UsedGodPower.Count; ++i)
			{
				if(Project2App.instance.combatManager.UsedGodPower[i].guid == tmp.GUID)
				{
					times = Project2App.instance.combatManager.UsedGodPower[i].count;
						break;
				}
			}
			
			m_TimesText.text = "x"+times.ToString();

			m_GUIDText.gameObject.SetActive(false);

			

			m_ButtonGraphic.SetSprite("Frame1_new");
			m_StarIcon.gameObject.SetActive(false);
		} else {
			
			//防守方框是出戰(pve防守方專用)
			if(Project2App.instance.combatManager.UsePveBarrackFlag == false){
				m_CitizenData = Project2App.instance.combatManager.OffenseSideRoleData.citizenData[citizenGUID];
			}
			else{
				m_CitizenData = Project2App.instance.combatManager.DefenseSideRoleData.citizenData[citizenGUID];
			}
			if( m_CitizenData == null)
				return;
			S_Citizen_Tmp tmp = GameDataDB.CitizenDB.GetData(m_CitizenData.tmpID);
			if(tmp == null)
				return;
			
			tk2dSpriteCollectionData collection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("PortraitCollection");
			if(!m_Portrait.SetSprite(collection, tmp.ResID))
			{
				Debug.LogWarning("Portrait icon can't find! CitizenTempleteID: " + tmp.GUID + ", ResID: " + tmp.ResID);
			}
			
			// Frame and star sprites are picked by star level, e.g. StarLV 3 gives Frame1_Star3
			// and Icon_Star3. This branch does not reset the portrait position or scale set by the
			// god-power branch.
			m_ButtonGraphic.SetSprite("Frame1_Star" + tmp.StarLV);
			m_StarIcon.gameObject.SetActive(true);
			m_StarIcon.SetSprite("Icon_Star" + tmp.StarLV);
			
			m_LevelText.text = "<sub>Lv</sub>" + m_CitizenData.normalLV.ToString();

			List<SentTroops> list = Project2App.instance.combatManager.GetSentTroops();
			
			// Uses the times of the first sent-troops entry with this citizen GUID, or 0 if the
			// citizen was not sent.
			int times = 0;
			for(int i=0; i< list.Count; ++i)
			{
				if(list[i].guid == citizenGUID)
				{
					times = list[i].times;
					break;
				}
			}
			
			m_TimesText.text = "x"+times.ToString();
		}
		
	}
	
}
