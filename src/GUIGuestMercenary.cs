/*
 * Drives a menu that shows a guest mercenary's stats and lets the player hire it, put it off, or
 * send it away. A caller passes a citizen record to SetData, which looks up its template and fills
 * every label, sprite, quality badge and description. OpenEX then stacks the description texts
 * vertically based on their rendered heights. Open locks map input, registers the menu with
 * GUIRoot and starts a once-per-second countdown. The countdown disables all three choice buttons
 * once 30 minutes have passed since LastRoninSpawnTime. Stat icons open tooltips that split each
 * value into a base part and a bonus part, and a left-click on the full-screen mask hides the
 * tooltip.
 */
using System;
using UnityEngine;
using TMPro;

/// <summary>
/// Singleton menu loaded from the prefab path in the attribute; the fields below are wired in that
/// prefab.
/// </summary>
[PrefabAttribute("Prefabs/HUD/Menu/GuestMercenaryMenu")]	
public class GUIGuestMercenary : Singleton<GUIGuestMercenary>
{

	public tk2dUIItem 		m_CloseButton;
	/// <summary>
	/// Object carrying a BoxCollider and a sliced sprite that Start stretches to screen size;
	/// Update raycasts against this collider to dismiss the tooltip.
	/// </summary>
	public GameObject 		m_InputMaskCollider;
	
	public TextMesh 		m_TypeTitle;
	public tk2dSprite 		m_ArrowSprite;
	public TextMesh 		m_TypeText;
	
	/// <summary>
	/// Whole-body citizen image, kept hidden by SetData until its texture finishes loading in
	/// SetTexture.
	/// </summary>
	public tk2dSpriteFromTexture m_CitizenIcon;
    public tk2dSprite       m_StarIcon;
    public TextMeshPro      m_LVText;

	public TextMesh         m_ExpText;
	public tk2dUIProgressBar      m_ExpProgressBar;
	
	public tk2dUIItem 		m_HPSprite;
	public tk2dUIItem 		m_AttackSprite;
	public tk2dSprite        m_AttackSpriteGraphic;
	public tk2dUIItem 		m_DefenseSprite;
	
	public tk2dUIItem 		m_GoldSprite;
	public tk2dUIItem 		m_SoulSprite;
	
	public TextMesh 		m_HPText;
	public TextMesh 		m_AttackText;
	public TextMesh 		m_DefenseText;
	
	public TextMesh 		m_GoldText;
	public TextMesh 		m_SoulText;
	
	/// <summary>
	/// Quality badges; the sprite name comes from GUISummonResult.GetQuilitySpriteName using the
	/// matching quility_ value of the citizen.
	/// </summary>
	public tk2dSprite		m_HPQuilitySprite;
	public tk2dSprite		m_AttackQuilitySprite;
	public tk2dSprite		m_DefenseQuilitySprite;
	
	public SmartTextMesh 	m_SkillDescText_N;
	public SmartTextMesh 	m_SkillDescText_P;
	public SmartTextMesh 	m_SkillDescText_H;
	public SmartTextMesh 	m_CharacterDescText;
	
	/// <summary>
	/// Divider drawn between the character description and the skill texts; OpenEX hides it when
	/// both skill texts are empty.
	/// </summary>
	public tk2dSprite		m_SeparetLine;
	
	public tk2dUIItem 		m_HireButton;
	/// <summary>
	/// Shows nameID from the citizen data, and OnHireButtonClick compares that same value with the
	/// player's mall point balance.
	/// </summary>
	public TextMeshPro 		m_HirePreceText;
	public TextMesh 		m_HireButtonText;
	public tk2dSprite		m_HireDisableSprite;
	
	public tk2dUIItem 		m_LaterButton;
	public TextMesh 		m_LaterButtonText;
	public tk2dSprite       m_LaterDisableSprite;
	
	
	public tk2dUIItem 		m_LeaveMeAloneButton;
	public TextMesh 		m_LeaveMeAloneButtonText;
	public tk2dSprite       m_LeaveMeAloneDisableSprite;

	public TextMeshPro 		m_TimeText;
	public TextMesh         m_LeaveText;
	
	public GUIPropertyContent	m_PropertyContent;

	public GUITipSprite		m_tipScript;
	
	
	
