/*
 * Fills and shows a details panel for one citizen. SetData looks up the citizen's stored data, its
 * computed temporary attributes and its template, then fills every label, sprite and text. OpenEX
 * reads the texts that SetData assigned and stacks the separator and skill texts under the
 * character description, so calling SetData first gives a layout for the current citizen. Open and
 * Close add the panel to, and remove it from, the map's input-lock list and GUIRoot's open list.
 * Stat sprites show formatted tips that Update hides on a click, and the go-to buttons focus a
 * linked building and then close this panel and every UI recorded through AddOpenUI.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using MsgPack.Serialization;
using TMPro;

[Prefab("Prefabs/HUD/Menu/InfoCitizenMenu")]
public class GUIInfoCitizen : Singleton<GUIInfoCitizen>
{
	public tk2dUIItem m_CloseButton;
	/// <summary>
	/// Start stretches this to the UI screen width, and Update raycasts against it to dismiss the
	/// tip.
	/// </summary>
	public GameObject m_InputMaskCollider;

	public GameObject m_ButtonContent;
	public tk2dUIItem m_GoProduceButton;	
	/// <summary>
	/// Each Disable sprite is an overlay that RefreshButtom shows whenever the matching button is
	/// disabled.
	/// </summary>
	public tk2dSprite m_GoProduceButtonDisable;
	public tk2dUIItem m_GoBunkerButton;
	public tk2dSprite m_GoBunkerButtonDisable;

	public TextMesh m_NameText;
	public TextMesh m_TypeTitle;
	public tk2dSprite m_ArrowSprite;
	public TextMesh m_TypeText;
	public tk2dSpriteFromTexture m_CitizenIcon;
	public tk2dSprite m_StarIcon;
	public TextMeshPro m_LVText;
	public TextMesh m_ExpText;
	public tk2dUIProgressBar m_ExpProgressBar;
	/// <summary>
	/// SetData enables this only when the template's StarLV is 6 or higher.
	/// </summary>
	public GameObject m_5StarEffect;

	public tk2dUIItem m_HPSprite;
	public tk2dUIItem m_AttackSprite;
	/// <summary>
	/// SetData swaps this graphic according to attack type and attack range.
	/// </summary>
	public tk2dSprite m_AttackSpriteGraphic;
    public tk2dUIItem m_DefenseSprite;
	public tk2dUIItem m_GoldSprite;
	public tk2dUIItem m_SoulSprite;
	public TextMesh m_HPText;
	public TextMesh m_AttackText;
    public TextMesh m_DefenseText;
	public TextMesh m_GoldText;
	public TextMesh m_SoulText;
	public tk2dSprite m_HPQuilitySprite;
	public tk2dSprite m_AttackQuilitySprite;
	public tk2dSprite m_DefenseQuilitySprite;
	/// <summary>
	/// The food sprite shows quility_Gold and the entertainment sprite below shows quility_SP.
	/// </summary>
	public tk2dSprite m_FoodQuilitySprite;
	public tk2dSprite m_EntertainmentQuilitySprite;
	
	public SmartTextMesh m_SkillDescText_N;
	public SmartTextMesh m_SkillDescText_P;
	public SmartTextMesh m_SkillDescText_H;
	public SmartTextMesh m_CharacterDescText;
	/// <summary>
	/// Hidden by OpenEX when both skill texts are empty.
	/// </summary>
	public tk2dSprite m_SeparetLine;
	/// <summary>
	/// Tip popup shared by the five stat sprites; each click handler returns early while it is
	/// showing.
	/// </summary>
	public GUITipSprite m_tipScript;

    /// <summary>
    /// Stays -1 until a SetData call passes all three lookups, and RefreshButtom and the go-to
    /// handlers look the citizen up again by this value.
    /// </summary>
    private int m_CititzenGUID = -1;
    
    /// <summary>
    /// Other UIs that the go-to buttons close, through CloseOpenUI, after this panel closes.
    /// </summary>
    private List<cSingleton> m_OpenUIList = new List<cSingleton>();
    
    /// <summary>
    /// Cached by SetData, where a failed TryGetValue leaves the field null; the tip handlers read
    /// these directly, so they depend on an earlier successful SetData.
    /// </summary>
    private S_CitizenData m_pCitizenData;
    private S_TempCitizenData m_pTempCitizenData;
    private S_Citizen_Tmp m_pCitizenTemplete;
    
    protected virtual void Awake()
	{
		// The title text has to be set before UpdateClassPos, because that method measures the
		// title's rendered width.
		m_TypeTitle.text = string.Format("{0}", GameDataDB.StrID(119));
        m_TypeTitle.GetComponent<MitShadowText>().UpdateFont();
         
  		// Places the arrow and class text to the right of the title's measured width.
  		UpdateClassPos();
     }
    
    // Use this for initialization
    void Start()
    {
        InitPos();
        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_GoProduceButton.OnClickUIItem += OnGoProduceButtonClick;
        m_GoBunkerButton.OnClickUIItem += OnGoBunkerButtonClick;
        
        m_HPSprite.OnClickUIItem += OnHPSpriteClick;
        m_AttackSprite.OnClickUIItem += OnAttackSpriteClick;
        m_DefenseSprite.OnClickUIItem += OnDefenseSpriteClick;
        m_GoldSprite.OnClickUIItem += OnGoldSpriteClick;
        m_SoulSprite.OnClickUIItem += OnSoulSpriteClick;
        
        // The collider keeps its height but gets the UI screen width; the sliced sprite covers the
        // full UI screen.
        BoxCollider boxCollider = m_InputMaskCollider.GetComponent<BoxCollider>();
        boxCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), boxCollider.size.y, 1.0f);
        tk2dSlicedSprite slicedSprite = m_InputMaskCollider.GetComponent<tk2dSlicedSprite>();
        slicedSprite.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
    }

    void Update()
    {
        // On a left-button press while the tip is showing, a ray is cast from the GUI camera, and
        // a hit on the mask collider hides the tip.
        if(m_tipScript.GetShow() && Input.GetKeyDown(KeyCode.Mouse0))
        {
            Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit raycastHit;
            if(m_InputMaskCollider.GetComponent<BoxCollider>().Raycast(ray, out raycastHit, float.PositiveInfinity))
            {
                m_tipScript.SetHide();
            }
        }
    }
    
    /// <summary>
    /// Lays out the description block from top to bottom before the base open runs. Every gap is 10
    /// units, and each item's height comes from its renderer bounds.
    /// </summary>
    public override void OpenEX()		
	{
        gameObject.SetActive(true);
		// Only the texts measured below are refreshed, so their UnwrappedText and bounds match
		// what SetData set.
		m_SkillDescText_P.ForceUpdate();
		m_SkillDescText_H.ForceUpdate();
		m_CharacterDescText.ForceUpdate();
		
		if(m_SkillDescText_P.UnwrappedText == string.Empty && m_SkillDescText_H.UnwrappedText == string.Empty)
		{
			m_SeparetLine.gameObject.SetActive(false);
		}
		else
		{
			m_SeparetLine.gameObject.SetActive(true);

			// Separator goes one character-text height plus 10 below the character text, e.g. text
			// at y 0 with height 40 puts the separator at -50.
			float posY = m_CharacterDescText.transform.localPosition.y;
			Bounds bounds = m_CharacterDescText.renderer.bounds;
			Vector3 pos = m_SeparetLine.transform.localPosition;
			
			posY -= bounds.size.y + 10.0f;
			pos.y = posY;
			
			m_SeparetLine.transform.localPosition = pos;
			
			// The passive text goes below the separator by the separator's height plus 10, e.g. a
			// 2-unit separator at -50 puts it at -62.
			if(m_SkillDescText_P.UnwrappedText != string.Empty)
			{
				bounds = m_SeparetLine.renderer.bounds;
				pos = m_SkillDescText_P.transform.localPosition;
			
				posY -= bounds.size.y + 10.0f;
				pos.y = posY;
			
				m_SkillDescText_P.transform.localPosition = pos;
			}
			
			// With no passive text, this text sits only 10 below the separator's y; otherwise it
			// sits below the passive text by that text's height plus 10.
			if(m_SkillDescText_H.UnwrappedText != string.Empty)
			{
				bounds = m_SkillDescText_P.renderer.bounds;
				pos = m_SkillDescText_H.transform.localPosition;
			
				if(m_SkillDescText_P.UnwrappedText == string.Empty)
				{
					posY -= 10.0f;		
				}
				else
				{
					posY -= bounds.size.y + 10.0f;
				}
				
				pos.y = posY;
			
				m_SkillDescText_H.transform.localPosition = pos;
			}
		}
		
        base.OpenEX();
    }

    public override void Open()
    {
        // Close reverses both registrations.
        Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);
		Singleton<GUIRoot>.instance.AddOpenUI(this);
        base.Open();
    }

    public override void Close()
    {
        base.Close();
        // CloseEX disables the close button, and it is enabled again here once the close finishes.
        m_CloseButton.enabled = true;
        Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
        Singleton<GUIRoot>.instance.RemoveOpenUI(this);
    }

    public override void CloseEX()
    {
        base.CloseEX();
        m_CloseButton.enabled = false;
    }

    public void AddOpenUI(cSingleton gui)
    {
        // A UI that is already in the list is not added a second time.
        int index = m_OpenUIList.IndexOf(gui);

        if (index != -1)
            return;

        m_OpenUIList.Add(gui);
    }

    public void RemoveOpenUI(cSingleton gui)
    {
        int index = m_OpenUIList.IndexOf(gui);

        // Removing a UI that is not in the list does nothing.
        if (index == -1)
            return;

        m_OpenUIList.RemoveAt(index);
    }

    public void CloseOpenUI()
    {
        // Calls CloseEX on every recorded UI and then empties the list.
        foreach (var ui in m_OpenUIList)
        {
            ui.CloseEX();
        }

        m_OpenUIList.Clear();
    }
    
    public void SetData(int cititzenGUID)
    {
    	// Each lookup below that fails logs a message and returns, which leaves the previous
    	// citizen's display and m_CititzenGUID as they were.
    	Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(cititzenGUID, out m_pCitizenData);
		
    	if(m_pCitizenData == null)
    	{
    		Debug.Log("GUID: " + cititzenGUID + "m_pCitizenData not Find!");
    		return;
    	}
		
		Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue(cititzenGUID, out m_pTempCitizenData);
		
    	if(m_pTempCitizenData == null)
    	{
    		Debug.Log("GUID: " + cititzenGUID + "m_pTempCitizenData not Find!");
    		return;
    	}
    	
		m_pCitizenTemplete = GameDataDB.CitizenDB.GetData(m_pCitizenData.tmpID);
    	
		if(m_pCitizenTemplete == null)
    	{
    		Debug.Log("TmpID: " + m_pCitizenData.tmpID + "m_pCitizenTemplete not Find!");
    		return;
    	}
    	
    	// The GUID is only committed here, after all three lookups have succeeded.
    	m_CititzenGUID = cititzenGUID;
		
		// Must follow the GUID assignment, because RefreshButtom looks the citizen up by
		// m_CititzenGUID.
		RefreshButtom();

		m_NameText.text = string.Format("{0}", GUICitizenListNew_Full.GetCitizenName(m_pCitizenData.nameID));
        m_NameText.GetComponent<MitShadowText>().UpdateFont();
		m_TypeText.text = string.Format("{0}", m_pCitizenTemplete.VocName_CH);
        m_TypeText.GetComponent<MitShadowText>().UpdateFont();

		string citizenIconSpriteName = SpriteHelper.GetCitizenWholeSpriteName(m_pCitizenTemplete.ResID, m_pCitizenTemplete.StarLV);
        // The icon stays hidden until the texture loader calls SetTexture.
        m_CitizenIcon.gameObject.SetActive(false);
        Project2App.instance.m_TextureManager.DoPreLoadTexture(citizenIconSpriteName, SetTexture);
		
		// For example, StarLV 3 selects "Icon_Star3".
		string starSpriteName = "Icon_Star" + m_pCitizenTemplete.StarLV;
		m_StarIcon.SetSprite(starSpriteName);
		
		// TextMeshPro subscript tag around the level label, followed by the level number.
		m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), m_pCitizenData.normalLV);
		
		if(m_pCitizenTemplete.StarLV >= 6)
		{
			m_5StarEffect.gameObject.SetActive(true);
		}
		else
		{
			m_5StarEffect.gameObject.SetActive(false);
		}
		
		// IntensifyDB is keyed by StarLV*100 plus level. The code treats MaxLvExp as the total
		// experience at which a level ends. Example: star 3, level 12 uses key 312 (5000), and key
		// 311 gives 4000. With exp 4300 the text reads "300 / 1000" and the bar shows 0.3. Level 1
		// uses 0 as the previous total.
		int lvExp = GameDataDB.IntensifyDB.GetData(m_pCitizenTemplete.StarLV*100+m_pCitizenData.normalLV).MaxLvExp;
		int prevLvExp = 0;
		
		if(m_pCitizenData.normalLV > 1)
		{
			prevLvExp = GameDataDB.IntensifyDB.GetData(m_pCitizenTemplete.StarLV*100+m_pCitizenData.normalLV -1).MaxLvExp;
		}
		
		int offsetExp = m_pCitizenData.exp - prevLvExp;
		m_ExpText.text = string.Format("{0} / {1}", offsetExp, lvExp - prevLvExp);
		float value = (float)offsetExp / (float)(lvExp - prevLvExp);
		m_ExpProgressBar.Value = value;
		
		// Physical attackers with AttackRange 4 or more get the air icon and shorter ranges get
		// the melee icon. Magic gets its own icon, and any other type keeps the current sprite.
		switch(m_pCitizenTemplete.AttackType)
		{
			case ENUM_AttackType.ENUM_AttackType_Physical:
                if(m_pCitizenTemplete.Attr.AttackRange >= 4.0f)
                {

                    if(!m_AttackSpriteGraphic.SetSprite("Icon_AirAttack_2"))
                    {
                        Debug.LogWarning(string.Format("Resources can't find! CitizenTempleteID: {0}, ResID: {1}", m_pCitizenTemplete.GUID, "Icon_AirAttack"));
                    }
                }
				else
                {
                    if(!m_AttackSpriteGraphic.SetSprite("Icon_Attack_2"))
                    {
                        Debug.LogWarning(string.Format("Resources can't find! CitizenTempleteID: {0}, ResID: {1}", m_pCitizenTemplete.GUID, "Icon_Attack"));
                    }
				}
				
				break;
			case ENUM_AttackType.ENUM_AttackType_Magic:
                if(!m_AttackSpriteGraphic.SetSprite("Icon_MagicAttack_2"))
                {
                    Debug.LogWarning(string.Format("Resources can't find! CitizenTempleteID: {0}, ResID: {1}", m_pCitizenTemplete.GUID, "Icon_MagicAttack"));
                }
				break;
		}
		
		// N0 adds group separators and rounds to no decimals, e.g. 12345.6 becomes "12,346" under
		// an English culture.
		m_HPText.text = string.Format("{0:N0}", m_pTempCitizenData.citizenAttr.final.maxHP);
        
        m_AttackText.text = GUICitizenListNew_Full.GetCitizenAttackDPSString(cititzenGUID);
        
        m_DefenseText.text = string.Format("{0:N0}", m_pTempCitizenData.citizenAttr.final.defense);
		m_GoldText.text = Mit2DUtility.ConvertProduceAbility(m_pTempCitizenData.citizenAttr.final.gold);
		m_SoulText.text = Mit2DUtility.ConvertProduceAbility(m_pTempCitizenData.citizenAttr.final.sp);
		
		m_HPQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_pCitizenData.quility_MaxHP));
		m_AttackQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_pCitizenData.quility_Attack));
        m_DefenseQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_pCitizenData.quility_Defense));
		m_FoodQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_pCitizenData.quility_Gold));
		m_EntertainmentQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_pCitizenData.quility_SP));
		
		// An ID of 0 or less, or a skill missing from SkillDB, leaves the text empty, and OpenEX
		// then hides or shifts the layout. Otherwise the text is the name and note joined by a
		// full-width colon.
		if(m_pCitizenTemplete.SkillID_P <= 0)
		{
			m_SkillDescText_P.UnwrappedText = string.Empty;
		}
		else
		{
			S_Skill_Tmp skillData = GameDataDB.SkillDB.GetData(m_pCitizenTemplete.SkillID_P);
			
			if(skillData == null)
			{
				m_SkillDescText_P.UnwrappedText = string.Empty;
				
				Debug.LogWarning("S_Skill_Tmp can't find! CitizenTempleteID: " + m_pCitizenTemplete.GUID + ", SkillID_P: " + m_pCitizenTemplete.SkillID_P);
			}
			else
			{
		        m_SkillDescText_P.UnwrappedText = skillData.Name_CH + "：" + skillData.Note_CH;
			}
		}
		
		// Set even when the text was emptied, so a previous citizen's skill text is laid out
		// again.
		m_SkillDescText_P.NeedsLayout = true;
		
		if(m_pCitizenTemplete.SkillID_H <= 0)
		{
			m_SkillDescText_H.UnwrappedText = string.Empty;
		}
		else
		{
			S_Skill_Tmp skillData = GameDataDB.SkillDB.GetData(m_pCitizenTemplete.SkillID_H);

			if(skillData == null)
			{
				m_SkillDescText_H.UnwrappedText = string.Empty;
				
				Debug.LogWarning("S_Skill_Tmp can't find! CitizenTempleteID: " + m_pCitizenTemplete.GUID + ", SkillID_H: " + m_pCitizenTemplete.SkillID_H);
			}
			else
			{
		        m_SkillDescText_H.UnwrappedText = skillData.Name_CH + "：" + skillData.Note_CH;
			}
		}
		
		m_SkillDescText_H.NeedsLayout = true;
		
		m_CharacterDescText.UnwrappedText = m_pCitizenTemplete.VocNote_CH;
		m_CharacterDescText.NeedsLayout = true;
    }
    
    /// <summary>
    /// Callback for DoPreLoadTexture; it rebuilds the icon at 1 pixel per meter, centered, and
    /// shows it again.
    /// </summary>
    private void SetTexture(Texture texture)
    {
        m_CitizenIcon.gameObject.SetActive(true);
        m_CitizenIcon.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
    }
    
    /// <summary>
    /// Arrow x is the title x plus the title width plus 10, and class text x is the arrow x plus
    /// 10. For example, a title at 0 that is 80 wide puts the arrow at 90 and the text at 100.
    /// </summary>
    public void UpdateClassPos()
    {
  		Bounds bounds = m_TypeTitle.renderer.bounds;
 		Vector3 pos = m_ArrowSprite.transform.localPosition;      
 		pos.x = m_TypeTitle.transform.localPosition.x + bounds.size.x + 10.0f;
        m_ArrowSprite.transform.localPosition = pos;
        
        pos = m_TypeText.transform.localPosition;
        pos.x = m_ArrowSprite.transform.localPosition.x + 10.0f;
        m_TypeText.transform.localPosition = pos;
    }
    
    /// <summary>
    /// Both buttons start disabled with their overlays shown, and each is enabled only if
    /// FindBuilding returns a building for the citizen's biz or bunker GUID.
    /// </summary>
    private void RefreshButtom()
    {
		S_CitizenData pCitizenData=null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_CititzenGUID, out pCitizenData);
		
    	if(pCitizenData == null)
    	{
    		Debug.Log("GUID: " + m_CititzenGUID + "pCitizenData not Find!");
    		return;
    	}
		
		m_GoProduceButton.enabled = false;
		m_GoProduceButtonDisable.gameObject.SetActive(true);
		
		m_GoBunkerButton.enabled = false;
		m_GoBunkerButtonDisable.gameObject.SetActive(true);
		
		int bizGUID = pCitizenData.bizGUID;
		
		Building building = Project2App.instance.mapManager.FindBuilding(bizGUID);
		
		if(building != null)
		{
			m_GoProduceButton.enabled = true;
			m_GoProduceButtonDisable.gameObject.SetActive(false);
		}
		
		int bunkerGUID = pCitizenData.bunkerGUID;
		
		building = Project2App.instance.mapManager.FindBuilding(bunkerGUID);
		
		if(building != null)
		{
			m_GoBunkerButton.enabled = true;
			m_GoBunkerButtonDisable.gameObject.SetActive(false);	
		}
    }
    
    private void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        CloseEX();
   }
    
    private void OnHPSpriteClick(tk2dUIItem uiItem)
    {
        // A second tap while a tip is open is ignored until Update hides the tip.
        if(m_tipScript.GetShow()) return;

        // TipDB entries 0 to 4 hold the HP, attack, defense, gold and soul tip templates, which
        // are formatted with final, base, quality and stack values.
        S_Tip_Tmp tipData = GameDataDB.TipDB.GetData(0);
        string text = TextMeshHelper.WarpWord(tipData.TipText, 999);
     
        // Base is the template MaxHP scaled by the quality percent, e.g. 1000 with quality 20
        // gives 1200. The quality value is the final value minus that base, and the stack value is
        // always 0.
        double basicAttr = (m_pCitizenTemplete.Attr.MaxHP * (100 + m_pCitizenData.quility_MaxHP)) / 100;
        double qualityValue = m_pTempCitizenData.citizenAttr.final.maxHP - basicAttr;
        int stackValue = 0;
        
        text = string.Format(text, m_pTempCitizenData.citizenAttr.final.maxHP, basicAttr, qualityValue, stackValue);
        m_tipScript.ShowTip(text, uiItem.transform.position);
    }
    
    private void OnAttackSpriteClick(tk2dUIItem uiItem)
    {
        if(m_tipScript.GetShow()) return;
        
        S_Tip_Tmp tipData = GameDataDB.TipDB.GetData(1);
        string text = TextMeshHelper.WarpWord(tipData.TipText, 999);
        
        int citizenAttackDPS = GUICitizenListNew_Full.GetCitizenAttackDPS(m_pCitizenData.guid);
        
        // A DPS of 0 fills every placeholder with 0.
        if(citizenAttackDPS == 0)
        {
            text = string.Format(text, 0, 0, 0, 0);
        }
        else
        {
            S_Skill_Tmp skill = GameDataDB.SkillDB.GetData(m_pCitizenTemplete.SkillID_N);
            // Multiplier is Effect_Power as a percent times 1000 over Touch_AttackDelay, e.g. 150
            // and 1500 give 1.0. Attack 200 with quality 10 then gives a rounded base of 220.
            float temp = (((float)skill.Effect_Power*0.01f) * 1000.0f) / (float)skill.Touch_AttackDelay;
        
            double basicAttr = Mathf.RoundToInt((m_pCitizenTemplete.Attr.Attack * (100 + m_pCitizenData.quility_Attack)) / 100 * temp);
            double finalAttr = citizenAttackDPS;
            double qualityValue = finalAttr - basicAttr;
            int stackValue = 0;
        
            text = string.Format(text, finalAttr, basicAttr, qualityValue, stackValue);
        }
        
        m_tipScript.ShowTip(text, uiItem.transform.position);
    }
    
    private void OnDefenseSpriteClick(tk2dUIItem uiItem)
    {
        if(m_tipScript.GetShow()) return;
        
        S_Tip_Tmp tipData = GameDataDB.TipDB.GetData(2);
        string text = TextMeshHelper.WarpWord(tipData.TipText, 999);
        
        // Same base and quality split as the HP tip, applied to defense.
        double basicAttr = (m_pCitizenTemplete.Attr.Defense * (100 + m_pCitizenData.quility_Defense)) / 100;
        double qualityValue = m_pTempCitizenData.citizenAttr.final.defense - basicAttr;
        int stackValue = 0;
        
        text = string.Format(text, m_pTempCitizenData.citizenAttr.final.defense, basicAttr, qualityValue, stackValue);
        m_tipScript.ShowTip(text, uiItem.transform.position);
    }
    
    private void OnGoldSpriteClick(tk2dUIItem uiItem)
    {
        if(m_tipScript.GetShow()) return;
        
        S_Tip_Tmp tipData = GameDataDB.TipDB.GetData(3);
        string text = TextMeshHelper.WarpWord(tipData.TipText, 999);
     
        // Base is taken straight from the final gold value, so the first two placeholders show the
        // same text and the third is 0.
        int basicAttr = m_pTempCitizenData.citizenAttr.final.gold;
        
        text = string.Format(text, 
            Mit2DUtility.ConvertProduceAbilityWithPlusSign(m_pTempCitizenData.citizenAttr.final.gold), 
            Mit2DUtility.ConvertProduceAbilityWithPlusSign(basicAttr), 
            0);
            
        m_tipScript.ShowTip(text, uiItem.transform.position);
    }

    private void OnSoulSpriteClick(tk2dUIItem uiItem)
    {
        if (m_tipScript.GetShow()) return;

        S_Tip_Tmp tipData = GameDataDB.TipDB.GetData(4);
        string text = TextMeshHelper.WarpWord(tipData.TipText, 999);

        // Same as the gold tip, using the final sp value.
        int basicAttr = m_pTempCitizenData.citizenAttr.final.sp;

        text = string.Format(text,
            Mit2DUtility.ConvertProduceAbilityWithPlusSign(m_pTempCitizenData.citizenAttr.final.sp),
            Mit2DUtility.ConvertProduceAbilityWithPlusSign(basicAttr),
            0);

        m_tipScript.ShowTip(text, uiItem.transform.position);
    }
    
    /// <summary>
    /// Selects the citizen's production building tile and moves the camera to it if the building
    /// exists. The panel and the recorded UIs are closed either way.
    /// </summary>
    private void OnGoProduceButtonClick(tk2dUIItem uiItem)
    {
		S_CitizenData pCitizenData=null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_CititzenGUID, out pCitizenData);
		
    	if(pCitizenData == null)
    	{
    		Debug.Log("GUID: " + m_CititzenGUID + "pCitizenData not Find!");
    		return;
    	}
		
		int bizGUID = pCitizenData.bizGUID;
		
		Building building = Project2App.instance.mapManager.FindBuilding(bizGUID);
		
		if(building != null)
		{
			building.LocatedTile.OnSelect();
            Mit2DCamera.MoveToBuilding(bizGUID, null);		
		}
		
		CloseEX();
		CloseOpenUI();
    }
    
    /// <summary>
    /// Same flow as the produce button, using the citizen's bunker GUID.
    /// </summary>
    private void OnGoBunkerButtonClick(tk2dUIItem uiItem)
    {
		S_CitizenData pCitizenData=null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_CititzenGUID, out pCitizenData);
		
    	if(pCitizenData == null)
    	{
    		Debug.Log("GUID: " + m_CititzenGUID + "pCitizenData not Find!");
    		return;
    	}
		
		int bunkerGUID = pCitizenData.bunkerGUID;
		
		Building building = Project2App.instance.mapManager.FindBuilding(bunkerGUID);
		
		if(building != null)
		{
			building.LocatedTile.OnSelect();
            Mit2DCamera.MoveToBuilding(bunkerGUID, null);	
		}
		
		CloseEX();
		CloseOpenUI();
    }
}
