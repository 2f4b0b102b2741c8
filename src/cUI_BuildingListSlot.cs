/*
 * Shows one placed building in the building list. Init caches the child widgets by hierarchy path
 * and writes initial texts. SetData resolves the building's template and its computed attributes
 * from role data, then fills in the level, citizen places, stats and name. It then looks the
 * building up on the map to show a state icon and to highlight the stat column the list is sorted
 * by. SetEmpty clears the identifiers and hides the disable and selection overlays.
 */
using UnityEngine;
using System;

public class cUI_BuildingListSlot
{
    public tk2dUIItem       m_Base;
    public tk2dSlicedSprite m_DisableSprite;

    public GameObject       m_MainContent;
    public tk2dSprite       m_IconSprite;

    public tk2dTextMesh     m_LVTitleText;
    public tk2dTextMesh     m_LVText;

    /// <summary>
    /// One icon per citizen place; SetData indexes it up to the template's MaxCitizen, so that
    /// count must not exceed 3.
    /// </summary>
    public tk2dSlicedSprite[] m_StatusIcon = new tk2dSlicedSprite[3];

    public tk2dTextMesh     m_DebugGUIDText;

    public GameObject       m_SelectContent;

    public GameObject       m_StatusContent;
    public tk2dTextMesh     m_HPText;
    public tk2dTextMesh     m_AttackText;
    public tk2dTextMesh     m_DefenseText;
    public tk2dSprite       m_ProduceTypeSprite;
    public tk2dTextMesh     m_ProduceSpeedText;
    public tk2dTextMesh     m_OutputText;

    public tk2dSprite       m_BuildingStatusIcon;
    public TextMesh         m_NameText;

    /// <summary>
    /// Building last given to SetData, or null after SetEmpty.
    /// </summary>
    public S_BuildingData m_BuildingData;
    /// <summary>
    /// That building's guid, or -1 after SetEmpty.
    /// </summary>
    public int            m_GUID;

    // Use this for initialization
    public void Init( GameObject GameObjectParent )
    {
        // Each Find path must exist under the parent, or the GetComponent call that follows it
        // throws.
        m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
        m_DisableSprite = GameObjectParent.transform.Find( "ButtonGraphic/ButtonGraphic_Disable" ).GetComponent<tk2dSlicedSprite>();
        m_DisableSprite.gameObject.SetActive( false );

        m_IconSprite = GameObjectParent.transform.Find( "ButtonGraphic/MainContent/SpriteIcon" ).GetComponent<tk2dSprite>();

        this.m_LVTitleText = GameObjectParent.transform.Find( "ButtonGraphic/MainContent/LVTitleText" ).GetComponent<tk2dTextMesh>();
        this.m_LVTitleText.text = "LV:";
        this.m_LVText = GameObjectParent.transform.Find( "ButtonGraphic/MainContent/LVTitleText/LVValueText" ).GetComponent<tk2dTextMesh>();
        this.m_LVText.text = "0";

        // The children must be named StatusIcon0, StatusIcon1 and StatusIcon2.
        for ( int i = 0; i < 3; ++i )
        {
            this.m_StatusIcon[ i ] = GameObjectParent.transform.Find( "ButtonGraphic/MainContent/StatusContent/StatusIcon" + i ).GetComponent<tk2dSlicedSprite>();
        }

        this.m_DebugGUIDText = GameObjectParent.transform.Find( "ButtonGraphic/MainContent/TextDebugGUID" ).GetComponent<tk2dTextMesh>();
        this.m_DebugGUIDText.text = "GUID 0";

        this.m_SelectContent = GameObjectParent.transform.Find( "ButtonGraphic/SelectContent" ).gameObject;
        // The selection highlight starts hidden; this class only ever hides it, here and in
        // SetEmpty.
        this.m_SelectContent.SetActive( false );

        this.m_StatusContent = GameObjectParent.transform.Find( "ButtonGraphic/StatusContent" ).gameObject;

        this.m_HPText = this.m_StatusContent.transform.Find( "HPBGSprite/HPText" ).GetComponent<tk2dTextMesh>();
        this.m_HPText.text = "0";
        this.m_AttackText = this.m_StatusContent.transform.Find( "AttackBGSprite/AttackText" ).GetComponent<tk2dTextMesh>();
        this.m_AttackText.text = "0";
        this.m_DefenseText = this.m_StatusContent.transform.Find( "DefenseBGSprite/DefenseText" ).GetComponent<tk2dTextMesh>();
        this.m_DefenseText.text = "0";

        this.m_ProduceTypeSprite = this.m_StatusContent.transform.Find( "ProduceSpeedBGSprite/ProduceTypeSprite" ).GetComponent<tk2dSprite>();
        this.m_ProduceTypeSprite.gameObject.SetActive( false );

        this.m_ProduceSpeedText = this.m_StatusContent.transform.Find( "ProduceSpeedBGSprite/ProduceSpeedText" ).GetComponent<tk2dTextMesh>();
        this.m_ProduceSpeedText.text = "0";
        this.m_OutputText = this.m_StatusContent.transform.Find( "OutputBGSprite/OutputText" ).GetComponent<tk2dTextMesh>();
        this.m_OutputText.text = "0";

        this.m_BuildingStatusIcon = GameObjectParent.transform.Find( "ButtonGraphic/NameContent/StatusSprite" ).GetComponent<tk2dSprite>();
        this.m_BuildingStatusIcon.gameObject.SetActive( false );

        this.m_NameText = GameObjectParent.transform.Find( "ButtonGraphic/NameContent/NameText" ).GetComponent<TextMesh>();
        this.m_NameText.text = "一二三四五\n六七八九十";
    }