	/// <summary>
	/// Record passed to SetData; the tooltip handlers and the hire confirmation read it later.
	/// </summary>
	private S_CitizenData 	m_pCitizenData;
	private S_TempCitizenData 	m_pTempCitizenData;
	/// <summary>
	/// Template looked up by tmpID in SetData; it supplies the base stats used in tooltips and the
	/// star level used for exp lookups.
	/// </summary>
	private S_Citizen_Tmp	m_pCitizenTemplete;
	
	protected virtual void Awake()
	{
		// The title is set before UpdateClassPos because that method measures its rendered width
		// to place the arrow and type text.
		m_TypeTitle.text = string.Format("{0}", GameDataDB.StrID(119));
		
		UpdateClassPos();
		
		// Tapping the diamond add button only closes this menu; no other handling happens here.
		m_PropertyContent.m_DiamondAddBtn.OnClickUIItem += OnClickAddDiamond;
	}
	

	//------------------------------------------------------------------------
	private void Start() 
	{
		InitPos();

		m_CloseButton.OnClickUIItem += OnCloseButtonClick;
		
		m_LaterButton.OnClickUIItem += OnCloseButtonClick;
		m_HireButton.OnClickUIItem += OnHireButtonClick;
		m_LeaveMeAloneButton.OnClickUIItem += OnLeaveMeAloneButtonClick;
		
		m_HPSprite.OnClickUIItem += OnHPSpriteClick;
		m_AttackSprite.OnClickUIItem += OnAttackSpriteClick;
		m_DefenseSprite.OnClickUIItem += OnDefenseSpriteClick;
		m_GoldSprite.OnClickUIItem += OnGoldSpriteClick;
		m_SoulSprite.OnClickUIItem += OnSoulSpriteClick;
		
		// The mask collider is widened to the UI screen width and keeps its own height, so clicks
		// anywhere across the screen can hit it.
		BoxCollider tmpScreenCollider = m_InputMaskCollider.GetComponent<BoxCollider>();
		tmpScreenCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), tmpScreenCollider.size.y, 1.0f);
		
		tk2dSlicedSprite rRenderer = m_InputMaskCollider.GetComponent<tk2dSlicedSprite>();
		rRenderer.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
		
		m_HireButtonText.text = GameDataDB.StrID(2301);
		m_LaterButtonText.text = GameDataDB.StrID(2302);
		m_LeaveMeAloneButtonText.text = GameDataDB.StrID(2303);
	}
	
	
	//------------------------------------------------------------------------
	private void Update() 
	{
		// A left-click only dismisses an open tooltip when its ray hits the mask collider; clicks
		// that miss it leave the tip showing.
		if (m_tipScript.GetShow() == true)
		{
			if (Input.GetKeyDown(KeyCode.Mouse0))
			{
				Ray tmpRay = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);
				RaycastHit tmpRaycastHit;
				
				if (m_InputMaskCollider.GetComponent<BoxCollider>().Raycast(tmpRay, out tmpRaycastHit, Mathf.Infinity) == true)
				{
					m_tipScript.SetHide();
				}
			}
		}
	}

	private void OnClickAddDiamond(tk2dUIItem uiItem)
	{
		Close();
	}
	
	//------------------------------------------------------------------------
	public override void OpenEX()
	{
		// Activates the object first so the ForceUpdate calls below can rebuild text meshes and
		// give renderer bounds that match the text SetData set.
		gameObject.SetActive(true);
		
		m_SkillDescText_P.ForceUpdate();
		m_SkillDescText_H.ForceUpdate();
		
		m_CharacterDescText.ForceUpdate();

        // Layout relies on SetData having filled UnwrappedText beforehand; if both skill texts are
        // empty, only the character description stays and the divider is hidden.
        if (m_SkillDescText_P.UnwrappedText == string.Empty &&
           m_SkillDescText_H.UnwrappedText == string.Empty)
        {
            m_SeparetLine.gameObject.SetActive(false);
        }
        else
        {
            m_SeparetLine.gameObject.SetActive(true);
            float fY = m_CharacterDescText.transform.localPosition.y;
            Bounds charactorDescBound = m_CharacterDescText.renderer.bounds;
            Vector3 tmpPos = m_SeparetLine.transform.localPosition;

            // Each block sits 10 units below the bottom of the block above it, starting from the
            // character description's top y and going down by its rendered height.
            fY -= charactorDescBound.size.y + 10.0f;

            tmpPos.y = fY;
            m_SeparetLine.transform.localPosition = tmpPos;

            // The P skill text goes under the divider, one divider height plus 10 lower; if it is
            // empty it keeps its old position.
            if (m_SkillDescText_P.UnwrappedText != string.Empty)
            {
                Bounds separetLineBound = m_SeparetLine.renderer.bounds;
                tmpPos = m_SkillDescText_P.transform.localPosition;

                fY -= separetLineBound.size.y + 10.0f;

                tmpPos.y = fY;
                m_SkillDescText_P.transform.localPosition = tmpPos;
            }

            if (m_SkillDescText_H.UnwrappedText != string.Empty)
            {
                Bounds skillDescPBound = m_SkillDescText_P.renderer.bounds;
                tmpPos = m_SkillDescText_H.transform.localPosition;

                // If the P text is empty, H goes 10 units below the divider's top instead of below
                // P, since fY still points at the divider.
                if (m_SkillDescText_P.UnwrappedText == string.Empty)
                {
                    fY -= 10.0f;
                }
                else
                {
                    fY -= skillDescPBound.size.y + 10.0f;
                }
                tmpPos.y = fY;
                m_SkillDescText_H.transform.localPosition = tmpPos;
            }
        }

		base.OpenEX();
	}
	
	//------------------------------------------------------------------------		
	public override void Open()
	{
		// The buttons are re-enabled here because RefreshTime may have disabled them when the
		// previous countdown ran out.
		base.Open();
				
		Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
		
		Singleton<GUIRoot>.instance.AddOpenUI(this);

		m_HireButton.enabled = true;
		m_HireDisableSprite.gameObject.SetActive(false);
		
		m_LaterButton.enabled = true;
		m_LaterDisableSprite.gameObject.SetActive(false);
		
		m_LeaveMeAloneButton.enabled = true;
		m_LeaveMeAloneDisableSprite.gameObject.SetActive(false);
		
		// RefreshTime runs at once and then every second until it cancels itself at zero or
		// CloseEX cancels it.
		InvokeRepeating("RefreshTime", 0.0f, 1.0f);
		
		m_LeaveText.text = GameDataDB.StrID(2305);
		m_LeaveText.color = Mit2DUtility.ConvertRGBToColor(255,242,224);
		
		// Shows the player's current mall point balance, the same value OnHireButtonClick compares
		// with the price.
		m_PropertyContent.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint());
    }
	
	//------------------------------------------------------------------------
	public override void Close()
	{
		base.Close();
		
		// Close turns the close button back on, while CloseEX turns it off; the two are paired
		// with the base class's close steps.
		m_CloseButton.enabled = true;
		
		Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
		
		Singleton<GUIRoot>.instance.RemoveOpenUI(this);
		
		// Releases character textures, including the one loaded for m_CitizenIcon through
		// DoPreLoadTexture.
		Project2App.instance.m_TextureManager.UnLoadTexture(BrabeRix.ENUM_TextureType.ENUM_TextureType_Character);
	}
	
	//------------------------------------------------------------------------
	public override void CloseEX()
	{
		base.CloseEX();
		
		m_CloseButton.enabled = false;
		
		// Stops the per-second countdown started in Open.
		CancelInvoke("RefreshTime");
	}

	//------------------------------------------------------------------------
	public void SetData(S_CitizenData	cititzenData)
	{
		// A null record is logged and ignored, so the menu keeps showing whatever it held before.
		if(cititzenData == null)
		{
			Debug.Log("cititzenData is null");
			return;
		}
		
		m_pCitizenData = cititzenData;
		
		//================================================================      
		// Citizen Templete
		//================================================================         
		
		m_pCitizenTemplete = GameDataDB.CitizenDB.GetData(m_pCitizenData.tmpID);
			
		// If the template is missing, the method stops before touching any UI, leaving the
		// previous citizen's values on screen.
		if( m_pCitizenTemplete == null )
		{
			Debug.Log("TmpID: " + m_pCitizenData.tmpID + "m_pCitizenTemplete not Find!");
			return;
		}
		
		m_HirePreceText.text = m_pCitizenData.nameID.ToString();
		m_TypeText.text = string.Format("{0}", m_pCitizenTemplete.VocName_CH);
		m_TypeText.GetComponent<MitOutlineText>().UpdateFont();
		
		//Icon
		string tmpSpriteName = SpriteHelper.GetCitizenWholeSpriteName(m_pCitizenTemplete.ResID, m_pCitizenTemplete.StarLV);
		
		// The icon stays hidden until SetTexture receives the loaded texture, so an older image is
		// not shown in the meantime.
		m_CitizenIcon.gameObject.SetActive(false);  
		Project2App.instance.m_TextureManager.DoPreLoadTexture(tmpSpriteName, SetTexture);
		
		
		// The star sprite name is "Icon_Star" followed by the star level, e.g. level 3 gives
		// "Icon_Star3".
		string tmpString = "Icon_Star" + (m_pCitizenTemplete.StarLV).ToString();
		m_StarIcon.SetSprite(tmpString);
		
		
		// Lv and Exp
		m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), m_pCitizenData.normalLV);
		
		// current lv max exp, previous lv max exp
		int currLvMaxExp = (GameDataDB.IntensifyDB.GetData(m_pCitizenTemplete.StarLV * 100 + m_pCitizenData.normalLV)).MaxLvExp;
		// Exp is shown relative to the current level: the key is StarLV*100+normalLV, e.g. star 3
		// level 5 reads row 305 and row 304. With exp 1200, previous max 1000 and current max
		// 1500, the label reads "200 / 500" and the bar is 0.4. Level 1 uses 0 as its previous
		// max.
		int preLvMaxExp = 0;
		if (m_pCitizenData.normalLV > 1)
		{	
			preLvMaxExp = (GameDataDB.IntensifyDB.GetData(m_pCitizenTemplete.StarLV * 100 + m_pCitizenData.normalLV - 1)).MaxLvExp;
		}

        int currExp = m_pCitizenData.exp - preLvMaxExp;
        m_ExpText.text = string.Format("{0} / {1}", currExp, currLvMaxExp - preLvMaxExp);
        m_ExpProgressBar.Value = (float)currExp / (currLvMaxExp - preLvMaxExp);
		//--------------------------------------------------------------
		// Attribute
		//--------------------------------------------------------------
		switch(m_pCitizenTemplete.AttackType)
		{
			// Physical attackers with AttackRange of 4 or more get the air attack icon and shorter
			// ranges get the normal one; magic users get the magic icon. Any other type leaves the
			// sprite unchanged.
			case ENUM_AttackType.ENUM_AttackType_Physical:
			{
				if(m_pCitizenTemplete.Attr.AttackRange >= 4.0f)
				{//Physical, Range 4 or above
					if(m_AttackSpriteGraphic.SetSprite("Icon_AirAttack_2") == false)
					{
						Debug.LogWarning(string.Format("Resources can't find! CitizenTempleteID: {0}, ResID: {1}", m_pCitizenTemplete.GUID, "Icon_AirAttack"));
					}
				}
				else
				{//Physical, Range 4 below
					if(m_AttackSpriteGraphic.SetSprite("Icon_Attack_2") == false)
					{
						Debug.LogWarning(string.Format("Resources can't find! CitizenTempleteID: {0}, ResID: {1}", m_pCitizenTemplete.GUID, "Icon_Attack"));
					}
				}
				
				break;
			}
			case ENUM_AttackType.ENUM_AttackType_Magic:
			{
				if(m_AttackSpriteGraphic.SetSprite("Icon_MagicAttack_2") == false)
				{
					Debug.LogWarning(string.Format("Resources can't find! CitizenTempleteID: {0}, ResID: {1}", m_pCitizenTemplete.GUID, "Icon_MagicAttack"));
				}
				
				break;
			}
		}
				
		m_HPText.text = string.Format("{0:N0}", m_pCitizenData.maxHP);
		// Attack is shown as damage per second computed from the template and the citizen's attack
		// value, the same figure the attack tooltip uses.
		m_AttackText.text = string.Format("{0:N0} /s", Mit2DUtility.GetAttackDPS(m_pCitizenTemplete, m_pCitizenData.attack));
		m_DefenseText.text = string.Format("{0:N0}", m_pCitizenData.defense);
		
		m_GoldText.text = Mit2DUtility.ConvertProduceAbility(m_pCitizenData.gold);
		m_SoulText.text	= Mit2DUtility.ConvertProduceAbility(m_pCitizenData.sp);
		
		// HP Quility
		m_HPQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName((int)m_pCitizenData.quility_MaxHP));
		
		
		// Attack Quility
		m_AttackQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName((int)m_pCitizenData.quility_Attack));
		
		// Defense Quility
		m_DefenseQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName((int)m_pCitizenData.quility_Defense));
		
		//--------------------------------------------------------------
		// Skill description
		//--------------------------------------------------------------
		// Skill
		if (m_pCitizenTemplete.SkillID_P <= 0)
		{
			m_SkillDescText_P.UnwrappedText = string.Empty;
		}
		else
		{
			S_Skill_Tmp tmpSkill = GameDataDB.SkillDB.GetData(m_pCitizenTemplete.SkillID_P);
			if(tmpSkill == null)
			{
				m_SkillDescText_P.UnwrappedText = string.Empty;
				Debug.LogWarning("S_Skill_Tmp can't find! CitizenTempleteID: " + m_pCitizenTemplete.GUID + ", SkillID_P: " + m_pCitizenTemplete.SkillID_P);
			}
			else
			{
				// Skill text is the skill name and its note joined by a full-width colon.
				m_SkillDescText_P.UnwrappedText = tmpSkill.Name_CH + "：" + tmpSkill.Note_CH;
			}
		}
		//for update text
		m_SkillDescText_P.NeedsLayout = true;
		
		if (m_pCitizenTemplete.SkillID_H <= 0)
		{
			m_SkillDescText_H.UnwrappedText = string.Empty;
		}
		else
		{
			S_Skill_Tmp tmpSkill = GameDataDB.SkillDB.GetData(m_pCitizenTemplete.SkillID_H);
			
			if(tmpSkill == null)
			{
				m_SkillDescText_H.UnwrappedText = string.Empty;
				Debug.LogWarning("S_Skill_Tmp can't find! CitizenTempleteID: " + m_pCitizenTemplete.GUID + ", SkillID_H: " + m_pCitizenTemplete.SkillID_H);
			}
			else
			{
				m_SkillDescText_H.UnwrappedText = tmpSkill.Name_CH + "：" + tmpSkill.Note_CH;
			}
		}
		//for update text
		m_SkillDescText_H.NeedsLayout = true;
		
		//--------------------------------------------------------------
		// Character description
		//--------------------------------------------------------------
		m_CharacterDescText.UnwrappedText = m_pCitizenTemplete.VocNote_CH;
		m_CharacterDescText.NeedsLayout = true;
	}
	
	//------------------------------------------------------------------------
	private void SetTexture(Texture texture)
	{
		// Callback for DoPreLoadTexture in SetData; it shows the icon and builds a centred sprite
		// at one pixel per unit from the texture.
		m_CitizenIcon.gameObject.SetActive(true);
		m_CitizenIcon.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
	}

	//------------------------------------------------------------------------
	public void UpdateClassPos()
	{
		// Puts the arrow 10 units right of the title's rendered right edge and the type text 10
		// units right of the arrow's position.
		Bounds tmpBound = m_TypeTitle.renderer.bounds;
		
		Vector3 tmpPos = m_ArrowSprite.transform.localPosition;
		
		tmpPos.x = m_TypeTitle.transform.localPosition.x + tmpBound.size.x + 10.0f;
		
		m_ArrowSprite.transform.localPosition = tmpPos;
		
		tmpPos = m_TypeText.transform.localPosition;
		
		tmpPos.x = m_ArrowSprite.transform.localPosition.x + 10.0f;
		
		m_TypeText.transform.localPosition = tmpPos;
	}
	
	public void RefreshTime()
	{
		// Counts minutes from day-of-month, hour and minute in UTC, e.g. day 10, 03:15 gives
		// (10*24+3)*60+15 = 14595. With LastRoninSpawnTime 14580 the difference is 15, so "15M" is
		// shown.
		int tmpHour = (DateTime.UtcNow.Day * 24) + DateTime.UtcNow.Hour;
		int tmpTime = tmpHour * 60 + DateTime.UtcNow.Minute;
		int tmpDiffTime = Mathf.Abs(tmpTime - Project2App.GetGameSystemData().LastRoninSpawnTime);
		
		int tmpLeaveTime = 30 - tmpDiffTime;
		
		m_TimeText.text = string.Format("{0}M", tmpLeaveTime);
		
		// At zero or below, all three choice buttons are disabled and greyed, the leave text turns
		// red, and the repeating call stops itself.
		if (tmpLeaveTime <= 0)
		{
			m_TimeText.text = "0M";
			
			m_HireButton.enabled = false;
			m_HireDisableSprite.gameObject.SetActive(true);
			
			m_LaterButton.enabled = false;
			m_LaterDisableSprite.gameObject.SetActive(true);
			
			m_LeaveMeAloneButton.enabled = false;
			m_LeaveMeAloneDisableSprite.gameObject.SetActive(true);
			
			m_LeaveText.text = GameDataDB.StrID(2306);
			m_LeaveText.color = Mit2DUtility.ConvertRGBToColor(255,0,0);
			
			CancelInvoke("RefreshTime");
			return;
		}
	}
	
	
	private void OnCloseButtonClick(tk2dUIItem uiItem)
	{
		CloseEX();
	}
	
	private void OnHireButtonClick(tk2dUIItem uiItem)
	{
		// Hiring is refused with a message box when the player has no free citizen space; this
		// check runs before the price check.
		if (Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace() <= 0)
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(146), GameDataDB.StrID(2304), ENUM_MessageBoxType.OK);
			return;
		}
			
		//if prece point is enough
		if(Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= m_pCitizenData.nameID)
		{	
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(2307));	
			
			string targetString = string.Format(GameDataDB.StrID(2308), m_pCitizenData.nameID, m_pCitizenTemplete.StarLV, m_pCitizenData.normalLV, m_pCitizenTemplete.VocName_CH);
			
			Singleton<GUIOKCancelBox>.instance.SetMessage(targetString);			
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(HireButtonConfirmOK);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
		}
		else
		{
			// If the balance is too low, this menu is queued in the item mall's wait-close list
			// and the box offers a jump to the purchase screen, with both answers handled by
			// GUIItemMall.
			Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUIGuestMercenary>.instance);
			
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(144));
			Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1419));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
			Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
		}
	}
	
	private void HireButtonConfirmOK(tk2dUIItem uiItem)
	{
		// Sends the stored visitor employ template ID and the price; the waiting overlay is only
		// shown when the request call returns true.
		if(JsonSlot_Farm.VisitorEmploy(Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorEmployTmpID, m_pCitizenData.nameID) == true)
		{
			Singleton<GUIWaitServerResponse>.instance.Show();
		}
	}
	
	private void OnLeaveMeAloneButtonClick(tk2dUIItem uiItem)
	{
		Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(2309));
		Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(2310));
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(LeaveMeAlongButtonConfirmOK);
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}
	
	private void LeaveMeAlongButtonConfirmOK(tk2dUIItem uiItem)
	{
		// Dismissing uses -1 as the template ID and 0 as the price, through the same request as
		// hiring.
		if(JsonSlot_Farm.VisitorEmploy(-1, 0) == true)
		{
			Singleton<GUIWaitServerResponse>.instance.Show();
		}
	}
	
	private void OnHPSpriteClick(tk2dUIItem uiItem)
	{
		// Each stat tooltip only opens when no tip is showing; while one is open, Update's mask
		// click closes it first.
		if(m_tipScript.GetShow() == false)
		{
			// Tip rows 0 to 4 hold format strings for HP, attack, defense, gold and soul, filled
			// with total, base, bonus and 0.
			S_Tip_Tmp tmpTip = GameDataDB.TipDB.GetData(0);
			
			string tmpString = TextMeshHelper.WarpWord(tmpTip.TipText, 999);
			
			// Base HP is the template MaxHP raised by the quality percent, e.g. 200 with quality
			// 20 gives 200*120/100 = 240; with maxHP 300 the bonus shown is 60.
			double originalHP = m_pCitizenTemplete.Attr.MaxHP * (100 + m_pCitizenData.quility_MaxHP) / 100;
			double abilityHP = m_pCitizenData.maxHP - originalHP;
			
			tmpString = string.Format(tmpString, m_pCitizenData.maxHP, originalHP, abilityHP, 0);
			
			m_tipScript.ShowTip(tmpString, uiItem.transform.position);
		}
	}
	
	private void OnAttackSpriteClick(tk2dUIItem uiItem)
	{
		if(m_tipScript.GetShow() == false)
		{
			S_Tip_Tmp tmpTip = GameDataDB.TipDB.GetData(1);
			
			string tmpString = TextMeshHelper.WarpWord(tmpTip.TipText, 999);
			
			int attackDPS = Mit2DUtility.GetAttackDPS(m_pCitizenTemplete, m_pCitizenData.attack);
			
			// A DPS of 0 fills every slot with 0 and skips the skill lookup.
			if(attackDPS == 0)
			{
				tmpString = string.Format(tmpString, 0, 0, 0, 0);
			}
			else
			{
				S_Skill_Tmp tmpSkill = GameDataDB.SkillDB.GetData(m_pCitizenTemplete.SkillID_N);
				// Scale is the normal skill's power percent per second of attack delay, e.g. power
				// 150 and delay 1500 give 150*0.01*1000/1500 = 1.0.
				float fScale = tmpSkill.Effect_Power * 0.01f * 1000.0f / tmpSkill.Touch_AttackDelay;
				
				// Base attack is the quality-scaled template attack times the skill scale,
				// rounded; the bonus is the DPS from GetAttackDPS minus that base.
				double originalAttack = Mathf.RoundToInt(m_pCitizenTemplete.Attr.Attack * (100 + m_pCitizenData.quility_Attack) / 100 * fScale);
				double totalAttack = attackDPS;
				double abilityAttack = totalAttack - originalAttack;
				
				tmpString = string.Format(tmpString, totalAttack, originalAttack, abilityAttack, 0);
			}
			
			m_tipScript.ShowTip(tmpString, uiItem.transform.position);
		}
	}
	
	private void OnDefenseSpriteClick(tk2dUIItem uiItem)
	{
		if(m_tipScript.GetShow() == false)
		{
			S_Tip_Tmp tmpTip = GameDataDB.TipDB.GetData(2);
			
			string tmpString = TextMeshHelper.WarpWord(tmpTip.TipText, 999);
			
			// Same pattern as HP: template defense scaled by quility_Defense percent, with the
			// difference from the record's defense shown as the bonus.
			double originalDefense = m_pCitizenTemplete.Attr.Defense * (100 + m_pCitizenData.quility_Defense) / 100;
			double abilityDefense = m_pCitizenData.defense - originalDefense;
			
			tmpString = string.Format(tmpString, m_pCitizenData.defense, originalDefense, abilityDefense, 0);
			
			m_tipScript.ShowTip(tmpString, uiItem.transform.position);
		}
	}
	
	private void OnGoldSpriteClick(tk2dUIItem uiItem)
	{
		if(m_tipScript.GetShow() == false)
		{
			S_Tip_Tmp tmpTip = GameDataDB.TipDB.GetData(3);
			
			string tmpString = TextMeshHelper.WarpWord(tmpTip.TipText, 999);
			
			// Base gold uses quility_Gold even though the gold badge is not drawn here; the bonus
			// is the record's gold minus that base.
			double originalGold = m_pCitizenTemplete.Attr.Gold * (100 + m_pCitizenData.quility_Gold) / 100;
			double abilityGold = m_pCitizenData.gold - originalGold;
			
			tmpString = string.Format(tmpString, m_pCitizenData.gold, originalGold, abilityGold, 0);
			
			m_tipScript.ShowTip(tmpString, uiItem.transform.position);
		}
	}
	
	private void OnSoulSpriteClick(tk2dUIItem uiItem)
	{
		if(m_tipScript.GetShow() == false)
		{
			S_Tip_Tmp tmpTip = GameDataDB.TipDB.GetData(4);
			
			string tmpString = TextMeshHelper.WarpWord(tmpTip.TipText, 999);
			
			// Base soul uses the template SP and quility_SP; the bonus is the record's sp minus
			// that base.
			double originalSP = m_pCitizenTemplete.Attr.SP * (100 + m_pCitizenData.quility_SP) / 100;
			double abilitySP = m_pCitizenData.sp - originalSP;
			
			tmpString = string.Format(tmpString, m_pCitizenData.sp, originalSP, abilitySP, 0);
			
			m_tipScript.ShowTip(tmpString, uiItem.transform.position);
		}
	}
}
