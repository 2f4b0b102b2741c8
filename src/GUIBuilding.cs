/*
 * Runs the context menu for one selected building on the HUD. Open reads the building's saved
 * state and unit template, then builds a centred title row (type icon, level, name). It then
 * builds a left group of buttons (info, guard or job slots showing citizen portraits, feature
 * buttons) and a right group (upgrade, finish now, cancel), and shifts the menu so the two groups
 * balance. Every button it shows is added to GUIHUD's m_EatInputUIItems and taken out again by
 * Close, ClearSlotButtons or DeleteInstantiateObject. Slot drag and drop runs through
 * GUIExchangeInfo and ends in JsonSlot_Farm.BuildingAssign. The click handlers read slot indices
 * back out of the button names that Open sets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using Holoville.HOTween.Core;

[PrefabAttribute("Prefabs/HUD/Menu/BuildingMenu")]
public class GUIBuilding : Singleton<GUIBuilding>
{
	/// <summary>
	/// Map-side building object found by GUID in Open; upgrade, cancel, finish-now pricing and PK
	/// manager setup all act on it.
	/// </summary>
	private Building m_Building;
	
	public GameObject m_BuildingDescPanel;
	public GameObject m_BuildingDescContainer;
	public tk2dSprite m_BuildingTypeIcon;
	public TMPro.TextMeshPro m_BuildingLVText;
	public TextMesh m_BuildingNameText;
	/// <summary>
	/// Template only: each Open destroys the previous clone and makes a new one in m_InfoButton, so
	/// this object itself is never shown as the info button.
	/// </summary>
	public tk2dUIItem m_InfoButtonRefObj;
	[HideInInspector]
	public tk2dUIItem m_InfoButton;
	private TextMesh m_InfoButtonText;
	/// <summary>
	/// The reference buttons from here down are cloned by CreateOpenMenuButton. Each clone's name
	/// is the reference name plus the building GUID. OnOpenMenuButtonClick finds the reference name
	/// inside the clicked name to tell which feature was pressed, so these reference names must
	/// stay distinct.
	/// </summary>
	public tk2dUIItem m_OpenMenuButtonRefObj;
	public tk2dUIItem m_OpenCitizenIntensifyButtonRefObj;
	public tk2dUIItem m_PractiseButtonRefObj;
	public tk2dUIItem m_OpenGodPowerCreateButtonRefObj;
	public tk2dUIItem m_OpenGodPowerUpgradeButtonRefObj;
	public tk2dUIItem m_PKDefenseButtonRefObj;
	public tk2dUIItem m_PKFightButtonRefObj;
	
	/// <summary>
	/// Slot template for business buildings; enabled only while Open clones it, then hidden again.
	/// </summary>
	public GameObject m_AssignJobButtonRefObj;
	private List<tk2dUIItem> m_OpenMenuButtons = new List<tk2dUIItem>();
	
	/// <summary>
	/// Clones of m_AssignJobButtonRefObj in slot order, so list index equals the slot index used in
	/// the business citizenGUID array.
	/// </summary>
	private List<GameObject> m_AssignJobButtons = new List<GameObject>();
	
	public GameObject m_GuardButtonRefObj;
	/// <summary>
	/// Clones of m_GuardButtonRefObj in slot order, indexed the same way as the bunker citizenGUID
	/// array.
	/// </summary>
	private List<GameObject> m_GuardButtons = new List<GameObject>();

	public tk2dUIItem m_DeployButton;
	public TextMesh m_DeployButtonText;
	
	public tk2dUIItem m_UpgradeButton;
	public tk2dSprite m_UpgradeButtonIcon;
	public TextMesh m_UpgradeButtonText;
	public TextMesh m_UpgradeButtonLackLevelText;
	public TMPro.TextMeshPro m_UpgradePriceText;
	
	public tk2dUIItem m_FinishNowButton;
	public TextMesh m_FinishNowButtonText;
	public TMPro.TextMeshPro m_FinishNowPriceText;
	
	public tk2dUIItem m_BuildUpgradeCancelButton;
	
	public tk2dUIItem ShowInfoReferencePos;
	
	//Guard or No Guard (to decide the deploy button)
	public bool isHaveguard {get; private set;}
	
	/// <summary>
	/// Key into the role's buildingData for the building on show; Close sets it to -1 and Reopen
	/// relies on reading it before Close runs.
	/// </summary>
	public int m_UnitGUID{ get; private set; }
	/// <summary>
	/// Template used for the title row, slot count and button choice. While upgrading it is the
	/// template one id below the stored tmpID, whereas Update and the selection methods look up the
	/// stored tmpID itself.
	/// </summary>
	public S_Unit_Tmp m_UnitTemplete{ get; private set; }
	
	public bool isShowDebugMessage = false;
	
	/// <summary>
	/// Guards the one-time parenting under the HUD's lower centre anchor, so later Opens keep
	/// whatever position the menu was moved to.
	/// </summary>
	private bool m_IsFirstInit = false;
		
	/// <summary>
	/// The deploy click handler is attached here once. The upgrade, finish-now and cancel handlers
	/// are instead re-attached on every Open.
	/// </summary>
	void Start()
	{
		m_DeployButton.OnClickUIItem += OnDeployButtonClick;
		
		m_DeployButtonText.text = GameDataDB.StrID(1014);
		m_FinishNowButtonText.text = GameDataDB.StrID(1016);
		m_UpgradeButtonText.text = GameDataDB.StrID(1023);
		
		isHaveguard = false;
	}
	
	/// <summary>
	/// Builds the whole menu for the building GUID given. The building must already exist in the
	/// role's buildingData: unlike the handlers, this method indexes it without a ContainsKey
	/// check.
	/// </summary>
	public void Open(int building)
	{
		if(m_IsFirstInit == false)
		{
			SetParent(GUIHUD.instance.m_LowerCenterAnchor);
			
			if(Singleton<GUIBuilding>.m_Prefab!=null)
				transform.localPosition = Singleton<GUIBuilding>.m_Prefab.transform.localPosition;
	
			m_IsFirstInit = true;
		}
		
		m_UnitGUID = building;
		S_BuildingData roleBuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_UnitGUID];
		// For a building in the Upgrade state, the template looked up is tmpID-1 rather than
		// tmpID.
		if(roleBuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			m_UnitTemplete = GameDataDB.UnitDB.GetData(roleBuildingData.tmpID-1);
		}
		else
		{
			m_UnitTemplete = GameDataDB.UnitDB.GetData(roleBuildingData.tmpID);  
		}
		m_Building = Project2App.instance.mapManager.FindBuilding(m_UnitGUID);
		
		gameObject.SetActive(true);
		m_BuildingDescPanel.SetActive(true);
		
		// Running width of the title row. Example: icon half-width 20 gives 35; level text 40 wide
		// gives 70; name 100 wide gives 170. The container then moves to x = -85, which centres
		// the row.
		float XOffset = 0;
		
		if(C_RoleDataEx.IsBizBuildingUnit(m_UnitTemplete.Type))
		{
			m_BuildingTypeIcon.gameObject.SetActive(true);
			switch (m_UnitTemplete.Type)
			{
			case ENUM_UnitType.ENUM_UnitType_Gold://金屋
				m_BuildingTypeIcon.SetSprite("Icon_BuildingType_Gold_new");break;
			case ENUM_UnitType.ENUM_UnitType_SP://菁英聖殿
				m_BuildingTypeIcon.SetSprite("Icon_BuildingType_Soul_new");break;
			}
		}
		else if(C_RoleDataEx.IsDefBuildingUnit(m_UnitTemplete.Type))
		{
			m_BuildingTypeIcon.SetSprite("Icon_BuildingType_Defense_new");
		}
		else if (C_RoleDataEx.IsFunctionBuildingUnit(m_UnitTemplete.Type))
		{
			m_BuildingTypeIcon.SetSprite("Icon_BuildingType_Function_new");
		}
		else if (m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
		{
			m_BuildingTypeIcon.SetSprite("Icon_BuildingType_Decorative_new");
		}
		else
		{
			m_BuildingTypeIcon.SetSprite("Icon_BuildingType_Function_new");
		}
		
		// Only half the icon width is added, plus a 15-unit gap; the level text is placed at the
		// result.
		XOffset += m_BuildingTypeIcon.GetBounds().extents.x + 15;
		
		m_BuildingLVText.gameObject.transform.localPosition = new Vector3(XOffset, 
			m_BuildingLVText.gameObject.transform.localPosition.y, 
			m_BuildingLVText.gameObject.transform.localPosition.z);
		m_BuildingLVText.text = "<sub>Lv</sub>"+m_UnitTemplete.Level.ToString();
		// The mesh is rebuilt now so that bounds on the next step reflect the new level string
		// rather than the previous building's.
		m_BuildingLVText.ForceMeshUpdate();
		
		XOffset += m_BuildingLVText.bounds.size.x - 5;
		
		m_BuildingNameText.gameObject.transform.localPosition = new Vector3(XOffset, 
			m_BuildingNameText.gameObject.transform.localPosition.y, 
			m_BuildingNameText.gameObject.transform.localPosition.z);
		m_BuildingNameText.text = m_UnitTemplete.Name_CH;
		
		XOffset += m_BuildingNameText.renderer.bounds.size.x;
		
		m_BuildingDescContainer.transform.localPosition = new Vector3(-XOffset / 2, 
			m_BuildingDescContainer.transform.localPosition.y, 
			m_BuildingDescContainer.transform.localPosition.z);
		
		
		// Running x positions for the left and right groups. Each button adds half its width, is
		// placed, then adds the other half, so neighbouring centres sit one average width apart.
		float RightButtonWidth = 0;
		float LeftButtonWidth = 0;
		
		//隱藏所有button
		m_DeployButton.gameObject.SetActive(false);
		// The fixed buttons start hidden; only the state and type branches below turn them back
		// on.
		m_UpgradeButton.gameObject.SetActive(false);
		m_BuildUpgradeCancelButton.gameObject.SetActive(false);
		m_FinishNowButton.gameObject.SetActive(false);
		
		// Clones left from a previous Open are destroyed first, so opening another building
		// without Close does not stack buttons.
		foreach(var openMenuButton in m_OpenMenuButtons)
		{
			DeleteInstantiateObject(openMenuButton);
		}
		m_OpenMenuButtons.Clear();
		
		ClearSlotButtons();
		
		DeleteInstantiateObject(m_InfoButton);
		
		// The info button is the first left button and sits at x = 0. Only its right half is
		// counted next, and the left half is subtracted again near the end.
		m_InfoButton = Instantiate(m_InfoButtonRefObj) as tk2dUIItem;
		m_InfoButton.transform.parent = m_InfoButtonRefObj.transform.parent;
		m_InfoButton.name = "InfoButton" + m_UnitGUID;
		m_InfoButton.transform.localScale = m_InfoButtonRefObj.transform.localScale;
		m_InfoButton.gameObject.SetActive(true);
		m_InfoButton.OnClickUIItem += OnInfoButtonnClick;
		m_InfoButtonText = m_InfoButton.gameObject.transform.Find("ButtonGraphic/Text").GetComponent<TextMesh>();
		m_InfoButtonText.text = GameDataDB.StrID(1011);
		GUIHUD.instance.m_EatInputUIItems.Add(m_InfoButton);
		
		m_InfoButton.gameObject.transform.localPosition = new Vector3(LeftButtonWidth, m_InfoButtonRefObj.gameObject.transform.localPosition.y, m_InfoButtonRefObj.gameObject.transform.localPosition.z);
		LeftButtonWidth += m_InfoButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x;
		
		// Bunker: one guard slot per MaxCitizen, plus a deploy button when at least one guard is
		// assigned. As with the business and feature branches, nothing is built while state is
		// None.
		if(m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
		{
			// None is the state that OnBuildUpgradeCancelButtonClick treats as a build that can be
			// cancelled.
			if(roleBuildingData.state != ENUM_BuildingState.ENUM_BuildingState_None)
			{
				// The template is switched on so the clones start active, and switched off again
				// after the loop.
				m_GuardButtonRefObj.SetActive(true);
				
				isHaveguard = false; 
				
				// Assumes bunker.citizenGUID holds at least MaxCitizen entries; -1 in an entry
				// marks an empty slot.
				for(int i = 0 ; i < m_UnitTemplete.MaxCitizen ; i++)
				{
					tk2dUIItem guardButton = (Instantiate(m_GuardButtonRefObj) as GameObject).GetComponent<tk2dUIItem>();
					
					guardButton.transform.parent = m_GuardButtonRefObj.transform.parent;
					// The slot index is written straight after "GuardButton". The guard handlers
					// read back only the single character at that spot, so indices are read as one
					// digit.
					guardButton.name = "GuardButton" + i.ToString();
					guardButton.transform.localScale = m_GuardButtonRefObj.transform.localScale;
					guardButton.enabled = true;
					
					// An extra 5 units separates each slot from the previous button.
					LeftButtonWidth += guardButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x + 5;
					guardButton.transform.localPosition = new Vector3(LeftButtonWidth, m_GuardButtonRefObj.transform.localPosition.y, m_GuardButtonRefObj.transform.localPosition.z);
					LeftButtonWidth += guardButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x;
					
					int citizenGUID = roleBuildingData.bunker.citizenGUID[i];
					
					if(citizenGUID != -1)
					{
						isHaveguard = true;
						
						S_CitizenData roleCitizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[citizenGUID];
						if(roleCitizenData == null)
						{
							// If the citizen record or its template is missing, Open stops here.
							// The remaining slots, the right-side buttons and the final centring
							// are then not done for this opening.
							return;
						}
						S_Citizen_Tmp TempRoleCitizenData = GameDataDB.CitizenDB.GetData(Project2App.instance.roleSystem.GetRoleData().citizenData[citizenGUID].tmpID);
						if(TempRoleCitizenData == null)
						{
							return;
						}
						guardButton.transform.Find("ButtonGraphic/Portrait").gameObject.SetActive(true);
						guardButton.transform.Find("ButtonGraphic/Portrait").GetComponent<tk2dSprite>().SetSprite(TempRoleCitizenData.ResID);

						guardButton.transform.Find("ButtonGraphic/StarIcon").gameObject.SetActive(true);
						guardButton.transform.Find("ButtonGraphic/StarIcon").GetComponent<tk2dSprite>().SetSprite("Icon_Star" + TempRoleCitizenData.StarLV);

						guardButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().SetSprite("Frame1_Star" + TempRoleCitizenData.StarLV);

						guardButton.transform.Find("ButtonGraphic/LevelText").gameObject.SetActive(true);
						guardButton.transform.Find("ButtonGraphic/LevelText").GetComponent<TMPro.TextMeshPro>().text = "<sub>Lv </sub>"+roleCitizenData.normalLV;
						// An occupied slot is named like "GuardButton2_57" for slot 2 holding
						// citizen 57. FindGuardOnSlot reads the GUID from character 13 on, and
						// OnGuardButtonDown treats names longer than "GuardButton0_" as occupied.
						guardButton.name = guardButton.name + "_" + citizenGUID;
					}
					else
					{
						// An empty slot gets a plain frame and the name "GuardButton2_". The
						// trailing underscore is what SwitchGuardButton looks for.
						guardButton.transform.Find("ButtonGraphic/Portrait").gameObject.SetActive(false);
						guardButton.transform.Find("ButtonGraphic/StarIcon").gameObject.SetActive(false);
						guardButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().SetSprite("Frame1_new");
						guardButton.transform.Find("ButtonGraphic/LevelText").gameObject.SetActive(false);
						
						//for drop button name recognize
						guardButton.name = guardButton.name + "_";
					}
					
					guardButton.OnClickUIItem += OnGuardButtonClick;
					guardButton.OnDownUIItem += OnGuardButtonDown;
					guardButton.OnDragUIItem += OnGuardButtonDrag;
					guardButton.OnDropUIItem += OnGuardButtonDrop;
					
					GUIHUD.instance.m_EatInputUIItems.Add(guardButton.GetComponent<tk2dUIItem>());
					
					m_GuardButtons.Add(guardButton.gameObject);
				}
				
				m_GuardButtonRefObj.SetActive(false);
	
				// A 10-unit gap follows the slot row, but only if a slot was actually made.
				if(m_UnitTemplete.MaxCitizen > 0)
				{
					LeftButtonWidth += 10f;
				}
				
				// The deploy button needs at least one occupied slot (isHaveguard was reset to
				// false before the loop) and a state other than Disable.
				if(isHaveguard && roleBuildingData.state != ENUM_BuildingState.ENUM_BuildingState_Disable)
				{
					m_DeployButton.gameObject.SetActive(true);
					LeftButtonWidth += m_DeployButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x;
					
					m_DeployButton.transform.localPosition = new Vector3(LeftButtonWidth, m_DeployButton.transform.localPosition.y, m_DeployButton.transform.localPosition.z);
					LeftButtonWidth += m_DeployButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x;
					
					// The deploy button is a fixed object, not a clone, so Close only unregisters
					// it and never destroys it.
					GUIHUD.instance.m_EatInputUIItems.Add(m_DeployButton);
				}
			}
		}
		else if (C_RoleDataEx.IsBizBuildingUnit(m_UnitTemplete.Type))
		{
			// Business buildings: job slots named "AssignJobButton" plus the index with no suffix.
			// The job handlers parse everything after the prefix, so indices are not limited to
			// one digit.
			if(roleBuildingData.state != ENUM_BuildingState.ENUM_BuildingState_None)
			{
				m_AssignJobButtonRefObj.SetActive(true);
				
				for(int i = 0 ; i < m_UnitTemplete.MaxCitizen ; i++)
				{
					// Same layout and portrait rules as the guard slots, but reading
					// business.citizenGUID; a missing citizen or template ends Open the same way.
					var assignJobButton = (Instantiate(m_AssignJobButtonRefObj) as GameObject).GetComponent<tk2dUIItem>();
					
					assignJobButton.transform.parent = m_AssignJobButtonRefObj.transform.parent;
					assignJobButton.name = "AssignJobButton" + i.ToString();
					assignJobButton.transform.localScale = m_AssignJobButtonRefObj.transform.localScale;
					
					LeftButtonWidth += assignJobButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x + 5;
					assignJobButton.transform.localPosition = new Vector3(LeftButtonWidth, m_AssignJobButtonRefObj.transform.localPosition.y, m_AssignJobButtonRefObj.transform.localPosition.z);
					LeftButtonWidth += assignJobButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x;
					
					int citizenGUID = roleBuildingData.business.citizenGUID[i];
					
					if(citizenGUID != -1)
					{
						S_CitizenData roleCitizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[citizenGUID];
						if(roleCitizenData == null)
						{
							return;
						}
						S_Citizen_Tmp TempRoleCitizenData = GameDataDB.CitizenDB.GetData(Project2App.instance.roleSystem.GetRoleData().citizenData[citizenGUID].tmpID);
						if(TempRoleCitizenData == null)
						{
							return;
						}
						assignJobButton.transform.Find("ButtonGraphic/Portrait").gameObject.SetActive(true);
						assignJobButton.transform.Find("ButtonGraphic/Portrait").GetComponent<tk2dSprite>().SetSprite(TempRoleCitizenData.ResID);

						assignJobButton.transform.Find("ButtonGraphic/StarIcon").gameObject.SetActive(true);
						assignJobButton.transform.Find("ButtonGraphic/StarIcon").GetComponent<tk2dSprite>().SetSprite("Icon_Star" + TempRoleCitizenData.StarLV);

						assignJobButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().SetSprite("Frame1_Star" + TempRoleCitizenData.StarLV);

						assignJobButton.transform.Find("ButtonGraphic/LevelText").gameObject.SetActive(true);
						assignJobButton.transform.Find("ButtonGraphic/LevelText").GetComponent<TMPro.TextMeshPro>().text = "<sub>Lv </sub>"+roleCitizenData.normalLV;
					}
					else
					{
						assignJobButton.transform.Find("ButtonGraphic/Portrait").gameObject.SetActive(false);
						assignJobButton.transform.Find("ButtonGraphic/StarIcon").gameObject.SetActive(false);
						assignJobButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().SetSprite("Frame1_new");
						assignJobButton.transform.Find("ButtonGraphic/LevelText").gameObject.SetActive(false);
					}
					
					assignJobButton.OnClickUIItem += OnAssignButtonClick;
					assignJobButton.OnDragUIItem += OnAssignButtonDrag;
					assignJobButton.OnDropUIItem += OnAssignButtonDrop;
					
					GUIHUD.instance.m_EatInputUIItems.Add(assignJobButton.GetComponent<tk2dUIItem>());
					
					m_AssignJobButtons.Add(assignJobButton.gameObject);
				}
	
				if(m_UnitTemplete.MaxCitizen > 0)
				{
					LeftButtonWidth += 10f;
				}
				
				m_AssignJobButtonRefObj.SetActive(false);
			}
		}
		else if(C_RoleDataEx.IsFunctionBuildingUnit(m_UnitTemplete.Type) || m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle)
		{
			// Function buildings and the castle get feature buttons whose count and kind depend on
			// the type: none for several types, two for temple, barrack and colosseum.
			// CreateOpenMenuButton returns null when no template is found, and that button is then
			// left out.
			if(roleBuildingData.state != ENUM_BuildingState.ENUM_BuildingState_None)
			{
				tk2dUIItem button = null;
				List<tk2dUIItem> buttons = new List<tk2dUIItem>();
	
				switch(m_UnitTemplete.Type)
				{
				case ENUM_UnitType.ENUM_UnitType_Castle:
					button = CreateOpenMenuButton(m_OpenCitizenIntensifyButtonRefObj, m_UnitGUID);
					if(button != null)
					{
						buttons.Add(button);
					}
					break;
				case ENUM_UnitType.ENUM_UnitType_SummonTower:
					button = CreateOpenMenuButton(m_OpenMenuButtonRefObj, m_UnitGUID);
					if(button != null)
					{
						buttons.Add(button);
					}
					break;
				case ENUM_UnitType.ENUM_UnitType_Temple:
					button = CreateOpenMenuButton(m_OpenGodPowerCreateButtonRefObj, m_UnitGUID);
					if(button != null)
					{
						buttons.Add(button);
					}
					button = CreateOpenMenuButton(m_OpenGodPowerUpgradeButtonRefObj, m_UnitGUID);
					if(button != null)
					{
						buttons.Add(button);
					}
					
					break;
				case ENUM_UnitType.ENUM_UnitType_Barrack:
					button = CreateOpenMenuButton(m_OpenMenuButtonRefObj, m_UnitGUID);
					if(button != null)
					{
						buttons.Add(button);
					}
					
					button = CreateOpenMenuButton(m_PractiseButtonRefObj, m_UnitGUID);
					if(button != null)
					{
						buttons.Add(button);
					}
					
					break;
				case ENUM_UnitType.ENUM_UnitType_TrainingRoom:
					break;
				case ENUM_UnitType.ENUM_UnitType_Guild:
					button = CreateOpenMenuButton(m_OpenMenuButtonRefObj, m_UnitGUID);
					if(button != null)
					{
						buttons.Add(button);
					}
					break;
				case ENUM_UnitType.ENUM_UnitType_Hospital:
					break;
				case ENUM_UnitType.ENUM_UnitType_Blacksmith:
					break;
				case ENUM_UnitType.ENUM_UnitType_Colosseum:
					//防守模式
					button = CreateOpenMenuButton(m_PKDefenseButtonRefObj, m_UnitGUID);
					// The colosseum gets defence and attack buttons, which OnOpenMenuButtonClick
					// tells apart by reference name.
					if(button != null)
					{
						buttons.Add(button);
					}
					
					//進攻模式
					button = CreateOpenMenuButton(m_PKFightButtonRefObj, m_UnitGUID);
					if(button != null)
					{
						buttons.Add(button);
					}
					
					break;
				case ENUM_UnitType.ENUM_UnitType_ShoeStore:
					break;
				}
	
				// Feature buttons are laid out left to right after any slots. This overrides the x
				// that CreateOpenMenuButton copied from the reference.
				foreach(var tButton in buttons)
				{
					GUIHUD.instance.m_EatInputUIItems.Add(tButton);
					LeftButtonWidth += tButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x;
					
					tButton.gameObject.transform.localPosition = new Vector3(LeftButtonWidth, 
						tButton.gameObject.transform.localPosition.y, 
						tButton.gameObject.transform.localPosition.z);
					
					LeftButtonWidth += tButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x;
					
					m_OpenMenuButtons.Add(tButton);
				}
			}
		}
		
		// The upgrade button needs a level below MaxLevel and a state other than None or Upgrade.
		// The next level's template is taken to be GUID + 1.
		if(m_UnitTemplete.Level < m_UnitTemplete.MaxLevel && roleBuildingData.state != ENUM_BuildingState.ENUM_BuildingState_None && roleBuildingData.state != ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			S_Unit_Tmp nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(m_UnitTemplete.GUID + 1);
			if(nextLevelUnitTemplete == null)
			{
				Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + roleBuildingData.tmpID);
			}
			else
			{
				m_UpgradeButton.gameObject.SetActive(true);
				m_UpgradeButtonLackLevelText.gameObject.SetActive(false);
				
				// Building GUID 0 is checked against the role's gameLv through BuildLimit. Every
				// other building is checked against the castle level through EnableLv.
				if(m_UnitGUID == 0)
				{
					if(nextLevelUnitTemplete.BuildLimit > Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv)
					{
						m_UpgradeButtonIcon.gameObject.SetActive(false);
						m_UpgradePriceText.gameObject.SetActive(false);
						
						m_UpgradeButtonLackLevelText.gameObject.SetActive(true);
						// In either gated case the price and icon are hidden and a "level
						// required" text takes their place.
						m_UpgradeButtonLackLevelText.text = string.Format(GameDataDB.StrID(1029),nextLevelUnitTemplete.BuildLimit);
						m_UpgradeButtonLackLevelText.GetComponent<MitShadowText>().UpdateFont();
					}
				}
				else if(nextLevelUnitTemplete.EnableLv > Project2App.instance.roleSystem.GetRoleData().GetCastleLv())
				{
					m_UpgradeButtonIcon.gameObject.SetActive(false);
					m_UpgradePriceText.gameObject.SetActive(false);
					
					m_UpgradeButtonLackLevelText.gameObject.SetActive(true);
					m_UpgradeButtonLackLevelText.text = GameDataDB.StrID(1025) + nextLevelUnitTemplete.EnableLv + GameDataDB.StrID(1026);
					m_UpgradeButtonLackLevelText.GetComponent<MitShadowText>().UpdateFont();
				}
				
				// The lack-level text was switched off at the start of this branch and on only
				// when a gate failed, so reading its state picks price or gate text. This works
				// because the menu itself was made active at the top of Open.
				if(m_UpgradeButtonLackLevelText.gameObject.activeInHierarchy == false)
				{
					m_UpgradeButtonIcon.gameObject.SetActive(true);
					m_UpgradePriceText.gameObject.SetActive(true);
					
					// "{0:0,0}" adds group separators and always keeps at least two digits: 1500
					// gives "1,500" and 7 gives "07".
					m_UpgradePriceText.text = string.Format("{0:0,0}", nextLevelUnitTemplete.Cost);
					if(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold < nextLevelUnitTemplete.Cost)
					{
						// Vertex gradient is switched off so the flat red colour shows when gold
						// is below the cost.
						m_UpgradePriceText.enableVertexGradient = false;
						m_UpgradePriceText.color = new Color(1,0,0);
					}
					else
					{
						m_UpgradePriceText.enableVertexGradient = true;
						m_UpgradePriceText.color = new Color(1,1,1);
					}
				}
	
				// The right group has its own running width starting at 0, separate from the left
				// group.
				RightButtonWidth += m_UpgradeButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x;
				m_UpgradeButton.gameObject.transform.localPosition = new Vector3(RightButtonWidth, m_UpgradeButton.gameObject.transform.localPosition.y, m_UpgradeButton.gameObject.transform.localPosition.z);
				RightButtonWidth += m_UpgradeButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x;
				
				// Removing before adding keeps exactly one subscription, however many times Open
				// runs on this same button.
				m_UpgradeButton.OnClickUIItem -= OnUpgradeButtonClick;
				m_UpgradeButton.OnClickUIItem += OnUpgradeButtonClick;
				GUIHUD.instance.m_EatInputUIItems.Add(m_UpgradeButton);
			}
		}
		
		// Finish-now appears only while building (None) or upgrading; Update refreshes its price
		// each frame in these states.
		if(roleBuildingData.state == ENUM_BuildingState.ENUM_BuildingState_None || roleBuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			m_FinishNowButton.gameObject.SetActive(true);
	
			RightButtonWidth += m_FinishNowButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x;
			m_FinishNowButton.gameObject.transform.localPosition = new Vector3(RightButtonWidth, m_FinishNowButton.gameObject.transform.localPosition.y, m_FinishNowButton.gameObject.transform.localPosition.z);
			RightButtonWidth += m_FinishNowButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x;
			
			m_FinishNowButton.OnClickUIItem -= OnFinishNowButtonClick;
			m_FinishNowButton.OnClickUIItem += OnFinishNowButtonClick;
			GUIHUD.instance.m_EatInputUIItems.Add(m_FinishNowButton);
		}
		
		// Cancel uses the same state test. Its handler chooses build cancel or upgrade cancel from
		// the state.
		if(roleBuildingData.state == ENUM_BuildingState.ENUM_BuildingState_None || roleBuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			m_BuildUpgradeCancelButton.gameObject.SetActive(true);
			
			RightButtonWidth += m_BuildUpgradeCancelButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x;
			m_BuildUpgradeCancelButton.gameObject.transform.localPosition = new Vector3(RightButtonWidth, m_BuildUpgradeCancelButton.gameObject.transform.localPosition.y, m_BuildUpgradeCancelButton.gameObject.transform.localPosition.z);
			RightButtonWidth += m_BuildUpgradeCancelButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x;
			
			m_BuildUpgradeCancelButton.OnClickUIItem -= OnBuildUpgradeCancelButtonClick;
			m_BuildUpgradeCancelButton.OnClickUIItem += OnBuildUpgradeCancelButtonClick;
			GUIHUD.instance.m_EatInputUIItems.Add(m_BuildUpgradeCancelButton);
		}
		
		// This takes back the info button's left half-width so the left total measures from the
		// info button's left edge.
		LeftButtonWidth -= m_InfoButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x;

		// The menu shifts by half the difference between the two groups, and the description panel
		// shifts back by the same amount. Example: left 180, right 100 gives menu x = -40 and
		// panel local x = +40.
		this.gameObject.transform.localPosition = new Vector3(-((LeftButtonWidth - RightButtonWidth) / 2),this.gameObject.transform.localPosition.y, this.gameObject.transform.localPosition.z);
		m_BuildingDescPanel.transform.localPosition = new Vector3(-this.gameObject.transform.localPosition.x,m_BuildingDescPanel.transform.localPosition.y, m_BuildingDescPanel.transform.localPosition.z);
		ShowInfoReferencePos.gameObject.SetActive(false);
		
		SetOpenMenuButtonData();
	}
	
	/// <summary>
	/// Clones a feature button beside its reference. The label defaults to StrID(1015) and is
	/// replaced per building type and per reference button. The y and z come from
	/// m_OpenMenuButtonRefObj for every reference, so all feature buttons share one row height.
	/// </summary>
	tk2dUIItem CreateOpenMenuButton(tk2dUIItem buttonRefObj, int unitGUID)
	{
		// No button is made when no template is found for the building GUID.
		S_Unit_Tmp templete = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(unitGUID);
		if(templete == null)
		{
			return null;
		}
		
		var openMenuButton = Instantiate(buttonRefObj) as tk2dUIItem;
		openMenuButton.transform.parent = buttonRefObj.transform.parent;
		openMenuButton.name = buttonRefObj.name + unitGUID;
		openMenuButton.transform.localScale = buttonRefObj.transform.localScale;
		openMenuButton.gameObject.transform.localPosition = new Vector3(buttonRefObj.transform.localPosition.x, 
			m_OpenMenuButtonRefObj.gameObject.transform.localPosition.y, 
			m_OpenMenuButtonRefObj.gameObject.transform.localPosition.z);
		openMenuButton.gameObject.SetActive(true);
		openMenuButton.OnClickUIItem += OnOpenMenuButtonClick;
		
		TextMesh openMenuButtonText = openMenuButton.gameObject.transform.Find("ButtonGraphic/Text").GetComponent<TextMesh>();
		openMenuButtonText.text = GameDataDB.StrID(1015);
		
		switch(templete.Type)
		{
		case ENUM_UnitType.ENUM_UnitType_Castle:
			openMenuButtonText.text = GameDataDB.StrID(3601);
			break;
			
		case ENUM_UnitType.ENUM_UnitType_SummonTower:
			break;
			
		case ENUM_UnitType.ENUM_UnitType_Temple:
			if(buttonRefObj == m_OpenGodPowerCreateButtonRefObj)
			{
				openMenuButtonText.text = GameDataDB.StrID(3303);	
			}
			else if(buttonRefObj == m_OpenGodPowerUpgradeButtonRefObj)
			{
				openMenuButtonText.text = GameDataDB.StrID(3302);
			}
			
			break;
			
		case ENUM_UnitType.ENUM_UnitType_Barrack:
			if(buttonRefObj == m_PractiseButtonRefObj)
			{
				openMenuButtonText.text = GameDataDB.StrID(1028);
			}
			
			break;
		case ENUM_UnitType.ENUM_UnitType_TrainingRoom:
			break;
		case ENUM_UnitType.ENUM_UnitType_Guild:
			break;
		case ENUM_UnitType.ENUM_UnitType_Hospital:
			break;
		case ENUM_UnitType.ENUM_UnitType_Blacksmith:
			break;
		case ENUM_UnitType.ENUM_UnitType_Colosseum:
			if(buttonRefObj == m_PKDefenseButtonRefObj)
			{
				openMenuButtonText.text = GameDataDB.StrID(3701);	
			}
			else if(buttonRefObj == m_PKFightButtonRefObj)
			{
				openMenuButtonText.text = GameDataDB.StrID(3702);	
			}
			break;
		case ENUM_UnitType.ENUM_UnitType_ShoeStore:
			break;
		}
		
		return openMenuButton;
	}
	
	/// <summary>
	/// The GUID is saved first because Close resets m_UnitGUID to -1.
	/// </summary>
	public void Reopen()
	{
		int buildingGUID = m_UnitGUID;
		Close();
		Open(buildingGUID);
	}
	
	public void SetOpenMenuButtonData()
	{
	}
	
	/// <summary>
	/// Unregisters a clone from input eating and destroys its GameObject. Setting the parameter to
	/// null does not clear the caller's field. A later call on that field still skips, since Unity
	/// treats a destroyed object as false.
	/// </summary>
	public void DeleteInstantiateObject(tk2dUIItem UIItem)
	{
		if(UIItem)
		{
			if(GUIHUD.instance.m_EatInputUIItems.Contains(UIItem))
			{
				GUIHUD.instance.m_EatInputUIItems.Remove(UIItem);
			}
			Destroy(UIItem.gameObject);
			UIItem = null;
		}
	}
	
	// Destroys the job and guard slot buttons that Open built.
	private void ClearSlotButtons()
	{
		// Each slot is taken out of the input-eating list before it is destroyed, so GUIHUD is not
		// left holding a destroyed item.
		foreach(GameObject go in m_AssignJobButtons)
		{
			GUIHUD.instance.m_EatInputUIItems.Remove(go.GetComponent<tk2dUIItem>());
			Destroy(go);
		}
		m_AssignJobButtons.Clear();
		
		foreach(GameObject go in m_GuardButtons)
		{
			GUIHUD.instance.m_EatInputUIItems.Remove(go.GetComponent<tk2dUIItem>());
			Destroy(go);
		}
		m_GuardButtons.Clear();
	}
	
	/// <summary>
	/// Undoes what Open registered: it destroys clones, unregisters the fixed deploy button and
	/// GUIShowInfo's button, then hides the menu. Unity does not call Update on an inactive object,
	/// so the per-frame refresh stops here.
	/// </summary>
	public override void Close()
	{
		ClearSlotButtons();
		
		GUIHUD.instance.m_EatInputUIItems.Remove(m_DeployButton);
		
		foreach(var tButton in m_OpenMenuButtons)
		{
			DeleteInstantiateObject(tButton);
		}
		m_OpenMenuButtons.Clear();
		
		DeleteInstantiateObject(m_InfoButton);
		
		if(Singleton<GUIShowInfo>.instance != null)
			GUIHUD.instance.m_EatInputUIItems.Remove(Singleton<GUIShowInfo>.instance.m_ButtonShowInfo);
		
		m_UnitGUID = -1;
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Runs each frame while the menu is active. It uses the stored tmpID, not the adjusted one
	/// from Open, to classify the building.
	/// </summary>
	void Update()
	{
		if(!Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(m_UnitGUID))
		{
			return;
		}
		
		var roleBuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_UnitGUID];
		S_Unit_Tmp tmpUnitTemplate = GameDataDB.UnitDB.GetData(roleBuildingData.tmpID);
		if(tmpUnitTemplate == null)
		{
			Debug.LogWarning("BuildingTemplete == null, BuildingTemplete GUID: " + roleBuildingData.tmpID);
			return;
		}
		
		if(C_RoleDataEx.IsBizBuildingUnit(tmpUnitTemplate.Type) && roleBuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
		{
			// Runs only for business buildings in the Normal state.
			UpdateProeuceSellBar_LeftTime();
		}
		
		if(roleBuildingData.state == ENUM_BuildingState.ENUM_BuildingState_None || roleBuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			// The finish-now price shrinks as build time runs out, so it is recalculated every
			// frame during build and upgrade.
			UpdateFinishNowButton();
		}
	}
	
	//returns false when failed
	public bool BuildingUpgrade(int UnitGUID)
	{
		// Two checks on the map building come before Upgrade; failing either returns false without
		// starting the upgrade.
		if(!m_Building.CanUpgradeNotCheckResources(true))
		{
			return false;
		}
		
		if(!m_Building.CanFunctionBuildingUpgrade(true))
		{
			return false;
		}
		
		m_Building.Upgrade();
		return true;
	}
	
	public void BuildingBuildCancel()
	{
		m_Building.BuildCancel();
	}
	
	public void BuildingUpgradeCancel()
	{
		m_Building.UpgradeCancel();
	}
	
	/// <summary>
	/// True only when the GUID is present in buildingData and its entry is not null.
	/// </summary>
	public static bool CheckCanEdit(int UnitGUID,bool bShowMessage = true)
	{
		if(!Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(UnitGUID))
		{
			return false;
		}
		
		var roleBuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[UnitGUID];
		if(roleBuildingData == null)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Highlights the slot that holds the given citizen in the current building. Every highlight is
	/// cleared first, so at most one slot shows the frame. Negative GUIDs, unknown citizens and
	/// unknown buildings change nothing.
	/// </summary>
	public void  SetSelectFrameOnAssignJobOrGuardButton(int citizenGUID)
	{
		if(citizenGUID < 0)
			return;
		
		if(!Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(citizenGUID))
		{
			return;
		}
		
		if(!Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(m_UnitGUID))
		{
			return;
		}
		var roleBuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_UnitGUID];
		S_Unit_Tmp tmpUnitTemplate = GameDataDB.UnitDB.GetData(roleBuildingData.tmpID);
		if(tmpUnitTemplate == null)
		{
			Debug.LogWarning("BuildingTemplete == null, BuildingTemplete GUID: " + roleBuildingData.tmpID);
			return;
		}
		
		if(roleBuildingData != null)
		{
			if(C_RoleDataEx.IsBizBuildingUnit(tmpUnitTemplate.Type))
			{
				for(int i = 0 ; i < m_AssignJobButtons.Count ; i++)
				{
					m_AssignJobButtons[i].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(false);
				}
	
				// IndexOf gives -1 when the citizen is not in this building. Slots above 3 and
				// slots without a built button are also skipped.
				int nowSlotIndex = Array.IndexOf(roleBuildingData.business.citizenGUID,citizenGUID);
				if(nowSlotIndex < 0 || nowSlotIndex > 3)
				{
					return;
				}
	
				if(nowSlotIndex>=m_AssignJobButtons.Count)
				{
					return;
				}
				m_AssignJobButtons[nowSlotIndex].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(true);
			}
			else if(tmpUnitTemplate.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
			{
				for(int i = 0 ; i < m_GuardButtons.Count ; i++)
				{
					m_GuardButtons[i].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(false);
				}
	
				// Same lookup as the business case, against the bunker's citizen array and the
				// guard buttons.
				int nowSlotIndex = Array.IndexOf(roleBuildingData.bunker.citizenGUID, citizenGUID);
				if(nowSlotIndex < 0 || nowSlotIndex > 3)
				{
					return;
				}
	
				if(nowSlotIndex >= m_GuardButtons.Count)
				{
					return;
				}
				m_GuardButtons[nowSlotIndex].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Clears the highlight on every job and guard slot built by the last Open.
	/// </summary>
	public void CloseSelectFrameOnAssignJobOrGuardButton()
	{
		for(int i = 0 ; i < m_AssignJobButtons.Count ; i++)
		{
			m_AssignJobButtons[i].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(false);
		}
		
		for(int i = 0 ; i < m_GuardButtons.Count ; i++)
		{
			m_GuardButtons[i].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Toggles each job slot between its empty icon and the citizen's portrait, following
	/// business.citizenGUID.
	/// </summary>
	public void UpdateAssignJobButton()
	{
		if(!Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(m_UnitGUID))
		{
			return;
		}
		var roleBuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_UnitGUID];
		S_Unit_Tmp tmpUnitTemplate = GameDataDB.UnitDB.GetData(roleBuildingData.tmpID);
		if(tmpUnitTemplate == null)
		{
			Debug.LogWarning("BuildingTemplete == null, BuildingTemplete GUID: " + roleBuildingData.tmpID);
			return;
		}
		if(roleBuildingData != null && C_RoleDataEx.IsBizBuildingUnit(tmpUnitTemplate.Type))
		{
			// Indexes m_AssignJobButtons by slot up to MaxCitizen, but no further than the buttons
			// that Open built.
			for(int i = 0 ; i < tmpUnitTemplate.MaxCitizen && i < m_AssignJobButtons.Count ; i++)
			{
				// For an occupied slot, this assumes both the citizen record and its template
				// exist, since neither lookup is checked before ResID is read.
				int citizenGUID = roleBuildingData.business.citizenGUID[i];
				
				if(citizenGUID != -1)
				{
					m_AssignJobButtons[i].transform.Find("ButtonGraphic/IconGraphic").gameObject.SetActive(false);
					m_AssignJobButtons[i].transform.Find("ButtonGraphic/CitizenGraphic").gameObject.SetActive(true);
					
					string resID = GameDataDB.CitizenDB.GetData( 
						Project2App.instance.roleSystem.GetRoleData().citizenData[citizenGUID].tmpID).ResID;
					m_AssignJobButtons[i].transform.Find("ButtonGraphic/CitizenGraphic").GetComponent<tk2dSprite>().SetSprite(resID);
				}
				else
				{
					m_AssignJobButtons[i].transform.Find("ButtonGraphic/IconGraphic").gameObject.SetActive(true);
					m_AssignJobButtons[i].transform.Find("ButtonGraphic/CitizenGraphic").gameObject.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Formats a duration with its two largest units. 1 day 3 h 20 min gives "1D 3H"; 45 min 5 s
	/// gives "45M 5S". Less than one second, or a negative span, gives an empty string because
	/// every branch needs a positive component.
	/// </summary>
	public static string TimeString(TimeSpan timeSpan)
	{
		// Select timeString
		string timeString = string.Empty;
		
		if (timeSpan.Days > 0)
		{
			timeString = timeSpan.Days.ToString() + "D " + timeSpan.Hours.ToString() + "H";
		}
		else if (timeSpan.Hours > 0)
		{
			timeString = timeSpan.Hours.ToString() + "H " + timeSpan.Minutes.ToString() + "M";
		}
		else if (timeSpan.Minutes > 0)
		{
			timeString = timeSpan.Minutes.ToString() + "M " + timeSpan.Seconds.ToString() + "S";
		}
		else if (timeSpan.Seconds > 0)
		{
			timeString = timeSpan.Seconds.ToString() + "S";
		}
		
		return timeString;
	}
	
	public void UpdateProeuceSellBar_TotalTime()
	{
		if(gameObject.activeInHierarchy)
		{
		}
	}
	
	public void UpdateProeuceSellBar_LeftTime()
	{
		if(gameObject.activeInHierarchy)
		{
			if(!Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(m_UnitGUID))
			{
				return;
			}
			var roleBuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_UnitGUID];
			
			DateTime now = DateTime.UtcNow + Project2App.instance.CorrectionTime;
		}
	}
	
	/// <summary>
	/// Returns the slot whose guard button name carries the given citizen GUID, or -1. Example:
	/// "GuardButton2_57" with guid 57 gives 2. Character 13 is just past "GuardButton0_", so this
	/// matches single-digit slots, and empty slots never match because nothing follows the
	/// underscore.
	/// </summary>
	public int FindGuardOnSlot(int guid)
	{
		for(int i = 0 ; i < m_UnitTemplete.MaxCitizen ; i++)
		{
			if(m_GuardButtons[i].name.Substring(13, m_GuardButtons[i].name.Length-13) == guid.ToString())
			{
				return i;
			}
		}
		return -1;
	}
	
	void OnInfoButtonnClick(tk2dUIItem clickedUIItem)
	{
		if(!Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(m_UnitGUID))
		{
			return;
		}
		var roleBuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_UnitGUID];
		if(roleBuildingData == null)
		{
			return;
		}
		
		if(m_UnitTemplete == null)
		{
			return;
		}
	
		switch(m_UnitTemplete.Type)
		{
		case ENUM_UnitType.ENUM_UnitType_Landform://地皮
		case ENUM_UnitType.ENUM_UnitType_Road://道路	
			break;
			
		case ENUM_UnitType.ENUM_UnitType_Deco:
		case ENUM_UnitType.ENUM_UnitType_Castle:
			break;
			
		case ENUM_UnitType.ENUM_UnitType_Tower:
		case ENUM_UnitType.ENUM_UnitType_Bunker:
			break;
			
		case ENUM_UnitType.ENUM_UnitType_SummonTower:
		case ENUM_UnitType.ENUM_UnitType_Temple:
		case ENUM_UnitType.ENUM_UnitType_Barrack:
		case ENUM_UnitType.ENUM_UnitType_TrainingRoom:
			break;
			
		case ENUM_UnitType.ENUM_UnitType_Gold:
		case ENUM_UnitType.ENUM_UnitType_SP:
			break;
			
		case ENUM_UnitType.ENUM_UnitType_MapExpand:
			break;
		}
		
		// Opens the info panel only when it is not already showing, in Upgrading mode during an
		// upgrade and Normal otherwise. The data is then always reset to this building, so an open
		// panel switches to it.
		if(!Singleton<GUIInfoAndUpgrade>.instance.gameObject.activeInHierarchy)
		{
			if(roleBuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
			{
				Singleton<GUIInfoAndUpgrade>.instance.CustomOpen(false,ENUM_InfoAndUpgradeShowType.Upgrading);
			}
			else
			{
				Singleton<GUIInfoAndUpgrade>.instance.CustomOpen(false,ENUM_InfoAndUpgradeShowType.Normal);
			}
		}
	
		Singleton<GUIInfoAndUpgrade>.instance.SetDataByBuildingGUID(m_UnitGUID);
	}
	
	/// <summary>
	/// Sends a feature button press to the panel for the building's type. Temple, barrack and
	/// colosseum also check which reference name is inside the clicked clone's name.
	/// </summary>
	void OnOpenMenuButtonClick(tk2dUIItem clickedUIItem)
	{
		if(!Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(m_UnitGUID))
		{
			return;
		}
		var roleBuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_UnitGUID];
		if(roleBuildingData == null)
		{
			return;
		}
		
		if(m_UnitTemplete == null)
		{
			return;
		}
	
		switch(m_UnitTemplete.Type)
		{
			
		case ENUM_UnitType.ENUM_UnitType_Castle:
			Singleton<GUICitizenListNew_Full>.instance.OpenEX();
			break;
			
		case ENUM_UnitType.ENUM_UnitType_SummonTower:
			Singleton<GUISummon>.instance.OpenEX();
			break;
			
		case ENUM_UnitType.ENUM_UnitType_Temple:
			// Both checks run one after the other. If both names were found, the later Upgrade
			// assignment would stand; OpenEX runs either way.
			int tempIndex = clickedUIItem.name.IndexOf(m_OpenGodPowerCreateButtonRefObj.name);
			if(tempIndex != -1)
			{
				Singleton<GUITemple>.instance.m_ShowType = ENUM_TempleShowType.Create;
			}
	
			tempIndex = clickedUIItem.name.IndexOf(m_OpenGodPowerUpgradeButtonRefObj.name);
			if(tempIndex != -1)
			{
				Singleton<GUITemple>.instance.m_ShowType = ENUM_TempleShowType.Upgrade;
			}
			Singleton<GUITemple>.instance.OpenEX();
			break;
			
		case ENUM_UnitType.ENUM_UnitType_Barrack:
			
			tempIndex = clickedUIItem.name.IndexOf(m_PractiseButtonRefObj.name);
			if(tempIndex != -1)
			{
				// Practice combat is offered only after user guide 14 has been played and the role
				// holds at least one of item 13001; otherwise a message box explains which check
				// failed.
				if(!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(14))
				{
					Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1049),GameDataDB.StrID(1048), ENUM_MessageBoxType.OK);
				}
				else if(!Project2App.instance.roleSystem.GetRoleData().CheckItemEnough(13001,1))
				{
					Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1901),GameDataDB.StrID(1902),ENUM_MessageBoxType.OK);
				}
				else
				{
					JsonSlot_Combat.PrepareCombat(
						0, ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice,
						-1, Project2App.instance.roleSystem.GetRoleData().roleDBID,
						0, 0);	
				}
			}
			else
			{
				// Any barrack button other than the practice one opens the barrack panel.
				Singleton<GUIBarrack>.instance.OpenEXWithRoleData(null);
			}
			
			break;
		case ENUM_UnitType.ENUM_UnitType_TrainingRoom:
			break;
		case ENUM_UnitType.ENUM_UnitType_Guild:
			Singleton<GUIGuildMenu>.instance.OpenEX();
			break;
		case ENUM_UnitType.ENUM_UnitType_Hospital:
			break;
		case ENUM_UnitType.ENUM_UnitType_Blacksmith:
			break;
		case ENUM_UnitType.ENUM_UnitType_Colosseum:
			// The PK manager is created on first use from its prefab. Init is then called through
			// Project2App.instance.pkManager, so the instantiated prefab must have filled that
			// property by then.
			if(Project2App.instance.pkManager == null)
			{
				//初始化PK manager
				UnityEngine.Object PKManager = UnityEngine.Resources.Load("Prefabs/PK/PKManager", typeof(GameObject)) as GameObject;
				Instantiate(PKManager);
				Project2App.instance.pkManager.Init(m_Building);	
			}
			
			
			// Defence or attack mode is chosen by which reference name the clicked clone's name
			// contains.
			tempIndex = clickedUIItem.name.IndexOf(m_PKDefenseButtonRefObj.name);
			if(tempIndex != -1)
			{
				Project2App.instance.pkManager.EnterDefenseMode();
			}
	
			tempIndex = clickedUIItem.name.IndexOf(m_PKFightButtonRefObj.name);
			if(tempIndex != -1)
			{
				Project2App.instance.pkManager.EnterAttackMode();
			}
			
			break;
		case ENUM_UnitType.ENUM_UnitType_ShoeStore:
			break;
		}
	}
		
	
	/// <summary>
	/// Highlights the clicked job slot and opens the mini citizen list in Manage mode for this
	/// building. The list's selection moves to the slot's citizen, or to the list's first entry
	/// when the slot is empty, so the list must hold at least one entry.
	/// </summary>
	void OnAssignButtonClick(tk2dUIItem clickedUIItem)
	{
		if(clickedUIItem == null)
		{
			return;
		}
		
		// "AssignJobButton3" gives 3; the name must be the prefix followed only by digits, or
		// Convert throws.
		int selectSlotIndex = Convert.ToInt32(clickedUIItem.gameObject.name.Substring("AssignJobButton".Length));
		if(selectSlotIndex < 0)
		{
			return;
		}
		
		for(int i = 0 ; i < m_AssignJobButtons.Count ; i++)
		{
			m_AssignJobButtons[i].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(false);
		}
		m_AssignJobButtons[selectSlotIndex].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(true);
		
		
		if(!Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(m_UnitGUID))
		{
			return;
		}
		var roleBuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_UnitGUID];
		Singleton<GUICitizenListNew_Mini>.instance.SetBuildingGUID(roleBuildingData.guid);
		if(!Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
		{
			Singleton<GUICitizenListNew_Mini>.instance.CustomOpen(false,ENUM_CitizenListNewShowType.Manage);
			Singleton<GUICitizenListNew_Mini>.instance.RefreshPosForBuildingMenu(true);
		}
		
		S_BuildingData BizBuildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(m_UnitGUID,out BizBuildingData);
		if(BizBuildingData != null)
		{
			int focusCitizenGUID = BizBuildingData.business.citizenGUID[selectSlotIndex];
	
			if(focusCitizenGUID == -1)
			{
				focusCitizenGUID = Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.m_DisplayData[0].guid;
			}
				
			Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.SetSelectSlotIDByGUID(focusCitizenGUID);
		}
	}
	
	/// <summary>
	/// Starts a drag from an occupied job slot. Only a citizen GUID present in citizenData starts
	/// one. The exchange data records this source type, the citizen and the slot, for
	/// GUIExchangeInfo to hand to the drop target.
	/// </summary>
	void OnAssignButtonDrag(tk2dUIItem clickedUIItem)
	{
		if(clickedUIItem == null)
		{
			return;
		}
		
		int SlotIndex = Convert.ToInt32(clickedUIItem.gameObject.name.Substring("AssignJobButton".Length));
		if(SlotIndex < 0)
		{
			return;
		}
		
		S_BuildingData BizBuildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(m_UnitGUID,out BizBuildingData);
		if(BizBuildingData == null)
		{
			return;
		}
		int citizenGUID = BizBuildingData.business.citizenGUID[SlotIndex];
		if(!Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(citizenGUID))
		{
			return;
		}
		
		S_ExchangeData Info = new S_ExchangeData();
		Info.m_From_type = ENUM_EXCHANGE_TYPE.BUILDING_ASSIGNJOBBUTTON;
		Info.m_GUID = citizenGUID;
		Info.m_SlotID = SlotIndex;
		if(Singleton<GUIExchangeInfo>.instance!=null)
				Singleton<GUIExchangeInfo>.instance.Drag(Info);
	}
	
	/// <summary>
	/// Accepts only drags that began in the mini citizen list. Every exit calls Drop so that
	/// GUIExchangeInfo's drag state is cleared. Dropping a citizen on the slot it already holds
	/// does nothing.
	/// </summary>
	void OnAssignButtonDrop(tk2dUIItem clickedUIItem)
	{
		if(clickedUIItem == null)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		
		if(Singleton<GUIExchangeInfo>.instance.m_Info.m_From_type == ENUM_EXCHANGE_TYPE.NONE)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		
		S_ExchangeData DropInfo = Singleton<GUIExchangeInfo>.instance.m_Info;
		if(DropInfo == null)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		
		if(DropInfo.m_From_type != ENUM_EXCHANGE_TYPE.CITIZENLIST_MINI)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		
		int focusSlotIndex = Convert.ToInt32(clickedUIItem.gameObject.name.Substring("AssignJobButton".Length));
		if(focusSlotIndex < 0)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		
		S_BuildingData BizBuildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(m_UnitGUID,out BizBuildingData);
		if(BizBuildingData == null)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		int citizenGUID = BizBuildingData.business.citizenGUID[focusSlotIndex];

		S_CitizenData replaceCitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID,out replaceCitizenData);
		
		if(replaceCitizenData != null &&
			citizenGUID == DropInfo.m_GUID)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}

		S_CitizenData dropCitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(DropInfo.m_GUID,out dropCitizenData);
		if(dropCitizenData == null)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		
		// A citizen already working elsewhere (bizGUID above 0) is first unassigned from its old
		// slot, with -1, before being assigned here. Dropping it back on its own slot is a no-op.
		if(dropCitizenData.bizGUID > 0)
		{
			S_BuildingData dropFromBizBuildingData = null;
			Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(dropCitizenData.bizGUID,out dropFromBizBuildingData);
			if(dropFromBizBuildingData == null)
			{
				Singleton<GUIExchangeInfo>.instance.Drop();
				return;
			}
			
			int dropFromSlotIndex = System.Array.IndexOf(dropFromBizBuildingData.business.citizenGUID,DropInfo.m_GUID);
			if(dropCitizenData.bizGUID == m_UnitGUID && dropFromSlotIndex == focusSlotIndex)
			{
				Singleton<GUIExchangeInfo>.instance.Drop();
				return;
			}
			
			JsonSlot_Farm.BuildingAssign(dropCitizenData.bizGUID,
				dropFromSlotIndex,
				-1);
		}

		//全部檢查後
		JsonSlot_Farm.BuildingAssign(m_UnitGUID,
			focusSlotIndex,
			DropInfo.m_GUID);
		// After the assignment is sent, the citizen is marked with staff lock value 1.
		JsonSlot_Farm.SetCitizenStaffLock(DropInfo.m_GUID,1);
		Singleton<GUIExchangeInfo>.instance.Drop();
	}
	
	/// <summary>
	/// Highlights the clicked guard slot and, outside deploy mode, opens the mini citizen list in
	/// Battle mode focused on the slot's guard or the list's first entry. In deploy mode it returns
	/// after the highlight, leaving the mouse-down fields for the map manager.
	/// </summary>
	void OnGuardButtonClick(tk2dUIItem clickedUIItem)
	{
		if(clickedUIItem == null)
		{
			return;
		}
		
		// Only the one character after "GuardButton" is parsed: "GuardButton2_57" gives 2.
		int selectSlotIndex = Convert.ToInt32(clickedUIItem.gameObject.name.Substring("GuardButton".Length ,1));
		if(selectSlotIndex < 0)
		{
			return;
		}
		
		for(int i = 0 ; i < m_GuardButtons.Count ; i++)
		{
			m_GuardButtons[i].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(false);
		}
		m_GuardButtons[selectSlotIndex].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(true);
		
		//show CitizenList
		if(!Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(m_UnitGUID))
		{
			return;
		}
		
		//mouse down的時候 有設定该值 為真 就不要跳出列表
		if(Project2App.instance.mapManager.IsDeployMode() == true) 
		{
			return;
		}
			
		// The list is bound to the building before it opens, so it shows candidates for this
		// bunker.
		var roleBuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_UnitGUID];
		Singleton<GUICitizenListNew_Mini>.instance.SetBuildingGUID(roleBuildingData.guid);
		if(!Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
		{
			Singleton<GUICitizenListNew_Mini>.instance.CustomOpen(false,ENUM_CitizenListNewShowType.Battle);
			Singleton<GUICitizenListNew_Mini>.instance.RefreshPosForBuildingMenu(true);
		}
		
		S_BuildingData BuildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(m_UnitGUID,out BuildingData);
		if(BuildingData != null)
		{
			int focusCitizenGUID = BuildingData.bunker.citizenGUID[selectSlotIndex];
	
			if(focusCitizenGUID == -1)
			{
				focusCitizenGUID = Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.m_DisplayData[0].guid;
			}
				
			Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.SetSelectSlotIDByGUID(focusCitizenGUID);
		}
		
		//reset mouse down place holder
		Project2App.instance.mapManager.mouseDownCitizenButton = null;
		// The press recorded by OnGuardButtonDown is cleared here once a click was handled as a
		// list opening.
		Project2App.instance.mapManager.mouseDownTime = 0;
	}
	
	/// <summary>
	/// Only occupied slots are recorded: their names run past "GuardButton0_" with the citizen
	/// GUID. The button, press time and slot index are stored on the map manager.
	/// </summary>
	void OnGuardButtonDown(tk2dUIItem uiItem)
	{
		if(uiItem.name.Length > "GuardButton0_".Length)
		{
			Project2App.instance.mapManager.mouseDownCitizenButton = uiItem;
			Project2App.instance.mapManager.mouseDownTime = Time.time;
			Project2App.instance.mapManager.operateBunkerSlot = Convert.ToInt32(uiItem.name.Substring("GuardButton".Length ,1));
		}
	}
	
	/// <summary>
	/// Starts a drag from an occupied guard slot with source type BUILDING_GUARDBUTTON; drags are
	/// ignored in deploy mode.
	/// </summary>
	void OnGuardButtonDrag(tk2dUIItem clickedUIItem)
	{
		//mouse down時候有設定該值 為真 就不要drop
		if(Project2App.instance.mapManager.IsDeployMode() == true) 
		{
			return;
		}
		if(clickedUIItem == null)
		{
			return;
		}
		
		int SlotIndex = Convert.ToInt32(clickedUIItem.gameObject.name.Substring("GuardButton".Length ,1));
		if(SlotIndex < 0)
		{
			return;
		}
		
		S_BuildingData BunkerBuildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(m_UnitGUID,out BunkerBuildingData);
		if(BunkerBuildingData == null)
		{
			return;
		}
		int citizenGUID = BunkerBuildingData.bunker.citizenGUID[SlotIndex];
		if(!Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(citizenGUID))
		{
			return;
		}
		
		S_ExchangeData Info = new S_ExchangeData();
		Info.m_From_type = ENUM_EXCHANGE_TYPE.BUILDING_GUARDBUTTON;
		Info.m_GUID = citizenGUID;
		Info.m_SlotID = SlotIndex;
		if(Singleton<GUIExchangeInfo>.instance!=null)
			Singleton<GUIExchangeInfo>.instance.Drag(Info);
	}
	
	/// <summary>
	/// Same drop rules as the job slots, but using bunkerGUID and the bunker citizen array. After a
	/// successful assignment it also marks user guide 16 as played for bunkers.
	/// </summary>
	void OnGuardButtonDrop(tk2dUIItem clickedUIItem)
	{
		//mouse down時候有設定該值 為真 就不要drop
		if(Project2App.instance.mapManager.IsDeployMode() == true) 
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		
		if(clickedUIItem == null)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		
		if(Singleton<GUIExchangeInfo>.instance.m_Info.m_From_type == ENUM_EXCHANGE_TYPE.NONE)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		
		S_ExchangeData DropInfo = Singleton<GUIExchangeInfo>.instance.m_Info;
		if(DropInfo == null)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		
		if(DropInfo.m_From_type != ENUM_EXCHANGE_TYPE.CITIZENLIST_MINI)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		
		int focusSlotIndex = Convert.ToInt32(clickedUIItem.gameObject.name.Substring("GuardButton".Length, 1));
		if(focusSlotIndex < 0)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		
		S_BuildingData bunkerBuildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(m_UnitGUID,out bunkerBuildingData);
		if(bunkerBuildingData == null)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		int citizenGUID = bunkerBuildingData.bunker.citizenGUID[focusSlotIndex];

		S_CitizenData replaceCitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID,out replaceCitizenData);
		if(replaceCitizenData != null &&
			citizenGUID == DropInfo.m_GUID)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}

		S_CitizenData dropCitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(DropInfo.m_GUID,out dropCitizenData);
		if(dropCitizenData == null)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		
		
		//如果被drag的市民目前為某地工作中 拖拉目標前市民下班
		if(dropCitizenData.bunkerGUID > 0)
		{
			S_BuildingData dropFromBunkerBuildingData = null;
			Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(dropCitizenData.bunkerGUID,out dropFromBunkerBuildingData);
			if(dropFromBunkerBuildingData == null)
			{
				Singleton<GUIExchangeInfo>.instance.Drop();
				return;
			}
			
			//在同一個地方工作 且同一個slot 白工作 不用拖拉
			int dropFromSlotIndex = System.Array.IndexOf(dropFromBunkerBuildingData.bunker.citizenGUID,DropInfo.m_GUID);
			// A guard dropped on the slot it already holds in this bunker needs no request.
			if(dropCitizenData.bunkerGUID == m_UnitGUID && dropFromSlotIndex == focusSlotIndex)
			{
				Singleton<GUIExchangeInfo>.instance.Drop();
				return;
			}
			
			//先把drop from那個地方的市民下班
			JsonSlot_Farm.BuildingAssign(dropCitizenData.bunkerGUID,
				dropFromSlotIndex,
				-1);
		}

		//全部檢查後
		JsonSlot_Farm.BuildingAssign(m_UnitGUID,
			focusSlotIndex,
			DropInfo.m_GUID);
		// As with job slots, the guard's staff lock is set to 1 after assignment.
		JsonSlot_Farm.SetCitizenStaffLock(DropInfo.m_GUID,1);
		Singleton<GUIExchangeInfo>.instance.Drop();

		//碉堡配置訊息
        if (m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(16))
        {
            Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(16);
        }
	}
	
	/// <summary>
	/// Toggles deploy mode for this bunker.
	/// </summary>
	void OnDeployButtonClick(tk2dUIItem clickedUIItem)
	{
		//放置模式 從白天 跳到 放置模式
		if(Project2App.instance.mapManager.IsDeployMode() == false)
		{
			// The mini citizen list is closed before entering deploy mode.
			if(Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
			{
				Singleton<GUICitizenListNew_Mini>.instance.CloseEX();
			}
			
			Project2App.instance.mapManager.EnterDeployMode(m_UnitGUID, false);
		}
		else//放置模式 從放置模式 跳到 白天
		{
			Project2App.instance.mapManager.ExitDeployMode();
		}
	}
	
	/// <summary>
	/// Opens the info panel in Upgrade mode if it is not showing, then points it at this building.
	/// </summary>
	void OnUpgradeButtonClick(tk2dUIItem clickedUIItem)
	{
		if(!Singleton<GUIInfoAndUpgrade>.instance.gameObject.activeInHierarchy)
		{
			Singleton<GUIInfoAndUpgrade>.instance.CustomOpen(false,ENUM_InfoAndUpgradeShowType.Upgrade);
		}
	
		Singleton<GUIInfoAndUpgrade>.instance.SetDataByBuildingGUID(m_UnitGUID);
	}
	
	/// <summary>
	/// Chooses the confirmation title and OK callback from the state: None means cancel the build,
	/// Upgrade means cancel the upgrade. The message text is the same for both.
	/// </summary>
	void OnBuildUpgradeCancelButtonClick(tk2dUIItem clickedUIItem)
	{
		var roleBuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_UnitGUID];
		
		if(roleBuildingData.state == ENUM_BuildingState.ENUM_BuildingState_None)
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1020));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnBuildCancelOKClick);
		}
		else if(roleBuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1017));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnUpgradeCancelOKClick);
		}
		
		Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1018));
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}
	
	void OnBuildCancelOKClick(tk2dUIItem uiItem)
	{
		Singleton<GUIOKCancelBox>.instance.CloseEX();
		
		// The state is read again at confirm time. If the building left None while the box was
		// open, a message is shown instead of cancelling.
		var roleBuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_UnitGUID];
		
		if(roleBuildingData.state == ENUM_BuildingState.ENUM_BuildingState_None)
		{
			BuildingBuildCancel();
		}
		else
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1021),GameDataDB.StrID(1020),ENUM_MessageBoxType.OK);
		}
	}
	
	void OnUpgradeCancelOKClick(tk2dUIItem uiItem)
	{
		Singleton<GUIOKCancelBox>.instance.CloseEX();
		
		// Same recheck for upgrades: the cancel goes through only if the state is still Upgrade.
		var roleBuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_UnitGUID];
		
		if(roleBuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			BuildingUpgradeCancel();
		}
		else
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1019),GameDataDB.StrID(1017),ENUM_MessageBoxType.OK);
		}
	}

	/// <summary>
	/// Prices finishing the remaining build time in item-mall points from the whole seconds left,
	/// and shows that price in the confirmation box.
	/// </summary>
	void OnFinishNowButtonClick(tk2dUIItem clickedUIItem)
	{
		int nowCost = 0;
		C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time,
			(int)m_Building.BuildLeftTime.TotalSeconds,ref nowCost);

		int costValue = nowCost;
		
		Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(107));
		
		Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4004),costValue,GameDataDB.StrID(903),m_UnitTemplete.Name_CH));
		Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnFinishNowConfirmBoxOK);
		Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true,ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint,costValue);
	}
	
	void OnFinishNowConfirmBoxOK(tk2dUIItem uiItem)
	{
		int nowCost = 0;
		// The price is recalculated on confirm because time has passed since the box opened.
		C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time,
			(int)m_Building.BuildLeftTime.TotalSeconds,ref nowCost);

		int costValue = nowCost;
		
		// A zero price shows a message instead of buying. A price above the role's item-mall
		// points offers the in-app purchase prompt and stops. Otherwise the purchase request is
		// sent with the current seconds left.
		if(costValue > 0)
		{
			if(Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < costValue)
			{
				Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
				Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
				Singleton<GUIOKCancelBox>.instance.OpenEX();
	
				return;
			}
			
			var roleBuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_UnitGUID];
				
			JsonSlot_ItemMall.ItemMallBuy(2100,
				1,m_UnitGUID,
				(int)m_Building.BuildLeftTime.TotalSeconds,
				0,0);
		}
		else
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(178),GameDataDB.StrID(3215),ENUM_MessageBoxType.OK);
		}
	}
	
	/// <summary>
	/// Called from Update during build or upgrade. "{0:N0}" has no decimals and adds group
	/// separators, e.g. 12345 gives "12,345".
	/// </summary>
	void UpdateFinishNowButton()
	{
		if(m_Building != null)
		{
			int cost = 0;
			C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, 
				(int)m_Building.BuildLeftTime.TotalSeconds,ref cost);
			m_FinishNowPriceText.text = string.Format("{0:N0}",cost);
		}
	}
	
	/// <summary>
	/// Enables or disables only the empty guard slots, picked out by the trailing "_" in their
	/// names. Disabling also shows each slot's DisableGraphic; occupied slots are left untouched.
	/// </summary>
	public void SwitchGuardButton(bool enable)
	{
		for(int i = 0 ; i < m_GuardButtons.Count ; i++)
		{
			var button = m_GuardButtons[i].GetComponent<tk2dUIItem>();
			if(button.name.Substring(button.name.Length-1) == "_")
			{
				//開啓的話是false
				button.transform.Find("ButtonGraphic/DisableGraphic").gameObject.SetActive(!enable);
				button.enabled = enable;
			}
		}
	}
}
