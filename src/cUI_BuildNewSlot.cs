/*
 * Builds one entry of a "build new" list from an S_Unit_Tmp template and the current role data.
 * Init must run first: it looks up every child widget by hierarchy path, hides the optional
 * overlays and records the icon's fit box and rest position. SetData then fits the icon and works
 * out a single buildable flag from the level gates, count limits and map rebuilding. It also
 * writes the name, level requirement, count, price, build time and footprint, and dims the entry
 * when that flag is false. SetEmpty only clears the identifiers and leaves the widgets as they
 * were.
 */
using UnityEngine;
using System;

public class cUI_BuildNewSlot
{
    /// <summary>
    /// Root button item of the slot, taken from the parent object itself.
    /// </summary>
    public tk2dUIItem       m_Base;
    /// <summary>
    /// Overlay that SetData shows whenever the unit cannot be built.
    /// </summary>
    public tk2dSlicedSprite m_DisableSprite;
    public tk2dSprite       m_Background_Normal;
    public tk2dSprite       m_IconSprite;

    public tk2dUIItem       m_BuildingNameUIItem;
    public TextMesh         m_BuildingName3DText;

    public tk2dSprite       m_QuestionMark;

    public tk2dSlicedSprite m_NeedLvSprite;
    public TextMesh         m_NeedLvText;

    public tk2dSlicedSprite m_BuildingNumSprite;
    public TextMesh         m_BuildingNumText;

    public tk2dTextMesh m_DebugGUIDText;

    public TMPro.TextMeshPro m_PriceText;

    public TextMesh m_BuildTimeText;

	public TextMesh m_BuildingSizeText;

    /// <summary>
    /// Template last passed to SetData, or null after SetEmpty.
    /// </summary>
    public S_Unit_Tmp m_UnitTemplete;
    /// <summary>
    /// GUID of that template, or -1 after SetEmpty.
    /// </summary>
    public int        m_GUID;
    public int        m_SlotGUID;

    /// <summary>
    /// Box the icon must fit inside; after Init it holds the rendered size of Background_Normal.
    /// </summary>
    private Vector2   m_BaseSize;
    /// <summary>
    /// Icon position as laid out under the parent, restored on each SetData.
    /// </summary>
    private Vector3   m_OriLocalPos;

    // Use this for initialization
    public void Init( GameObject GameObjectParent)
    {
        // Every Find path must exist under the parent: a missing child makes Find return null and
        // the GetComponent call throw, so the hierarchy and these strings must change together.
        this.m_Base                 = GameObjectParent.GetComponent<tk2dUIItem>();
        // This value is replaced a few lines below by the renderer bounds of Background_Normal, so
        // those bounds decide how large an icon may be.
        this.m_BaseSize             = this.m_Base.transform.Find( "ButtonGraphic" ).GetComponent<tk2dSlicedSprite>().dimensions;
        this.m_DisableSprite        = GameObjectParent.transform.Find( "ButtonGraphic/MainContent/ButtonGraphic_Disable" ).GetComponent<tk2dSlicedSprite>();
        this.m_DisableSprite.gameObject.SetActive( false );
        this.m_Background_Normal    = GameObjectParent.transform.Find( "ButtonGraphic/MainContent/Background_Normal" ).GetComponent<tk2dSprite>();
        // renderer.bounds is the world-space box, so this limit reflects the background's scale at
        // the moment Init runs.
        this.m_BaseSize.x           = this.m_Background_Normal.renderer.bounds.size.x;
		this.m_BaseSize.y           = this.m_Background_Normal.renderer.bounds.size.y;
        this.m_IconSprite           = GameObjectParent.transform.Find( "ButtonGraphic/MainContent/SpriteIcon" ).GetComponent<tk2dSprite>();
        this.m_OriLocalPos          = this.m_IconSprite.transform.localPosition;

        this.m_BuildingNameUIItem   = GameObjectParent.transform.Find( "ButtonGraphic/BuildingNameUIItem" ).GetComponent<tk2dUIItem>();
        this.m_BuildingName3DText   = GameObjectParent.transform.Find( "ButtonGraphic/BuildingNameUIItem/BuildingName3DText" ).GetComponent<TextMesh>();

        this.m_NeedLvSprite = GameObjectParent.transform.Find( "ButtonGraphic/MainContent/NeedSprite" ).GetComponent<tk2dSlicedSprite>();
        this.m_NeedLvSprite.gameObject.SetActive( false );
        this.m_NeedLvText = GameObjectParent.transform.Find( "ButtonGraphic/MainContent/NeedLvText" ).GetComponent<TextMesh>();
        this.m_NeedLvText.gameObject.SetActive( false );

        this.m_BuildingNumSprite = GameObjectParent.transform.Find( "ButtonGraphic/MainContent/CountSprite" ).GetComponent<tk2dSlicedSprite>();
        this.m_BuildingNumSprite.gameObject.SetActive(false);

        this.m_BuildingNumText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/CountSprite/BuildingNumText").GetComponent<TextMesh>();

        this.m_DebugGUIDText = GameObjectParent.transform.Find( "ButtonGraphic/TextDebugGUID" ).GetComponent<tk2dTextMesh>();

        m_PriceText = GameObjectParent.transform.Find("ButtonGraphic/GoldSprite/PriceText").GetComponent<TMPro.TextMeshPro>();

        m_BuildTimeText = GameObjectParent.transform.Find("ButtonGraphic/StatusContent/BuildTime3DText").GetComponent<TextMesh>();

        this.m_BuildingSizeText = GameObjectParent.transform.Find("ButtonGraphic/StatusContent/BuildingSizeText").GetComponent<TextMesh>();
    }

