/*
 * Plain class that drives one barracks slot prefab. Init finds its children by fixed paths and
 * sets their starting visibility. SetData shows a local soldier or empties the slot, and
 * SetSlotType switches the button and overlays for each slot kind. SetData never activates
 * m_MainContent; a later SetSlotType(Normal) does, while the other kinds keep it hidden.
 */
using UnityEngine;
using DG.Tweening;

public class cUI_BarrackSlot
{
	public tk2dUIItem m_Base;
	public tk2dTextMesh m_TextSlotNumber;

	public GameObject m_MainContent;
	public tk2dSprite m_SpriteSoldier;
	public tk2dSprite m_SpriteSoldierExist;
	public tk2dSprite m_SpriteSoldierNull;
	public tk2dSprite m_SpriteStar;
	public TMPro.TextMeshPro m_LVText;
	public tk2dTextMesh m_TextDebugGUID;

	public GameObject m_SelectContent;
	public tk2dUIItem m_ButtonCancel;
	public tk2dUIItem m_ButtonFight;
	
	//對於傭兵暗色遮罩(是對方戰)
	public tk2dSprite m_SpriteDisable;
	
	public ENUM_BarrackNewSlotType m_SlotType{get; private set;}
	
	//兵種社群id
	public int m_GUID;
	
	/// <summary>
	/// Must run before any other member, since they all use the references found here; a missing
	/// child path throws.
	/// </summary>
	public void Init(GameObject GameObjectParent)
	{
		
		//=========================================
		m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
		//=========================================
		m_MainContent = GameObjectParent.transform.Find("ButtonGraphic/MainContent").gameObject;
		m_MainContent.SetActive(true);
		m_SpriteSoldier = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteSoldier").GetComponent<tk2dSprite>();
		m_SpriteSoldier.gameObject.SetActive(true);
		
		m_SpriteSoldierExist = GameObjectParent.transform.Find("ButtonGraphic/SpriteSoldierExist").GetComponent<tk2dSprite>();
		m_SpriteSoldierExist.gameObject.SetActive(false);
		
		m_SpriteSoldierNull = GameObjectParent.transform.Find("ButtonGraphic/SpriteSoldierNull").GetComponent<tk2dSprite>();
		m_SpriteSoldierNull.gameObject.SetActive(true);
		
		m_SpriteStar = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteStar").GetComponent<tk2dSprite>();
		m_SpriteStar.gameObject.SetActive(true);
		
		m_LVText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/LvText").GetComponent<TMPro.TextMeshPro>();

		m_TextDebugGUID = GameObjectParent.transform.Find("ButtonGraphic/MainContent/TextDebugGUID").GetComponent<tk2dTextMesh>();
		m_TextDebugGUID.text = "GUID 0";

		m_SelectContent = GameObjectParent.transform.Find("ButtonGraphic/SelectContent").gameObject; 
		m_SelectContent.SetActive(false);

		m_SpriteDisable = GameObjectParent.transform.Find("ButtonGraphic/SpriteDisable").GetComponent<tk2dSprite>(); 
		m_SpriteDisable.gameObject.SetActive(false);
		
	}
	
	//citizenGUID本地面的guid,兵種的社區id
	public void SetData(int citizenGUID, C_RoleDataEx roleDataEx)
	{
		string resString = null;

		// A negative ID, an ID not in citizenData, or an unknown template all end in SetEmpty,
		// which sets m_GUID to -1. m_GUID takes the new ID only once every lookup succeeds.
		if (citizenGUID < 0)
		{
			SetEmpty();
			return;
		}
		
		S_CitizenData citizenData = null;
		// On a miss, TryGetValue leaves citizenData null, which is caught just below.
		roleDataEx.citizenData.TryGetValue(citizenGUID, out citizenData);//本地兵種
		
		if (citizenData == null)
		{
			SetEmpty();
			return;
		}
		
		S_Citizen_Tmp citizenTmpData = GameDataDB.CitizenDB.GetData(citizenData.tmpID);	//產兵殿社群兵種
		
		if (citizenTmpData == null)
		{
			SetEmpty();
			return;
		}
		//=========================
		m_GUID = citizenGUID;
		
		if (!m_SpriteSoldier.SetSprite(citizenTmpData.ResID))
		{
			Debug.LogWarning("Resources can't find! CitizenTempleteID: " + citizenTmpData.GUID + ", ResID: " + citizenTmpData.ResID);
		}

		m_SpriteSoldierExist.gameObject.SetActive(true);
		
		// The star level picks both sprites by name: StarLV 3 gives "Icon_Star3" for the star and
		// "Frame1_Star3" for the frame.
		resString = "Icon_Star" + citizenTmpData.StarLV;
		m_SpriteStar.SetSprite(resString);
		

		m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), citizenData.normalLV);
			
		
		resString = "Frame1_Star" + citizenTmpData.StarLV;
		m_SpriteSoldierExist.SetSprite(resString);

		m_TextDebugGUID.text = string.Empty;
		m_TextDebugGUID.gameObject.SetActive(false);
	}
	
	public void SetEmpty()
	{
		m_GUID = -1;
		m_MainContent.SetActive(false);
		m_SpriteSoldierExist.gameObject.SetActive(false);
		
		// This also hides the empty-slot sprite; SetSlotType(Add) is what shows it again.
		m_SpriteSoldierNull.gameObject.SetActive(false);
	}

	//元件切換
	public void SetSlotType(ENUM_BarrackNewSlotType emType)
	{		
		m_SlotType = emType;
		// Every call starts from a disabled button with content and mask hidden, so only the
		// branch below decides what shows. Empty keeps that state and leaves m_SpriteSoldierNull
		// and m_SpriteSoldierExist as they were.
		m_Base.enabled = false;
		m_MainContent.SetActive(false);
		m_SpriteDisable.gameObject.SetActive(false);
		
		switch (emType)
		{
			case ENUM_BarrackNewSlotType.Empty:
				break;
			case ENUM_BarrackNewSlotType.Normal:
				m_Base.enabled = true;
				m_MainContent.SetActive(true);
				break;
			case ENUM_BarrackNewSlotType.Add:
				m_Base.enabled = true;
				m_SpriteSoldierNull.gameObject.SetActive(true);
				break;
			case ENUM_BarrackNewSlotType.Lock:
				// Lock hides the empty-slot sprite and shows the dark cover, leaving the button
				// disabled.
				m_SpriteSoldierNull.gameObject.SetActive(false);
				m_SpriteDisable.gameObject.SetActive(true);
				break;
		}
	}
}