    public void SetData( S_BuildingData sData )
    {
        if ( sData == null )
        {
            return;
        }

        // m_GUID and m_BuildingData are set before the checks below, so an early return leaves
        // them pointing at the new building while the widgets still show the previous one.
        this.m_GUID = sData.guid;
        this.m_BuildingData = sData;

        S_Unit_Tmp tmplate = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID( sData.guid );
        if ( tmplate == null )
        {
            return;
        }

        S_TempBuildingData tmpBuildData = null;
        // When the guid has no entry, tmpBuildData stays null, the miss is logged and nothing else
        // is drawn; the HP and defense shown later come from this entry.
        Project2App.instance.roleSystem.GetRoleData().tempBuildingData.TryGetValue( this.m_GUID, out tmpBuildData );
        if ( tmpBuildData == null )
        {
            Debug.Log( string.Format( "S_TempBuildingData not Find!, GUID: {0}", m_GUID ) );
            return;
        }

		C_RoleDataEx roleDataResult				    = Project2App.instance.roleSystem.GetRoleData();
        if ( roleDataResult == null )
        {
            return;
        }

        // A null resource id keeps the previous sprite.
        if ( tmplate.UnitResID != null )
        {
            m_IconSprite.SetSprite( tmplate.UnitResID );
        }

        m_LVText.text = tmplate.Level.ToString();
        

        // These flags decide the citizen icons and, later, whether a building in Normal state may
        // show a status icon.
        bool isBunkerType = tmplate.Type             == ENUM_UnitType.ENUM_UnitType_Bunker       ? true : false; 
        bool isBusiness			= C_RoleDataEx.IsBizBuildingUnit( tmplate.Type );
        bool isTower = tmplate.Type                  == ENUM_UnitType.ENUM_UnitType_Tower        ? true : false;

        // Hide all
        for ( int i = 0; i < 3; ++i )
        {
            this.m_StatusIcon[i].gameObject.SetActive(false);
        }

        if ( isBunkerType )
        {
            // Is bunker
            // Show citizen icon
            for ( int i = 0; i < tmplate.MaxCitizen; i++ )
            {
                // A place shows the filled icon when the GUID stored for it exists in the role's
                // citizen data, and the empty icon otherwise; citizenGUID needs at least
                // MaxCitizen entries.
                if ( roleDataResult.citizenData.ContainsKey( m_BuildingData.bunker.citizenGUID[ i ] ) )
                {                    		
                    this.m_StatusIcon[ i ].SetSprite("Icon_Citizen_ExistY");
                }
                else
                {
                    this.m_StatusIcon[ i ].SetSprite("Icon_Citizen_ExistN");
                }
                this.m_StatusIcon[ i ].gameObject.SetActive(true);
            }
        }
        else if ( isBusiness)
        {
            // Business buildings do the same with the business citizen list.
            for ( int i = 0; i < tmplate.MaxCitizen; i++ )
            {
                if ( roleDataResult.citizenData.ContainsKey( m_BuildingData.business.citizenGUID[ i ] ) )
                {                    		
                    this.m_StatusIcon[ i ].SetSprite("Icon_Citizen_ExistY");
                }
                else
                {
                    this.m_StatusIcon[ i ].SetSprite( "Icon_Citizen_ExistN" ); 
                }
                this.m_StatusIcon[ i ].gameObject.SetActive( true );
            }
        }
        
        this.m_DebugGUIDText.text = string.Empty;
        this.m_DebugGUIDText.gameObject.SetActive( false );

        // All stat texts get this default color and a 0.9 scale; the sorted column is switched to
        // redColor at scale 1 at the end, and resetting here first keeps an earlier highlight from
        // carrying over.
        Color blackColor                        = MinoLinUtility.ConvertRGBToColor( 102, 52, 28 );
        Color redColor                          = MinoLinUtility.ConvertRGBToColor( 255, 33, 33 );

        this.m_HPText.text						= string.Format("{0:N0}",tmpBuildData.buildAttr.final.maxHP);
        this.m_HPText.color						= blackColor;
        this.m_HPText.scale                     = new Vector3( 0.9f, 0.9f, 1.0f );

        // Attack defaults to "--"; only towers replace it, with a per-second DPS value.
        this.m_AttackText.text						= "--";
        this.m_AttackText.color					    = blackColor;
        this.m_AttackText.scale                     = new Vector3( 0.9f, 0.9f, 1.0f );

        this.m_DefenseText.text					    = string.Format("{0:N0}",tmpBuildData.buildAttr.final.defense);
        this.m_DefenseText.color				    = blackColor;
        this.m_DefenseText.scale                    = new Vector3( 0.9f, 0.9f, 1.0f );

        this.m_ProduceTypeSprite.gameObject.SetActive( false );

        this.m_ProduceSpeedText.text				= string.Format("{0:N0}",GUIBuildingList.GetProduceOutputValuePerHour( sData.guid ));
        this.m_ProduceSpeedText.color				= blackColor;
        // Current output and its cap, formatted with N0 grouping, for example "1,200\nMax:5,000".
        this.m_OutputText.text					    = string.Format("{0:N0}\nMax:{1:N0}", GUIBuildingList.GetProduceOutputValue( sData.guid ), GUIBuildingList.GetProduceMaxOutputValue( sData.guid ) );
        this.m_OutputText.color					    = blackColor;
        this.m_OutputText.scale                     = new Vector3( 0.9f, 0.9f, 1.0f );

        // Type-specific overrides: towers show DPS and blank production, bunkers and function
        // buildings blank production, and business buildings show the resource icon.
        switch ( tmplate.Type )
        {
            case ENUM_UnitType.ENUM_UnitType_NULL:
                break;

            case ENUM_UnitType.ENUM_UnitType_Landform:
                break;

            case ENUM_UnitType.ENUM_UnitType_Road:
                break;

            case ENUM_UnitType.ENUM_UnitType_Castle:
                break;

            case ENUM_UnitType.ENUM_UnitType_Deco:
                break;

            case ENUM_UnitType.ENUM_UnitType_Tower:
                this.m_AttackText.text					= string.Format("{0:N0}/s",GUIBuildingList.GetBuildingAttackDPSByGUID( m_GUID ));
                this.m_ProduceSpeedText.text			= "--";
                this.m_OutputText.text					= "--";
                break;

            case ENUM_UnitType.ENUM_UnitType_Bunker:
                this.m_ProduceSpeedText.text			= "--";
                this.m_OutputText.text					= "--";
                break;

            case ENUM_UnitType.ENUM_UnitType_MapExpand:
                break;

            default:
                if ( C_RoleDataEx.IsBizBuildingUnit( tmplate.Type ) )
                {
                    // Only Gold and SP set a sprite; any other business type shows the icon with
                    // whatever sprite it last held.
                    if ( tmplate.Type == ENUM_UnitType.ENUM_UnitType_Gold )
                    {
                        this.m_ProduceTypeSprite.SetSprite( "Icon_Gold_new" );
                    }
                    else if ( tmplate.Type == ENUM_UnitType.ENUM_UnitType_SP )
                    {
                        this.m_ProduceTypeSprite.SetSprite( "Icon_SP_new" );
                    }
                    
                    this.m_ProduceTypeSprite.gameObject.SetActive( true );
                }
                else if ( C_RoleDataEx.IsFunctionBuildingUnit( tmplate.Type ) )
                {
                    this.m_ProduceSpeedText.text		= "--";
                    this.m_OutputText.text				= "--";
                }
                break;
        }

        this.m_BuildingStatusIcon.gameObject.SetActive( false );

        this.m_NameText.text						= tmplate.Name_CH;

        // The overlay is cleared here and shown again only for the Disable state.
        this.m_DisableSprite.gameObject.SetActive( false );

        // A building missing from the map returns here, so neither a state icon nor the sort
        // highlight is applied.
        Building building	= Project2App.instance.mapManager.FindBuilding( this.m_BuildingData.guid );
        if ( building == null )
        {
            return;
        }

        switch ( this.m_BuildingData.state )
        {
            // Build and Upgrade share the same upgrading icon.
            case ENUM_BuildingState.ENUM_BuildingState_Build:
                this.m_BuildingStatusIcon.SetSprite("Icon_BuildingLvUpgrading");
                this.m_BuildingStatusIcon.gameObject.SetActive( true );
                break;

            case ENUM_BuildingState.ENUM_BuildingState_Upgrade:
                this.m_BuildingStatusIcon.SetSprite("Icon_BuildingLvUpgrading");
                this.m_BuildingStatusIcon.gameObject.SetActive( true );
                break;

            // Disabled buildings also get the disable overlay.
            case ENUM_BuildingState.ENUM_BuildingState_Disable:
                this.m_BuildingStatusIcon.SetSprite("Icon_BuildingDisable");
                this.m_BuildingStatusIcon.gameObject.SetActive( true );
                this.m_DisableSprite.gameObject.SetActive( true );
                break;

            case ENUM_BuildingState.ENUM_BuildingState_Normal:
                // In Normal state, business, bunker and tower buildings show no icon; of the other
                // types only the Temple does, and upgrading is checked before creating.
                if ( isBusiness )
                {
                    break;
                }
                if ( isBunkerType || isTower )
                {
                    break;
                }
                switch ( tmplate.Type )
                {
                    case ENUM_UnitType.ENUM_UnitType_SummonTower:
                        break;

                    case ENUM_UnitType.ENUM_UnitType_Temple:
                        if ( Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading() )
                        {
                            this.m_BuildingStatusIcon.SetSprite("Icon_BuildingFunctionUpgrading");
                            this.m_BuildingStatusIcon.gameObject.SetActive( true );
                        }
                        else if ( Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating() )
                        {
                            this.m_BuildingStatusIcon.SetSprite("Icon_BuildingFunctionProduce");
                            this.m_BuildingStatusIcon.gameObject.SetActive( true );
                        }
                        break;

                    case ENUM_UnitType.ENUM_UnitType_Barrack:
                        break;

                    case ENUM_UnitType.ENUM_UnitType_TrainingRoom:
                        break;

                    case ENUM_UnitType.ENUM_UnitType_Guild:
                        break;

                    case ENUM_UnitType.ENUM_UnitType_Hospital:
                    case ENUM_UnitType.ENUM_UnitType_Blacksmith:
                    case ENUM_UnitType.ENUM_UnitType_Colosseum:
                    case ENUM_UnitType.ENUM_UnitType_ShoeStore:
                        break;
                }
                break;

            case ENUM_BuildingState.ENUM_BuildingState_Destroyed:
                break;

            default:
                break;
        }

        // Highlights the stat that matches the list's current sort type; sorting by Level, or by
        // any other value, leaves every stat in the default style.
        switch ( Singleton<GUIBuildingList>.instance.m_BuildingAttributeSort.sortType )
        {
            case ENUM_BuildingListAttributeSortType.HP:
                this.m_HPText.color				= redColor;
                this.m_HPText.scale             = new Vector3( 1.0f, 1.0f, 1.0f );
                break;

            case ENUM_BuildingListAttributeSortType.Attack:
                this.m_AttackText.color			= redColor;
                this.m_AttackText.scale         = new Vector3( 1.0f, 1.0f, 1.0f );
                break;

            case ENUM_BuildingListAttributeSortType.Defense:
                this.m_DefenseText.color		= redColor;
                this.m_DefenseText.scale        = new Vector3( 1.0f, 1.0f, 1.0f );
                break;

            case ENUM_BuildingListAttributeSortType.ProduceSpeed:
                this.m_ProduceSpeedText.color	= redColor;
                this.m_ProduceSpeedText.scale   = new Vector3( 1.0f, 1.0f, 1.0f );
                break;

            case ENUM_BuildingListAttributeSortType.Output:
                this.m_OutputText.color			= redColor;
                this.m_OutputText.scale         = new Vector3( 1.0f, 1.0f, 1.0f );
                break;

            case ENUM_BuildingListAttributeSortType.Level:
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Clears the identifiers and overlays; texts, icons and status sprites keep their last values.
    /// </summary>
    public void SetEmpty()
    {
        this.m_BuildingData = null;
        this.m_GUID = -1;
        this.m_DisableSprite.gameObject.SetActive( false );
        this.m_SelectContent.SetActive( false );
    }
}