    public void SetData( S_Unit_Tmp sData )
    {
        // A null template changes nothing, and the slot keeps showing its previous contents.
        if ( sData == null )
        {
            return;
        }

        // Without role data nothing can be evaluated, so the slot is left untouched; m_GUID is
        // only updated after this check.
        C_RoleDataEx roleDataResult	= Project2App.instance.roleSystem.GetRoleData();
        if ( roleDataResult == null )
        {
            return;
        }

        // Starts true; each failed check below clears it and nothing sets it back, so it is still
        // true at the end only when every gate passes.
        bool isAbleBuild                    = true;

        this.m_GUID                         = sData.GUID;
        this.m_UnitTemplete                 = sData;

        // Turning the background off and on again makes Unity run OnDisable and OnEnable on its
        // components.
        this.m_Background_Normal.gameObject.SetActive( false );
        this.m_Background_Normal.gameObject.SetActive( true );
        // When UnitResID is null the icon keeps the sprite, scale and position from the previous
        // SetData call.
        if ( sData.UnitResID != null )
        {
			// Scale and position are reset before the new sprite is set, so the measurement below
			// starts from scale 1 rather than from an earlier fit.
			this.m_IconSprite.scale = new Vector3( 1.0f, 1.0f, 1.0f );
			this.m_IconSprite.transform.localPosition = m_OriLocalPos;
            SpriteHelper.SetBuildingSprite( this.m_IconSprite, sData );
            Vector3 tmpsize		            = this.m_IconSprite.GetUntrimmedBounds().size;
            float tmpscale;
            // Only the longer side is tested, and the icon is only ever shrunk, uniformly, never
            // enlarged; for example, a 200 x 100 icon in a box 150 wide gets scale 150 / 200 =
            // 0.75 on x and y.
            if ( tmpsize.x >= tmpsize.y )
            {
                if ( tmpsize.x > this.m_BaseSize.x )
                {
                    tmpscale = this.m_BaseSize.x / tmpsize.x;
                    this.m_IconSprite.scale = new Vector3( tmpscale, tmpscale, 1.0f );
                }
            }
            else if ( tmpsize.y > this.m_BaseSize.y )
            {
                tmpscale = this.m_BaseSize.y / tmpsize.y;
                this.m_IconSprite.scale = new Vector3( tmpscale, tmpscale, 1.0f );
            }
        }

        this.m_BuildingName3DText.text          = sData.Name_CH;

        this.m_NeedLvText.gameObject.SetActive( false );
        int castleLv						    = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
        // Road expansions are gated by the map expand level and every other type by the castle
        // level; in both cases a shortfall shows the requirement text, formatted with EnableLv,
        // and blocks building.
        if ( sData.Type == ENUM_UnitType.ENUM_UnitType_RoadExpand )
        {
            int expanedtimes				    = roleDataResult.baseRoleData.mapExpandLv;
            if ( expanedtimes >= sData.EnableLv )
            {
                this.m_NeedLvText.text          = string.Empty;
            }
            else
            {
                this.m_NeedLvText.gameObject.SetActive( true );
                this.m_NeedLvText.text          = string.Format( GameDataDB.StrID( 1515 ), sData.EnableLv );
                isAbleBuild						= false;
            }
        }
        else
        {
            if ( castleLv >= sData.EnableLv )
            {
                this.m_NeedLvText.text          = string.Empty;
            }
            else
            {
                this.m_NeedLvText.gameObject.SetActive( true );
                this.m_NeedLvText.text          = string.Format( GameDataDB.StrID( 106 ), sData.EnableLv );
                isAbleBuild						= false;
            }
        }
        // Zero-based row into MaxCount for the current castle level, clamped so that level 0 also
        // reads row 0; castle level 3 reads MaxCount[2].
        int indexLevel						    = System.Math.Max( Project2App.instance.roleSystem.GetRoleData().GetCastleLv() - 1, 0 );
        int max                                 = 0;
        int current                             = 0;
        // Roads, map expansions and road expansions take their limits from role data or fixed
        // caps; for these, a failed level gate sets max to 0, which hides the count badge below.
        if ( sData.Type == ENUM_UnitType.ENUM_UnitType_Road )
        {
            max 	= Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow( ENUM_ResourceMaxType.ENUM_ResourceMax_Road );
            current = roleDataResult.roadData.Count;
            if ( isAbleBuild == false )
            {
                max = 0;
            }
            // While the map is rebuilding, roads cannot be placed even when the count and level
            // allow it.
            if(Project2App.instance.mapManager.IsMapRebuilding){
                isAbleBuild = false;
            } 
        }
        else if( sData.Type == ENUM_UnitType.ENUM_UnitType_MapExpand )
        {
            // Fixed cap compared with the current map expand level; level 4 shows "4 / 6".
            max 	= 6;
            current = roleDataResult.baseRoleData.mapExpandLv;
            if ( isAbleBuild == false )
            {
                max = 0;
            }
        }
        else if( sData.Type == ENUM_UnitType.ENUM_UnitType_RoadExpand )
        {
        	max		= 20;
            current = GUIBuildNew.GetCanBuySpaceExpandLv(ENUM_ResourceMaxType.ENUM_ResourceMax_Road);
            if ( isAbleBuild == false )
            {
                max = 0;
            }
        }
        else
        {
            // All other types read their limit for the castle level; the current count comes from
            // traps owned for this template, built decorations, or matching buildings.
            max 										= sData.MaxCount[ indexLevel ];
            if ( sData.Type == ENUM_UnitType.ENUM_UnitType_Trap )
            {
                current 								= roleDataResult.GetTrapCount_ByTmpID( sData.GetGUID() );
            }
            else if ( sData.Type == ENUM_UnitType.ENUM_UnitType_Deco )
            {
                current 								= MinoLinUtility.GetDecoBuiltCount( sData );
            }
            else
            {
                current 								= roleDataResult.GetSpecBuildingCount( sData );
            }
        }

        this.m_BuildingNumSprite.gameObject.SetActive( false );
        // A limit of 0 or less hides the badge and never blocks building by count.
        if ( max <= 0 )
        {
            this.m_BuildingNumText.text             = string.Empty;
        }
        else
        {
            this.m_BuildingNumSprite.gameObject.SetActive( true );
            this.m_BuildingNumText.text             = string.Format( "{0} / {1}", current, max );
            // Reaching the cap blocks building: with 3 built and a limit of 3 the badge reads "3 /
            // 3" in red.
            if ( current >= max )
            {
                isAbleBuild						   = false;
                this.m_BuildingNumText.color       = MinoLinUtility.ConvertRGBToColor( 254, 0, 0 );
            }
            else
            {
                this.m_BuildingNumText.color        = Color.white;
            }
        }

        this.m_DebugGUIDText.gameObject.SetActive( false );
        this.m_DebugGUIDText.text			= string.Empty;

        // Traps are priced per copy from Cost[alreadyTrapCount], so with two owned the next one is
        // priced from Cost[2]; once the owned count reaches the total enabled count the price
        // shows "--" and its color is not changed here.
        if ( sData.Type == ENUM_UnitType.ENUM_UnitType_Trap)
        {
            S_Trap_Tmp ss						                = GameDataDB.TrapDB.GetData( sData.GetGUID() );
            int alreadyTrapCount				                = roleDataResult.GetTrapCount_ByTmpID( sData.GetGUID() );
            if ( alreadyTrapCount >= MinoLinUtility.GetTrapTotalEnableCount( ss.GetGUID() ) )
            {
                this.m_PriceText.text							= "--";
            }
            else
            {
                this.m_PriceText.text							= string.Format("{0:N0}",ss.Cost[ alreadyTrapCount ]);
                
                int mygold										= roleDataResult.baseRoleData.gold;
                if ( ss.Cost[ alreadyTrapCount ] > mygold )
                {
                    this.m_PriceText.faceColor = new Color32( 255, 0, 0, 255 );
                }
                else 
                {
                    this.m_PriceText.faceColor = new Color32( 255,255,255, 255 );
                }
            }
        }
        else
        {
            // A cost of 0 shows a text from the string table instead of a number.
            if ( sData.Cost == 0 )
            {
                this.m_PriceText.text						= GameDataDB.StrID( 183 );
            }
            else
            {
                this.m_PriceText.text						= string.Format("{0:N0}",sData.Cost);
            }
        }
        // For non-traps the price turns red when it exceeds the gold on hand and white otherwise;
        // the price alone never clears isAbleBuild.
        if ( sData.Type != ENUM_UnitType.ENUM_UnitType_Trap )
        {
            int mygold									    = roleDataResult.baseRoleData.gold;
            if ( sData.Cost > mygold )
            {
                this.m_PriceText.faceColor = new Color32( 255, 0, 0, 255 );
            }
            else 
            {
                this.m_PriceText.faceColor = new Color32( 255,255,255, 255 );
            }
        }

        // BuildTime is in seconds: 90 becomes a TimeSpan of 1 minute 30 seconds before formatting,
        // and 0 shows "--".
        if ( sData.BuildTime == 0 )
        {
            m_BuildTimeText.text				            = "--";
        }
        else
        {
            System.TimeSpan ts                              = new TimeSpan( 0, 0, sData.BuildTime );
            m_BuildTimeText.text                            = ( MinoLinUtility.TimeSpanToString( ts ) );
        }

        // The size is hidden only when both sides are 0; otherwise SpaceX 2 and SpaceY 3 shows "2
        // x 3".
        if ( sData.SpaceX == 0 && sData.SpaceY == 0 )
        {
            m_BuildingSizeText.text					        = "--";
        }
        else
        {
            m_BuildingSizeText.text					        = sData.SpaceX +" x "+ sData.SpaceY;
        }

        // The overlay is reset first and the alpha is set on both branches, so an entry that was
        // dimmed by an earlier call is restored when the unit can be built.
        m_DisableSprite.gameObject.SetActive( false );
        if ( isAbleBuild == false )
        {
            this.m_DisableSprite.gameObject.SetActive		( true );
            SpriteHelper.SetAlpha							( this.m_Background_Normal, 0.5f );
            SpriteHelper.SetAlpha							( this.m_IconSprite, 0.5f );
        }
        else
        {
            SpriteHelper.SetAlpha							( this.m_Background_Normal, 1.0f );
            SpriteHelper.SetAlpha							( this.m_IconSprite, 1.0f );
        }
    }

    /// <summary>
    /// Clears only the identifiers; the widgets keep whatever SetData last wrote.
    /// </summary>
    public void SetEmpty()
    {
        this.m_GUID = -1;
        this.m_UnitTemplete = null;
    }
}
