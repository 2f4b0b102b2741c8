/*
 * Shows the player's citizens as a full-screen sortable list in which one row is selected at a
 * time. The menu keeps a master list of citizen data, sorts it with TopPriorityComparer by the
 * attribute chosen in the sort panel, and hands that same list to the nested dynamic-list
 * controller, which binds rows to recycled slots. A row click records the selected citizen by GUID
 * and index, moves the highlight and pulses the action buttons. When the pulse finishes,
 * RefreshButton re-evaluates the lock, intensify/evolve and info buttons for that citizen. Open
 * refreshes the currencies and the list. Close hands the GUIDs of every citizen whose row was
 * shown to the game data, saves, and pauses the row animations.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

[PrefabAttribute("Prefabs/HUD/Menu/CitizenListNew_FullMenu")]
public class GUICitizenListNew_Full : Singleton<GUICitizenListNew_Full> {

	public tk2dUIItem		m_CloseButton;

	/// <summary>
	/// Start stretches this collider over the whole screen. Update raycasts against it so that any
	/// tap closes an open tip.
	/// </summary>
	public GameObject		m_InputMaskCollider;

	public tk2dSlicedSprite	m_BG_Left;
	public tk2dSlicedSprite	m_BG_Right;

	public TextMesh			m_TitleText;
	public tk2dSlicedSprite m_Title1Sprite;

	public tk2dCameraAnchor m_CameraAnchorUpperLeft;
	public tk2dCameraAnchor m_CameraAnchorUpperRight;

	public GameObject		m_PropertyContent;
	private GUIPropertyContent m_PropContScript;

	public GUITipSprite		m_tipScript;
	public tk2dUIItem		m_MoreSortButton;
	public tk2dUIItem		m_LockButton;
	public tk2dUIItem		m_IntensifyButton;
	public tk2dSprite		m_IntenfifyIcon;
	public tk2dSprite		m_IntenfifyDisableSprite;
	public tk2dUIItem		m_InfoButton;

	public tk2dSprite		m_LockIcon;

	public TextMesh			m_MaxCitizenText;

	public GameObject		m_AttributeSortContent;
	public tk2dUIToggleButtonGroup m_ToggleButtonGroupSort;

	public tk2dUIItem		m_GoSummonButton;

	public TextMesh			m_LvLimitation;

	private bool			m_OnlyShowIdle;

	/// <summary>
	/// Both arrays hold eight entries. m_SortBtnIcons is indexed by the sort type's integer value,
	/// and the sort toggle handler accepts only indices 0 to 7.
	/// </summary>
	public TextMesh[]		m_AttributeText			= new TextMesh[8];
	public tk2dSprite[]		m_SortBtnIcons			= new tk2dSprite[8];
	public tk2dSlicedSprite[] m_StatusSprite_L		= new tk2dSlicedSprite[7];

	/// <summary>
	/// Master citizen list, filled once from the role data and then kept current by
	/// UpdateRoleCitizenData. RefreshCitizenListAll assigns this same list object to the
	/// controller's m_DisplayData, so sorting it also reorders what the list shows.
	/// </summary>
	private List<S_CitizenData> m_CollectCitizenData = new List<S_CitizenData>();

	/// <summary>
	/// TopPriorityComparer reads sortType and reverseSort through the singleton instance, so
	/// changing these fields changes the next sort.
	/// </summary>
	public S_CitizenListNewAttributeSort m_AttributeSort = new S_CitizenListNewAttributeSort();

	/// <summary>
	/// The controller is marked Serializable so Unity can store its arrow sprites and base list
	/// settings on the menu's public field.
	/// </summary>
	[Serializable]
	public class CitizenListNewDynamicListController : DynamicListController
	{
		/// <summary>
		/// GUID recorded on each row click. UpdateNowClickIDByGUID uses it to find that citizen's
		/// new index after a re-sort.
		/// </summary>
		private int						m_IntensifyCitizenGUID		= -1;

		public tk2dSprite 				m_Arrow_L;
		public tk2dSprite 				m_Arrow_R;

		/// <summary>
		/// GUID of the selected citizen, or -1 when no citizen is selected. RefreshButton and the
		/// lock and info handlers all read it.
		/// </summary>
		public   int					m_NowClickCitizenGUID		{get; private set;}

		/// <summary>
		/// One slot wrapper per pooled row object, created in CreateListGraphics. Rows are matched
		/// back to their wrapper by transform or by the GUID of the citizen they show.
		/// </summary>
		public List<cUI_CitizenListNew_FullSlot>  	m_SlotList	= new List<cUI_CitizenListNew_FullSlot>();
		public List<S_CitizenData> 		m_DisplayData				= new List<S_CitizenData>();

		/// <summary>
		/// Index of the selected row in m_DisplayData. It is static, so it keeps its value between
		/// openings of the menu, and OnIntensifyButtonClick reads it through the class name.
		/// </summary>
		public static int				m_NowClickID				{get; private set;}

		public CitizenListNewDynamicListController() {
			m_NowClickCitizenGUID = m_IntensifyCitizenGUID = -1;
		}

		public void ResetNowClickCitizenGUID() {
			m_NowClickCitizenGUID = -1;
		}
		
		/// <summary>
		/// Restores the selection after m_DisplayData changes and scrolls the list to it. With no
		/// GUID selected, the old index is kept if it is still in range, otherwise it becomes 0.
		/// With a GUID selected, the index is looked up again by that GUID, falling back to 0 if
		/// the citizen is gone. For example, with 5 rows and the selected citizen now at index 2,
		/// the scroll value is 2 / (5 - 1) = 0.5.
		/// </summary>
		public void InitCitizenGUID() {
			if( m_DisplayData == null || m_DisplayData.Count == 0 )
			{
				return;
			}

			if( m_NowClickCitizenGUID < 0 ) {

				if( m_NowClickID >= m_DisplayData.Count ) {

					m_NowClickID = 0;
				}
			}
			else {
				
				m_NowClickID = m_DisplayData.FindIndex( (S_CitizenData x) => { return x.guid.Equals( m_NowClickCitizenGUID ); } );
				if( m_NowClickID < 0 ) {

					m_NowClickID = 0;
				}
			}

			S_CitizenData pData = m_DisplayData[m_NowClickID];
			
			if( pData == null ) {

				return;
			}

			m_NowClickCitizenGUID = pData.guid;

			// A list of one row has no scroll range, and this check also keeps the division below
			// from using a zero divisor.
			if( m_DisplayData.Count <= 1 ) {

				m_ScrollableArea.Value = 0f;
			}
			else {

				m_ScrollableArea.Value = (float)m_NowClickID / (float)( m_DisplayData.Count - 1 );
			}
		}

		/// <summary>
		/// Re-finds the last clicked citizen after a re-sort. Unlike InitCitizenGUID, it neither
		/// scrolls nor redraws, and a citizen that is no longer present resets the index to the
		/// first row.
		/// </summary>
		public void UpdateNowClickIDByGUID() {

			m_NowClickID = m_DisplayData.FindIndex( (S_CitizenData r) => { return r.guid.Equals( m_IntensifyCitizenGUID ); } );

			if( m_NowClickID == -1 ) {

				m_NowClickID = 0;
			}
		}

		public override int GetDisplayDataCount() {
			return m_DisplayData.Count;
		}
		
		/// <summary>
		/// The base call creates the pooled row objects. Each one is then wrapped in a slot whose
		/// click event is routed to OnSlotButtonClick, so this must run once before any data is
		/// bound, which Awake does.
		/// </summary>
		public override void CreateListGraphics() {
			base.CreateListGraphics();

			int i = 0;

			foreach( Transform contentItem in m_UnusedContentItems ) {

				cUI_CitizenListNew_FullSlot slot = new cUI_CitizenListNew_FullSlot();
				slot.Init( contentItem.gameObject );

				slot.m_Base.OnClickUIItem += OnSlotButtonClick;

				m_SlotList.Add( slot );

				++i;
			}
		}

		/// <summary>
		/// Called whenever a pooled row is bound to data item itemId. Because rows are recycled
		/// while scrolling, the default name color and the cleared highlight are reapplied here,
		/// and the highlight is added back only if this item is the selected index. Binding also
		/// marks the citizen as viewed, which Close later reports.
		/// </summary>
		protected override void CustomizeListObject( Transform contentRoot, int itemId ) {

			base.CustomizeListObject( contentRoot, itemId );

			int index = m_SlotList.FindIndex( (cUI_CitizenListNew_FullSlot r) => { return r.m_Base.transform.Equals( contentRoot ); } );
			if( index < 0 ) {
				
				return;
			}

			Singleton<GUICitizenListNew_Full>.instance.AddViewedCitizen( m_DisplayData[itemId].guid );

			m_SlotList[index].SetData( m_DisplayData[itemId] );
			m_SlotList[index].m_NameText.color = Mit2DUtility.ConvertRGBToColor( 185, 207, 223 );
			m_SlotList[index].m_SelectContent.SetActive( false );

			if( m_NowClickID != -1 && itemId == m_NowClickID ) {

				SetSlotSelected( index );
			}
		}

		/// <summary>
		/// Both arrows are shown first and then hidden as needed: both when the content fits in the
		/// visible area, only the left one at scroll value 0, and only the right one at value 1.
		/// </summary>
		public override void UpdateListGraphics() {

			base.UpdateListGraphics();

			m_Arrow_L.gameObject.SetActive( true );
			m_Arrow_R.gameObject.SetActive( true );
			if( m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength ) {

				m_Arrow_L.gameObject.SetActive( false );
				m_Arrow_R.gameObject.SetActive( false );
			}
			else if( m_ScrollableArea.Value <= 0 ) {

				m_Arrow_L.gameObject.SetActive( false );
			}
			else if( m_ScrollableArea.Value >= 1 ) {
				
				m_Arrow_R.gameObject.SetActive( false );
			}
		}

		/// <summary>
		/// Empties the slot of a row that the base list is taking out of use, matching it by
		/// transform as in CustomizeListObject.
		/// </summary>
		protected override void ClearListObject( Transform contentRoot ) {

			base.ClearListObject( contentRoot );

			int index = m_SlotList.FindIndex( (cUI_CitizenListNew_FullSlot r) => { return r.m_Base.transform.Equals( contentRoot ); } );
			if( index < 0 ) {

				return;
			}

			m_SlotList[index].SetEmpty();
		}

		/// <summary>
		/// Moves the highlight to the slot that currently shows the selected citizen, found by
		/// GUID. If that citizen's row is scrolled out of view, no slot matches and the highlights
		/// are left as they are.
		/// </summary>
		private void RefreshSelectContent() {

			if( m_DisplayData == null || m_DisplayData.Count == 0 ) {

				return;
			}
			if( m_NowClickID >= m_DisplayData.Count ) {

				m_NowClickID = 0;
			}
			S_CitizenData pCitizenData = m_DisplayData[m_NowClickID];

			if( pCitizenData == null ) {
				
				return;
			}

			int index = m_SlotList.FindIndex( (cUI_CitizenListNew_FullSlot r) => { return r.m_GUID.Equals( pCitizenData.guid ); } );

			if( index < 0 || index >= m_SlotList.Count ) {

				return;
			}

			// Every slot is reset first, so at most one visible row stays highlighted.
			foreach( cUI_CitizenListNew_FullSlot slot in m_SlotList ) {

				slot.m_SelectContent.SetActive( false );
				slot.m_NameText.color = Mit2DUtility.ConvertRGBToColor( 185, 207, 223 );
				slot.SetStatusTextOribinalColor();
			}

			SetSlotSelected( index );
		}

		private void SetSlotSelected( int index ) {

			m_SlotList[index].m_SelectContent.SetActive( true );
			m_SlotList[index].m_NameText.color = 		Mit2DUtility.ConvertRGBToColor( 10, 32, 55 );
			m_SlotList[index].m_HPText.color = 			Color.white;
			m_SlotList[index].m_AttackText.color = 		Color.white;
			m_SlotList[index].m_DefenseText.color = 	Color.white;
			m_SlotList[index].m_FoodText.color = 		Color.white;
			m_SlotList[index].m_EntertainmentText.color = Color.white;
		}

		/// <summary>
		/// The clicked slot's position among the cached rows plus m_FirstCachedItem gives the data
		/// index. For example, if cached rows start at item 10 and the third row is clicked, the
		/// index is 10 + 2 = 12.
		/// </summary>
		private void OnSlotButtonClick( tk2dUIItem uiItem ) {

			int i = 0;
			int clickedSlotIndex = -1;
			foreach( Transform contentItem in m_CachedContentItems ) {

				if( uiItem.transform.IsChildOf( contentItem ) ) {

					clickedSlotIndex = i;

					break;
				}

				++i;
			}

			m_NowClickID = m_FirstCachedItem + clickedSlotIndex;
			if( m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count ) {
				
				return;
			}

			S_CitizenData pCitizenData = m_DisplayData[m_NowClickID];
			if( pCitizenData == null ) {
				
				return;
			}

			// Both GUIDs are updated together, so a later re-sort (UpdateNowClickIDByGUID) and a
			// later refresh (InitCitizenGUID) both follow the same citizen.
			m_NowClickCitizenGUID = m_IntensifyCitizenGUID = pCitizenData.guid;

			RefreshSelectContent();

			// The button pulse ends in OnScaleComplete, which calls RefreshButton. The action
			// buttons therefore reflect the new selection only after the 0.1 second tween.
			Singleton<GUICitizenListNew_Full>.instance.ScaleButton();
		}
	}

	/// <summary>
	/// The order matters here. Slots must exist before any refresh binds data, and the sort icon is
	/// set while OnChange is still unsubscribed, since Start subscribes it later, so selecting the
	/// toggle here does not trigger a list refresh. m_PropContScript must be fetched before Open
	/// calls UpdatePropertyValue.
	/// </summary>
	protected virtual void Awake() {

		m_CitizenListDynamicListController.CreateListGraphics();

		InitAttributeSort();

		CollectCitizen();

		m_PropContScript = m_PropertyContent.GetComponent<GUIPropertyContent>();
	}

	// Use this for initialization
	void Start () {

		InitPos();

		//------------------------------------------------------------------
		
		BoxCollider pBoxCollider = m_InputMaskCollider.GetComponent<BoxCollider>();
		// The mask collider covers the full UI screen, while each background covers half the
		// width, one anchored on each side.
		pBoxCollider.size = new Vector3( SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1 );
		
		m_BG_Left.dimensions = 		new Vector3( SpriteHelper.GetScreenWidthForUI() / 2, SpriteHelper.GetScreenHeightForUI() );
		m_BG_Right.dimensions = 	new Vector3( SpriteHelper.GetScreenWidthForUI() / 2, SpriteHelper.GetScreenHeightForUI() );

		//------------------------------------------------------------------

		m_TitleText.text = GameDataDB.StrID( 3601 );

		//--
		
		Camera pCamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
		
		m_CameraAnchorUpperLeft.AnchorCamera = pCamera;
		m_CameraAnchorUpperRight.AnchorCamera = pCamera;
		
		//------------------------------------------------------------------

		m_CloseButton.OnClickUIItem += OnCloseButtonClick;
		
		m_MoreSortButton.OnClickUIItem += OnMoreSortButtonClick;
		
		m_LockButton.OnClickUIItem += OnLockButtonClick;
		
		m_IntensifyButton.OnClickUIItem += OnIntensifyButtonClick;
		
		m_InfoButton.OnClickUIItem += OnInfoButtonClick;

		m_GoSummonButton.OnClickUIItem += OnGoSummonButtonClick;
		
		m_ToggleButtonGroupSort.OnChange += OnSortToggleButtonGroupChange;

		//------------------------------------------------------------------

		m_Title1Sprite.dimensions = 	new Vector3( SpriteHelper.GetScreenWidthForUI() * 0.8f, m_Title1Sprite.dimensions.y );
		
		m_AttributeSortContent.SetActive( false );

		// A negative count marks the assigned-citizen count as not yet initialized. It is set up
		// here so that the close handler's count check has a baseline.
		if( Mit2DUtility.m_LastBarrackCitizenCount < 0 ) {

			Mit2DUtility.InitAssignedCitizenCount();
		}
	}
	
	void Update() {
		
		// While the user guide is active, both outside-click checks below are skipped.
		if( Singleton<GUIUserGuide>.m_IsAwake && Singleton<GUIUserGuide>.instance.gameObject.activeInHierarchy ) {
			
			return;
		}

		// A left click that hits neither the sort panel nor the more-sort button closes the panel.
		// Clicks on the button are excluded so that its own toggle handler decides whether the
		// panel opens or closes.
		if( m_AttributeSortContent.activeInHierarchy && Input.GetKeyDown( KeyCode.Mouse0 ) ) {
			
			Ray pRay = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay( Input.mousePosition );
			
			RaycastHit pHit;
			
			bool isMissed = true;

			if( m_AttributeSortContent.GetComponent<BoxCollider>().Raycast( pRay, out pHit, Mathf.Infinity ) ) {
				
				isMissed = false;
			}

			if( m_MoreSortButton.GetComponent<BoxCollider>().Raycast( pRay, out pHit, Mathf.Infinity ) ) {
				
				isMissed = false;
			}

			if( isMissed ) {

				m_AttributeSortContent.SetActive( false );
			}
		}
		
		//------------------------------------------------------------------
		//------------------------------------------------------------------

		if( m_tipScript.GetShow() && Input.GetKeyDown( KeyCode.Mouse0 ) ) {
			
			Ray pRay = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay( Input.mousePosition );
			
			RaycastHit pHit;

			if( m_InputMaskCollider.GetComponent<BoxCollider>().Raycast( pRay, out pHit, Mathf.Infinity ) ) {

				m_tipScript.SetHide();
			}
		}
	}
	
	//------------------------------------------------------------------

	// Use this for scroll view callback
	private void OnEnable() {

		m_CitizenListDynamicListController.m_ScrollableArea.OnScroll += m_CitizenListDynamicListController.OnScroll;
	}
	
	// Unregister delegate
	private void OnDisable() {

		// This uses Unity's object truth test, so the unsubscription is skipped if the scroll area
		// has already been destroyed, for example during scene teardown.
		if( m_CitizenListDynamicListController.m_ScrollableArea ) {

			m_CitizenListDynamicListController.m_ScrollableArea.OnScroll -= m_CitizenListDynamicListController.OnScroll;
		}
	}

	//------------------------------------------------------------------
	
	public override void Open( ) {

		// The menu is registered with the translucent mask list and the input lock list here, and
		// Close removes it from both.
		Project2App.instance.AddShowTranslucentMaskMenuList( this.gameObject );
		Project2App.instance.mapManager.AddLockInputMenuList( this.gameObject );

		// The flag is reset so that the intensify button cannot act on a stale evolve state before
		// RefreshButton runs again.
		m_DoEvolution = false;

		UpdatePropertyValue();

		RefreshCitizenListAll();

		// Intensify Lv Limitation
		int lvLimitation = Project2App.instance.roleSystem.GetRoleData().GetCitizenIntensifyLvLimitation();
		// The displayed limit is capped at two digits. For example, a limit of 120 is shown as 99.
		if( lvLimitation > 99 ) {

			lvLimitation = 99;
		}
		m_LvLimitation.text = GameDataDB.StrID(3614) + lvLimitation.ToString();

		base.Open( );
	}
	
	/// <summary>
	/// Close re-enables the close button that CloseEX disabled and resets any scale left by an open
	/// or close animation. Before saving, it passes the viewed GUIDs to RemoveNewSummonCitizen and
	/// then clears them so the next opening starts fresh.
	/// </summary>
	public override void Close( ) {

		base.Close( );
		
		m_AttributeSortContent.SetActive( false );

		m_CloseButton.enabled = true;
		
		this.gameObject.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );

		Project2App.instance.RemoveShowTranslucentMaskMenuList( this.gameObject );
		Project2App.instance.mapManager.RemoveLockInputMenuList( this.gameObject );

		Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewSummonCitizen( m_ViewedCitizen );
		m_ViewedCitizen.Clear();

		Project2App.instance.m_GameDataManager.SaveData();

		PauseAni( true );
	}

	public override void CloseEX() {

		base.CloseEX();

		m_CloseButton.enabled = false;
	}

	/// <summary>
	/// Each slot's rotation tween is addressed by its id string. Pausing stops it where it is,
	/// while resuming restarts it from the beginning rather than continuing.
	/// </summary>
	public void PauseAni( bool bPause ) {

		foreach( cUI_CitizenListNew_FullSlot slot in m_CitizenListDynamicListController.m_SlotList ) {

			string tweenName = slot.m_RotateAniName;
			if( bPause ) {
				
				HOTween.Pause( tweenName );
			}
			else {
				
				HOTween.Restart( tweenName );
			}
		}
	}

	private List<int> m_ViewedCitizen = new List<int>();
	/// <summary>
	/// Keeps each GUID only once, although CustomizeListObject calls this every time a row is bound
	/// during scrolling.
	/// </summary>
	public void AddViewedCitizen( int citizenGUID ) {

		int index = m_ViewedCitizen.FindIndex( (int r) => { return (r.Equals( citizenGUID ) ); } );

		if( index != -1 ) {

			return;
		}

		m_ViewedCitizen.Add( citizenGUID );
	}
	
	//------------------------------------------------------------------
	//------------------------------------------------------------------

	private void UpdatePropertyValue() {
		
		m_PropContScript.updateValue( ENU_PROPERTY.ENU_PROPERTY_GOLD, 		Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold );
		m_PropContScript.updateValue( ENU_PROPERTY.ENU_PROPERTY_SOUL, 		Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp );
		m_PropContScript.updateValue( ENU_PROPERTY.ENU_PROPERTY_DIAMOND, 	Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint() );
		m_PropContScript.updateValue( ENU_PROPERTY.ENU_PROPERTY_STAR_CHIP, 	Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.starChip );
	}
	
	/// <summary>
	/// Sets the gold display directly, whereas the star chip update below animates the change.
	/// </summary>
	public void UpdateGoldNumber( int Value ) {
		
		m_PropContScript.updateValue( ENU_PROPERTY.ENU_PROPERTY_GOLD, Value );
	}

	public void UpdateStarDebrisPointNumber( int Value ) {
		
		m_PropContScript.updateValueWithAnimation( ENU_PROPERTY.ENU_PROPERTY_STAR_CHIP, Value );
	}

	//------------------------------------------------------------------
	
	public static string GetCitizenName( int nameID ) {
		
		// This default text is returned when nameID has no entry in the citizen name table.
		string sName =	GameDataDB.StrID( 1206 );
		
		S_CitizenName_Tmp pNameData = GameDataDB.CitizenNameDB.GetData( nameID );
		if( pNameData != null ) {
			
			sName = pNameData.Name_CH;
		}

		return sName;
	}
	
	//------------------------------------------------------------------
	
	public void CollectCitizen() {

		if( m_CollectCitizenData.Count > 0 ) {

			return;
		}

		foreach( KeyValuePair< int, S_CitizenData > citizen in Project2App.instance.roleSystem.GetRoleData().citizenData ) {

			m_CollectCitizenData.Add( citizen.Value );
		}
	}

	/// <summary>
	/// Applies a citizen update only for the local player's role. An existing GUID with tmpID -1 is
	/// removed, an existing GUID is otherwise replaced, and an unknown GUID is appended.
	/// </summary>
	public void UpdateRoleCitizenData( int roleDBID, S_CitizenData citizenData ) {

		if( Project2App.instance.roleSystem.GetRoleData().roleDBID == roleDBID ) {

			int index = m_CollectCitizenData.FindIndex( (S_CitizenData r) => { return ( r.guid.Equals( citizenData.guid ) ); } );

			if( index >= 0 ) {

				if( citizenData.tmpID == -1 ) {
					
					m_CollectCitizenData.RemoveAt( index );
				}
				else {

					m_CollectCitizenData[index] = citizenData;
				}
			}
			else {

				m_CollectCitizenData.Add( citizenData );
			}
		}
	}
	
	/// <summary>
	/// Full refresh: sort the master list, optionally drop busy citizens, re-find the selection and
	/// scroll to it, update the arrows, rebind every visible row, and then update the count text
	/// and action buttons. The count text reads, for example, "12 / 40".
	/// </summary>
	public void RefreshCitizenListAll() {

		Mit2DUtility.InsertionSort<S_CitizenData>( m_CollectCitizenData, new TopPriorityComparer().Compare );
		
		if( m_OnlyShowIdle ) {

			// The filter removes entries from the passed list in place, and that list is the
			// master list itself.
			GetCitizenDataByIdleFilter( m_CollectCitizenData );
		}

		m_CitizenListDynamicListController.m_DisplayData = m_CollectCitizenData;
		m_CitizenListDynamicListController.InitCitizenGUID();

		m_CitizenListDynamicListController.UpdateListGraphics();
		m_CitizenListDynamicListController.RefreshAllListObject();
		
		int iCount = 	Project2App.instance.roleSystem.GetRoleData().GetCitizenCount();
		int iMax =		Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow( ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen );
		
		m_MaxCitizenText.text = string.Format( "{0} / {1}", iCount, iMax );

		m_MaxCitizenText.GetComponent<MitShadowText>().UpdateFont();

		RefreshButton();
	}

	/// <summary>
	/// Re-sorts and re-finds the clicked citizen's index without redrawing. A caller that needs the
	/// rows updated must refresh them separately.
	/// </summary>
	public void UpdateSelectedCitizenByGUID() {

		Mit2DUtility.InsertionSort<S_CitizenData>( m_CollectCitizenData, new TopPriorityComparer().Compare );

		m_CitizenListDynamicListController.m_DisplayData = m_CollectCitizenData;

		m_CitizenListDynamicListController.UpdateNowClickIDByGUID();
	}
	
	//------------------------------------------------------------------
	
	private void InitAttributeSort() {

		// The icon for the current sort type is hidden before the type changes, so exactly one
		// sort icon stays visible.
		m_SortBtnIcons[(int)m_AttributeSort.sortType].gameObject.SetActive( false );
		
		m_AttributeSort.sortType = 	ENUM_CitizenListNewAttributeSortType.Type;
		
		m_SortBtnIcons[(int)m_AttributeSort.sortType].gameObject.SetActive( true );
		
		m_ToggleButtonGroupSort.SelectedIndex = (int)m_AttributeSort.sortType;
	}
	
	/// <summary>
	/// Only the lock button's tween names a completion callback. iTween invokes OnScaleComplete by
	/// name on this object, so that method must keep its name and stay public.
	/// </summary>
	public void ScaleButton() {

		iTween.ScaleTo( m_LockButton.gameObject, 					iTween.Hash( "x", 1.1f, "y", 1.2f, "time", 0.1f, "easetype", iTween.EaseType.linear, 
		                                                                        		"oncomplete", "OnScaleComplete", "oncompletetarget", this.gameObject ) );
		iTween.ScaleTo( m_IntensifyButton.gameObject, 				iTween.Hash( "x", 1.1f, "y", 1.2f, "time", 0.1f, "easetype", iTween.EaseType.linear) );
		iTween.ScaleTo( m_InfoButton.gameObject, 					iTween.Hash( "x", 1.1f, "y", 1.2f, "time", 0.1f, "easetype", iTween.EaseType.linear) );
	}
	
	public void OnScaleComplete()	{

		iTween.ScaleTo( m_LockButton.gameObject, 					iTween.Hash( "x", 1f, "y", 1f, "time", 0.1f, "easetype", iTween.EaseType.linear) );
		iTween.ScaleTo( m_IntensifyButton.gameObject, 				iTween.Hash( "x", 1f, "y", 1f, "time", 0.1f, "easetype", iTween.EaseType.linear) );
		iTween.ScaleTo( m_InfoButton.gameObject, 					iTween.Hash( "x", 1f, "y", 1f, "time", 0.1f, "easetype", iTween.EaseType.linear) );
		
		RefreshButton();
	}
	
	/// <summary>
	/// Evolve mode applies when the citizen is at its maximum normal level and below 5 stars. The
	/// intensify button is disabled and its icon set to half alpha for STUFF-type citizens, for
	/// maxed citizens with 5 or more stars, and for citizens in intensify mode that have reached
	/// the intensify level limit. For example, a 3-star citizen at maximum level shows the evolve
	/// icon and stays enabled.
	/// </summary>
	public void RefreshButton() {

		int guid = m_CitizenListDynamicListController.m_NowClickCitizenGUID;
		S_CitizenData pCitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue( guid, out pCitizenData );

		if( pCitizenData == null ) {

			return;
		}

		S_Citizen_Tmp pTmpData = GameDataDB.CitizenDB.GetData( pCitizenData.tmpID );

		int citizenMaxNormalLV = Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV( pCitizenData.tmpID );

		if( pCitizenData.normalLV >= citizenMaxNormalLV && pTmpData.StarLV < 5 ) {

			m_IntenfifyIcon.SetSprite( "Icon_Evolution" );
			m_DoEvolution = true;
		}
		else {
			
			m_IntenfifyIcon.SetSprite( "Icon_CitizenIntensify" );
			m_DoEvolution = false;
		}
		
		if( pTmpData.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF ||
		    		( pCitizenData.normalLV >= citizenMaxNormalLV && pTmpData.StarLV >= 5 ) ||
		    		( !m_DoEvolution && pCitizenData.normalLV >= Project2App.instance.roleSystem.GetRoleData().GetCitizenIntensifyLvLimitation() ) ) {
			
			m_IntensifyButton.enabled = false;
			m_IntenfifyDisableSprite.gameObject.SetActive( true );

			Color color = m_IntenfifyIcon.color;
			color.a = 0.5f;
			m_IntenfifyIcon.color = color;
		}
		else {

			m_IntensifyButton.enabled = true;
			m_IntenfifyDisableSprite.gameObject.SetActive( false );

			Color color = m_IntenfifyIcon.color;
			color.a = 1f;
			m_IntenfifyIcon.color = color;
		}
		
		// The lock icon shows "Icon_Unlock" when StuffLock is set and "Icon_Lock" when it is not.
		if( pCitizenData.optionFlag.StuffLock ) {
			
			m_LockIcon.SetSprite( "Icon_Unlock" );
		}
		else {
			
			m_LockIcon.SetSprite( "Icon_Lock" );
		}
	}
	
	public static string GetCitizenAttackDPSString( int citizenGUID ) {

		return GetCitizenAttackDPSString( citizenGUID, -1 );
	}

	/// <summary>
	/// A result of 0, including every lookup failure in GetCitizenAttackDPS, is shown as "--".
	/// Otherwise the value is formatted with group separators and no decimals.
	/// </summary>
	public static string GetCitizenAttackDPSString( int citizenGUID, int CustomAttack ) {
		
		int damage = GetCitizenAttackDPS( citizenGUID, CustomAttack );

		string sAttackSpeed = damage == 0 ? "--" :
			string.Format( "{0:N0} /s", damage );
		
		return sAttackSpeed;
	}

	public static int GetCitizenAttackDPS( int citizenGUID ) {

		return GetCitizenAttackDPS( citizenGUID, -1 );
	}

	/// <summary>
	/// The damage per hit is attack × Effect_Power / 100, scaled by 1000 / Touch_AttackDelay. For
	/// example, attack 200 with power 150 gives 300 per hit, and with a delay of 1500 the result is
	/// 300 × 1000 / 1500 = 200. Passing CustomAttack other than -1 replaces the citizen's final
	/// attack. A missing skill template only logs a warning and returns 0.
	/// </summary>
	public static int GetCitizenAttackDPS( int citizenGUID, int CustomAttack ) {

		S_CitizenData pCitizen = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue( citizenGUID, out pCitizen );
		if( pCitizen == null ) {

			return 0;
		}
		
		S_Citizen_Tmp pCitizenTmp = GameDataDB.CitizenDB.GetData( pCitizen.tmpID );
		if( pCitizenTmp == null ) {
			
			Debug.Log( string.Format( "S_Citizen_Tmp not Find!, GUID: {0}, TmpID: {1}", citizenGUID, pCitizen.tmpID ) );
			return 0;
		}
		
		S_TempCitizenData pTempCitizen = null;
		Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue( citizenGUID, out pTempCitizen );
		if( pTempCitizen == null ) {
			
			Debug.Log( string.Format( "S_TempCitizenData not Find!, GUID: {0}", citizenGUID ) );
			return 0;
		}

		int Damage = 0;
		
		S_Skill_Tmp pSkillTmp = GameDataDB.SkillDB.GetData( pCitizenTmp.SkillID_N );
		if( pSkillTmp == null )	{
			
			Debug.LogWarning( "S_Skill_Tmp can't find! CitizenTempleteID: " + pCitizenTmp.GUID + ", SkillID_N: " + pCitizenTmp.SkillID_N );
		}
		else {

			if( pSkillTmp.Effect_Power == 0 ) {

				return Damage;
			}

			if( CustomAttack == -1 ) {

				double dDamage = ( pTempCitizen.citizenAttr.final.attack * pSkillTmp.Effect_Power * 0.01f ) * 1000f / pSkillTmp.Touch_AttackDelay;

				Damage = Mathf.RoundToInt( (float)dDamage );
			}
			else {

				double dDamage = ( CustomAttack * pSkillTmp.Effect_Power * 0.01f ) * 1000f / pSkillTmp.Touch_AttackDelay;

				Damage = Mathf.RoundToInt( (float)dDamage );
			}
		}

		return Damage;
	}

	//-----------------------------------
	//-----------------------------------
	//-----------------------------------
	
	private void OnCloseButtonClick( tk2dUIItem uiItem ) {

		CloseEX();
		Mit2DUtility.CheckAndShowCitizenCountChangedMsg();
	}

	private void OnMoreSortButtonClick( tk2dUIItem uiItem ) {

		m_AttributeSortContent.SetActive( !m_AttributeSortContent.activeSelf );
	}

	private void OnLockButtonClick( tk2dUIItem uiItem ) {
		
		// The toggled lock value is sent as 0 or 1 through JsonSlot_Farm. This handler does not
		// change the local flag itself.
		int guid = m_CitizenListDynamicListController.m_NowClickCitizenGUID;
		S_CitizenData pCitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue( guid, out pCitizenData );
		if( pCitizenData == null ) {

			return;
		}

		JsonSlot_Farm.SetCitizenStaffLock( guid, Convert.ToInt32( !pCitizenData.optionFlag.StuffLock ) );
	}

	bool m_DoEvolution = false;
	private void OnIntensifyButtonClick( tk2dUIItem uiItem ) {

		if( m_CitizenListDynamicListController.m_DisplayData == null || m_CitizenListDynamicListController.m_DisplayData.Count == 0 ) {

			return;
		}
		// The index is the static selected index from the controller, so it must be kept in range
		// by InitCitizenGUID or by the row click.
		S_CitizenData pCitizen = m_CitizenListDynamicListController.m_DisplayData[CitizenListNewDynamicListController.m_NowClickID];
		if( pCitizen == null ) {
			
			return;
		}

		// This repeats RefreshButton's level-limit check and shows a message instead of acting.
		if( !m_DoEvolution && pCitizen.normalLV >= Project2App.instance.roleSystem.GetRoleData().GetCitizenIntensifyLvLimitation() ) {

			Singleton<GUIMessageBox>.instance.Show( GameDataDB.StrID(3617), GameDataDB.StrID(3601), ENUM_MessageBoxType.OK );
			return;
		}

		if( m_DoEvolution ) {

			S_Citizen_Tmp pTmpData = GameDataDB.CitizenDB.GetData( pCitizen.tmpID );
			if( pTmpData == null ) {

				return;
			}

			if( pTmpData.StarLV < 6 ) {
				
				// This menu is closed before the next one opens, so viewed citizens are reported
				// and data is saved first.
				Close();

				Singleton<GUICitizenEvolution>.instance.SetCitizneGUID( pCitizen.guid );
				Singleton<GUICitizenEvolution>.instance.Open();
			}
		}
		else {

			if( !GUICitizenIntensify.CheckCanIntensify( pCitizen.guid ) ) {

				return;
			}

			Close();

			Singleton<GUICitizenIntensify>.instance.SetCitizneGUID( pCitizen.guid );
			Singleton<GUICitizenIntensify>.instance.Open();
		}
	}

	private void OnInfoButtonClick( tk2dUIItem uiItem ) {

		// This menu is registered with the info view as an opener before the info view's data is
		// set and it is opened.
		Singleton<GUIInfoCitizen>.instance.AddOpenUI( this );
		
		Singleton<GUIInfoCitizen>.instance.SetData( m_CitizenListDynamicListController.m_NowClickCitizenGUID );
		
		Singleton<GUIInfoCitizen>.instance.OpenEX();
	}

	private void OnGoSummonButtonClick( tk2dUIItem uiItem ) {

		Close();

		Singleton<GUISummon>.instance.OpenEX();
	}

	private void OnSortToggleButtonGroupChange( tk2dUIToggleButtonGroup toggleButtonGroup ) {
		
		int nowToggleButtonIndex = toggleButtonGroup.SelectedIndex;
		
		if ( nowToggleButtonIndex < 0 || 
			nowToggleButtonIndex >= 8 ) {
			
			return;
		}

		m_SortBtnIcons[(int)m_AttributeSort.sortType].gameObject.SetActive( false );
		
		m_AttributeSort.sortType = (ENUM_CitizenListNewAttributeSortType)toggleButtonGroup.SelectedIndex;
		
		m_SortBtnIcons[(int)m_AttributeSort.sortType].gameObject.SetActive( true );
		
		// Until user guide step 11 has played, changing the sort type clears the selected GUID.
		// InitCitizenGUID then keeps the same row position rather than the same citizen.
		if( !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID( 11 ) ) {

			m_CitizenListDynamicListController.ResetNowClickCitizenGUID();
		}
		
		RefreshCitizenListAll();
	}

	//------------------------------------------------------------------

	public class TopPriorityComparer : IComparer<S_CitizenData> {

		public TopPriorityComparer() {}

		public int Compare( S_CitizenData x, S_CitizenData y ) {
			
			int highOrLow = 0;

			List<double>	pCompareX = new List<double>( 80 );
			List<double>	pCompareY = new List<double>( 80 );
			
			if( x != null && x is S_CitizenData && y != null && y is S_CitizenData ) {
				
				// A pair missing temp data compares as equal. The default sort type also compares
				// as equal, because it leaves both key lists empty.
				if( !Project2App.instance.roleSystem.GetRoleData().tempCitizenData.ContainsKey( x.guid ) ||
				   		!Project2App.instance.roleSystem.GetRoleData().tempCitizenData.ContainsKey( y.guid ) ) {
					
					return 0;
				}
				
				S_TempCitizenData cX = Project2App.instance.roleSystem.GetRoleData().tempCitizenData[ x.guid ];
				S_TempCitizenData cY = Project2App.instance.roleSystem.GetRoleData().tempCitizenData[ y.guid ];
				
				if( cX == null || cY == null ) {
					
					return 0;
				}
				
				S_CharAttr_Final cFinalX = cX.citizenAttr.final;
				S_CharAttr_Final cFinalY = cY.citizenAttr.final;
				
				if( cFinalX == null || cFinalY == null ) {
					
					return 0;
				}

				// 根据排序类型将各属性分类
				S_Citizen_Tmp xTemp = 	GameDataDB.CitizenDB.GetData( x.tmpID );
				S_Citizen_Tmp yTemp = 	GameDataDB.CitizenDB.GetData( y.tmpID );
				switch( Singleton<GUICitizenListNew_Full>.instance.m_AttributeSort.sortType ) {
					
				case ENUM_CitizenListNewAttributeSortType.Type:

					pCompareX.Add( xTemp.VocSort );
					pCompareX.Add( x.normalLV );

					pCompareY.Add( yTemp.VocSort );
					pCompareY.Add( y.normalLV );
					break;
					
				case ENUM_CitizenListNewAttributeSortType.StarLv:

					pCompareX.Add( xTemp.StarLV );
					pCompareX.Add( x.normalLV );

					pCompareY.Add( yTemp.StarLV );
					pCompareY.Add( y.normalLV );
					break;

				case ENUM_CitizenListNewAttributeSortType.Level:

					pCompareX.Add( x.normalLV );
					pCompareX.Add( xTemp.StarLV );
					pCompareX.Add( xTemp.VocSort );

					pCompareY.Add( y.normalLV );
					pCompareY.Add( yTemp.StarLV );
					pCompareY.Add( yTemp.VocSort );
					break;
					
				case ENUM_CitizenListNewAttributeSortType.HP:

					pCompareX.Add( cFinalX.maxHP );
					pCompareX.Add( xTemp.VocSort );
					pCompareX.Add( x.normalLV );

					pCompareY.Add( cFinalY.maxHP );
					pCompareY.Add( yTemp.VocSort );
					pCompareY.Add( y.normalLV );
					break;
					
				case ENUM_CitizenListNewAttributeSortType.Attack:

					pCompareX.Add( GetCitizenAttackDPS( x.guid ) );
					pCompareX.Add( xTemp.VocSort );
					pCompareX.Add( x.normalLV );

					pCompareY.Add( GetCitizenAttackDPS( y.guid ) );
					pCompareY.Add( yTemp.VocSort );
					pCompareY.Add( y.normalLV );
					break;
					
				case ENUM_CitizenListNewAttributeSortType.Defense:

					pCompareX.Add( cFinalX.defense );
					pCompareX.Add( xTemp.VocSort );
					pCompareX.Add( x.normalLV );

					pCompareY.Add( cFinalY.defense );
					pCompareY.Add( yTemp.VocSort );
					pCompareY.Add( y.normalLV );
					break;
					
				case ENUM_CitizenListNewAttributeSortType.Gold:

					pCompareX.Add( cFinalX.gold );
					pCompareX.Add( xTemp.VocSort );

					pCompareY.Add( cFinalY.gold );
					pCompareY.Add( yTemp.VocSort );
					break;
					
				case ENUM_CitizenListNewAttributeSortType.Soul:

					pCompareX.Add( cFinalX.sp );
					pCompareX.Add( xTemp.VocSort );

					pCompareY.Add( cFinalY.sp );
					pCompareY.Add( yTemp.VocSort );
					break;
					
				default:
					break;
				}
			}

			// The first unequal key decides the order. A larger value returns -1 so that it sorts
			// earlier, and the break stops at that key.
			for( int i = 0; i < pCompareX.Count; ++i ) {

				double compareX = pCompareX[i];
				double compareY = pCompareY[i];

				if( compareX == compareY ) {

					continue;
				}
				
				if( compareX > compareY ) {
					
					highOrLow = -1;
				}
				else if( compareX < compareY ) {
					
					highOrLow = 1;
				}

				break;
			}
			
			if( Singleton<GUICitizenListNew_Full>.instance.m_AttributeSort.reverseSort ) {
				
				highOrLow = -highOrLow;
			}
			
			return highOrLow;
		}
	}
	
	/// <summary>
	/// Keeps only idle citizens, meaning those with no business GUID, no bunker GUID and no barrack
	/// position. Matching entries are collected first and removed afterwards, because removing
	/// items from a List while iterating it with foreach throws.
	/// </summary>
	public static void GetCitizenDataByIdleFilter( List<S_CitizenData> InData ) {
		
		List<S_CitizenData> removeList = new List<S_CitizenData>();
		
		foreach( S_CitizenData citizenData in InData ) {

			int index = Project2App.instance.roleSystem.GetRoleData().GetPosInBarrack( citizenData.guid );
			if( ( citizenData.bizGUID == -1 ) && ( citizenData.bunkerGUID == -1 ) && ( index == -1 ) ) {
				
			}
			else {
				
				removeList.Add( citizenData );
			}
		}
		
		foreach( S_CitizenData citizenData in removeList ) {
			
			InData.Remove( citizenData );
		}
	}
	
	/// <summary>
	/// Removes STUFF-type citizens in place. Citizens whose template cannot be found are kept.
	/// </summary>
	public static void GetCitizenDataByStuffFilter( List<S_CitizenData> InData ) {
		
		List<S_CitizenData> removeList = new List<S_CitizenData>();
		
		foreach( S_CitizenData citizenData in InData ) {
			
			S_Citizen_Tmp pTemp = GameDataDB.CitizenDB.GetData( citizenData.tmpID );
			if( pTemp == null ) {
				
			}
			else if( pTemp.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF ) {
				
				removeList.Add( citizenData );
			}
		}
		
		foreach( S_CitizenData citizenData in removeList ) {
			
			InData.Remove( citizenData );
		}
	}

	//------------------------------------------------------------------

	public CitizenListNewDynamicListController m_CitizenListDynamicListController;
}
