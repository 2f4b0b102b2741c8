/*
 * Shows a floating info button next to a chosen HUD object, with a scrollable text panel beside it
 * that lists the fields of a building or citizen. A caller passes the object and a preferred side
 * to SetPos. SetPos places the button, then places the panel, flipping to the opposite side once
 * if the panel would cross the 0–1024 by 0–768 bounds. It then sets a drag bar on the panel's top
 * edge and parents the panel under it. SetBuildingData or SetCitizenData fill the text, and a
 * click outside every part calls Close.
 */
using UnityEngine;
using System;

[PrefabAttribute(@"Prefabs/HUD/Menu/ShowInfoMenu")]
public class GUIShowInfo : Singleton<GUIShowInfo> {

	#region Attribute
	public tk2dUIItem m_DragContent;
	public tk2dUIItem m_ButtonShowInfo;
	public tk2dUIScrollableArea m_ScrollableAreaShowInfo;
	public TMPro.TextMeshPro m_TextShowInfo;
	public tk2dUIToggleControl m_ToggleControlSticky;
	/// <summary>
	/// Anchor object stored by SetPos; SetMainPos reads its transform, sprites and collider to
	/// place the button next to it.
	/// </summary>
	private GameObject m_refGameObject;
	/// <summary>
	/// Side of the anchor the button goes on; SetShowInfoPos may overwrite it with the opposite
	/// side when the panel would overflow.
	/// </summary>
	private ENUM_ShowInfoPlaceOrientation m_PlaceOrientation;
	/// <summary>
	/// Mirrors the sticky toggle; while true, Close only hides the button, and SetShowInfoPos and
	/// ProcessDragContent leave the panel where it is.
	/// </summary>
	public bool m_Sticky;
	#endregion // Attribute

	#region Process
	// Use this for initialization
	protected virtual void Awake(){
	}

	// Use this for initialization
	void Start () {
		InitPos();
		m_ButtonShowInfo.OnClickUIItem += OnShowButtonClick;

		GameDataManager l_GameDataManager = Project2App.instance.m_GameDataManager;
		// The toggle starts from the saved game-system flag; m_Sticky itself changes only in
		// OnStickyToggleButtonToggle.
		m_ToggleControlSticky.IsOn = l_GameDataManager.m_GameSystemData.bSaveAccountName;
		m_ToggleControlSticky.OnToggle += OnStickyToggleButtonToggle;
	}

	// Update is called once per frame
	void Update () {
		if(gameObject.activeInHierarchy){
			if(Input.GetKeyDown(KeyCode.Mouse0)){
				Ray l_Ray = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);
				RaycastHit l_Hit;
				// Each Raycast tests only that one collider, so overlapping scene objects do not
				// count as hits. The first three objects need a BoxCollider; a chosen object without
				// one never counts as hit. The chosen object must have been given through SetPos first.
				if(m_DragContent.GetComponent<BoxCollider>().Raycast(l_Ray, out l_Hit, Mathf.Infinity) == false &&
				   m_ButtonShowInfo.GetComponent<BoxCollider>().Raycast(l_Ray, out l_Hit, Mathf.Infinity) == false &&
				   m_ScrollableAreaShowInfo.GetComponent<BoxCollider>().Raycast(l_Ray, out l_Hit, Mathf.Infinity) == false && 
				   (m_refGameObject.GetComponent<BoxCollider>() == null || m_refGameObject.GetComponent<BoxCollider>().Raycast(l_Ray, out l_Hit, Mathf.Infinity) == false)){
					Close();
				}
			}
		}
	}
	#endregion // Process

	#region Method
	/// <summary>
	/// Reactivates the button, which a sticky Close may have hidden.
	/// </summary>
	public override void Open() {
		m_ButtonShowInfo.gameObject.SetActive(true);
		base.Open();
	}

	public override void Close() {
		if( m_Sticky == true ){
			m_ButtonShowInfo.gameObject.SetActive(false);
		}
		else{
			base.Close();
		}
	}

	public override void CloseEX() { base.CloseEX(); }

	public void SetDragContentVisible( bool bShow ){
		m_DragContent.gameObject.SetActive(bShow);
	}

	public void SetScrollableAreaShowInfoVisible( bool bShow ){
		m_ScrollableAreaShowInfo.gameObject.SetActive(bShow);
	}

	/// <summary>
	/// A null anchor is ignored and the previous one kept. The order matters: the panel is placed
	/// from the button's local position, and the drag bar from the panel's.
	/// </summary>
	public void SetPos(GameObject refGameObject, ENUM_ShowInfoPlaceOrientation emPlaceOrientation){
		if(refGameObject == null){ return; }

		m_refGameObject = refGameObject;
		m_PlaceOrientation = emPlaceOrientation;

		SetMainPos();
		SetShowInfoPos(true);
		ProcessDragContent();
	}

	/// <summary>
	/// Puts the button just past the anchor's edge on the chosen side, in world space. The anchor's
	/// half-size comes from the first of these that exists: a child ButtonGraphic sliced sprite,
	/// its own sliced sprite, its sprite's untrimmed bounds, its box collider, or else a fixed 20.
	/// That half-size is scaled by m_MitHUDScale, then half the button's extent is added. Example
	/// for UP with scale 1: anchor y 100, ButtonGraphic height 40 and button extent y 10 give 100 +
	/// 20 + 5 = 125, with x equal to the anchor's.
	/// </summary>
	private void SetMainPos(){
		// Reparenting first puts the button in the same parent space in which SetShowInfoPos reads
		// its localPosition.
		m_ButtonShowInfo.transform.parent = this.gameObject.transform;

		tk2dSlicedSprite l_ButtonGraphic = null;
		if(m_refGameObject.transform.Find("ButtonGraphic")){
			l_ButtonGraphic = m_refGameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSlicedSprite>() as tk2dSlicedSprite;
		}
		tk2dSlicedSprite l_SlicedSprite = m_refGameObject.GetComponent<tk2dSlicedSprite>() as tk2dSlicedSprite;
		tk2dSprite l_Sprite = m_refGameObject.GetComponent<tk2dSprite>() as tk2dSprite;
		BoxCollider l_BoxCollider = m_refGameObject.GetComponent<BoxCollider>() as BoxCollider;

		// GetBounds().extents is already half the size, so the /2 below adds a quarter of the
		// button's size.
		float l_ShowInfoButtonSpriteSizeX = m_ButtonShowInfo.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x;
		float l_ShowInfoButtonSpriteSizeY = m_ButtonShowInfo.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.y;

		Vector3 l_Pos;
		l_Pos = new Vector3();
		switch( m_PlaceOrientation ){
		case ENUM_ShowInfoPlaceOrientation.UP:
			l_Pos.y = m_refGameObject.transform.position.y;
			if(l_ButtonGraphic){ l_Pos.y += l_ButtonGraphic.dimensions.y/2 * Project2App.instance.m_MitHUDScale; }
			else if(l_SlicedSprite != null){         l_Pos.y += l_SlicedSprite.dimensions.y/2 * Project2App.instance.m_MitHUDScale; }
			else if(l_Sprite != null){               Vector3 l_SpriteBoundsSize_2 = l_Sprite.CurrentSprite.GetUntrimmedBounds().size/2 * Project2App.instance.m_MitHUDScale; l_Pos.y += l_SpriteBoundsSize_2.y; }
			else if(l_BoxCollider != null){          l_Pos.y += l_BoxCollider.size.y/2 * Project2App.instance.m_MitHUDScale; }
			else{                                    l_Pos.y += 20 * Project2App.instance.m_MitHUDScale;}
			l_Pos.y += l_ShowInfoButtonSpriteSizeY/2 * Project2App.instance.m_MitHUDScale;

			l_Pos.x = m_refGameObject.transform.position.x;
			// In every case z is taken from this menu, not from the anchor.
			l_Pos.z = this.gameObject.transform.position.z;
			break;
		case ENUM_ShowInfoPlaceOrientation.Right:
			l_Pos.x = m_refGameObject.transform.position.x;
			if(l_ButtonGraphic){ l_Pos.x += l_ButtonGraphic.dimensions.x/2 * Project2App.instance.m_MitHUDScale; }
			else if(l_SlicedSprite != null){         l_Pos.x += l_SlicedSprite.dimensions.x/2 * Project2App.instance.m_MitHUDScale; }
			else if(l_Sprite != null){               Vector3 l_SpriteBoundsSize_2 = l_Sprite.CurrentSprite.GetUntrimmedBounds().size/2 * Project2App.instance.m_MitHUDScale; l_Pos.x += l_SpriteBoundsSize_2.x; }
			else if(l_BoxCollider != null){          l_Pos.x += l_BoxCollider.size.x/2 * Project2App.instance.m_MitHUDScale; }
			else{                                    l_Pos.x += 20 * Project2App.instance.m_MitHUDScale;}
			l_Pos.x += l_ShowInfoButtonSpriteSizeX/2 * Project2App.instance.m_MitHUDScale;

			l_Pos.y = m_refGameObject.transform.position.y;
			l_Pos.z = this.gameObject.transform.position.z;
			break;
		case ENUM_ShowInfoPlaceOrientation.Down:
			l_Pos.y = m_refGameObject.transform.position.y;
			if(l_ButtonGraphic){ l_Pos.y -= l_ButtonGraphic.dimensions.y/2 * Project2App.instance.m_MitHUDScale; }
			else if(l_SlicedSprite != null){         l_Pos.y -= l_SlicedSprite.dimensions.y/2 * Project2App.instance.m_MitHUDScale; }
			else if(l_Sprite != null){               Vector3 l_SpriteBoundsSize_2 = l_Sprite.CurrentSprite.GetUntrimmedBounds().size/2 * Project2App.instance.m_MitHUDScale; l_Pos.y -= l_SpriteBoundsSize_2.y; }
			else if(l_BoxCollider != null){          l_Pos.y -= l_BoxCollider.size.y/2 * Project2App.instance.m_MitHUDScale; }
			else{                                    l_Pos.y -= 20 * Project2App.instance.m_MitHUDScale;}
			l_Pos.y -= l_ShowInfoButtonSpriteSizeY/2 * Project2App.instance.m_MitHUDScale;

			l_Pos.x = m_refGameObject.transform.position.x;
			l_Pos.z = this.gameObject.transform.position.z;
			break;
		case ENUM_ShowInfoPlaceOrientation.Left:
			l_Pos.x = m_refGameObject.transform.position.x;
			if(l_ButtonGraphic){ l_Pos.x -= l_ButtonGraphic.dimensions.x/2 * Project2App.instance.m_MitHUDScale; }
			else if(l_SlicedSprite != null){         l_Pos.x -= l_SlicedSprite.dimensions.x/2 * Project2App.instance.m_MitHUDScale; }
			else if(l_Sprite != null){               Vector3 l_SpriteBoundsSize_2 = l_Sprite.CurrentSprite.GetUntrimmedBounds().size/2 * Project2App.instance.m_MitHUDScale; l_Pos.x -= l_SpriteBoundsSize_2.x; }
			else if(l_BoxCollider != null){          l_Pos.x -= l_BoxCollider.size.x/2 * Project2App.instance.m_MitHUDScale; }
			else{                                    l_Pos.x -= 20 * Project2App.instance.m_MitHUDScale;}
			l_Pos.x -= l_ShowInfoButtonSpriteSizeX/2 * Project2App.instance.m_MitHUDScale;

			l_Pos.y = m_refGameObject.transform.position.y;
			l_Pos.z = this.gameObject.transform.position.z;
			break;
		// Original puts the button on the anchor's position with no offset.
		case ENUM_ShowInfoPlaceOrientation.Original:
			l_Pos = m_refGameObject.transform.position;
			l_Pos.z = this.gameObject.transform.position.z;
			break;
		}

		m_ButtonShowInfo.transform.position = l_Pos;
	}

	/// <summary>
	/// Places the panel beside the button in this menu's local space. It goes to the right of the
	/// button for every side but Left; for UP it extends upward from just below the button's
	/// centre, and for the other sides downward from just above it. bFirst allows one side flip,
	/// and the recursive call passes false so it cannot flip again.
	/// </summary>
	private void SetShowInfoPos(bool bFirst){
		if(m_Sticky){ return; }

		// ProcessDragContent leaves the panel under the drag bar, so it is moved back under this
		// first; Unity keeps its world position, so only localPosition changes.
		m_ScrollableAreaShowInfo.transform.parent = gameObject.transform;

		float l_ShowInfoButtonSpriteSizeX = m_ButtonShowInfo.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.x;
		float l_ShowInfoButtonSpriteSizeY = m_ButtonShowInfo.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds().extents.y;
		float l_ShowInfoSpriteSizeX = m_ScrollableAreaShowInfo.GetComponent<BoxCollider>().size.x;// scale
		float l_ShowInfoSpriteSizeY = m_ScrollableAreaShowInfo.GetComponent<BoxCollider>().size.y;// scale

		Vector3 l_Pos;
		l_Pos = new Vector3();
		switch( m_PlaceOrientation ){
		case ENUM_ShowInfoPlaceOrientation.UP:
			l_Pos = m_ButtonShowInfo.transform.localPosition;
			l_Pos.x += l_ShowInfoButtonSpriteSizeX/2;
			l_Pos.x += l_ShowInfoSpriteSizeX/2;
			l_Pos.y -= l_ShowInfoButtonSpriteSizeY/2;
			l_Pos.y += l_ShowInfoSpriteSizeY/2;
			l_Pos.z = m_ScrollableAreaShowInfo.transform.localPosition.z;
			break;
		case ENUM_ShowInfoPlaceOrientation.Right:
			l_Pos = m_ButtonShowInfo.transform.localPosition;
			l_Pos.x += l_ShowInfoButtonSpriteSizeX/2;
			l_Pos.x += l_ShowInfoSpriteSizeX/2;
			l_Pos.y += l_ShowInfoButtonSpriteSizeY/2;
			l_Pos.y -= l_ShowInfoSpriteSizeY/2;
			l_Pos.z = m_ScrollableAreaShowInfo.transform.localPosition.z;
			break;
		case ENUM_ShowInfoPlaceOrientation.Down:
			l_Pos = m_ButtonShowInfo.transform.localPosition;
			l_Pos.x += l_ShowInfoButtonSpriteSizeX/2;
			l_Pos.x += l_ShowInfoSpriteSizeX/2;
			l_Pos.y += l_ShowInfoButtonSpriteSizeY/2;
			l_Pos.y -= l_ShowInfoSpriteSizeY/2;
			l_Pos.z = m_ScrollableAreaShowInfo.transform.localPosition.z;
			break;
		case ENUM_ShowInfoPlaceOrientation.Left:
			l_Pos = m_ButtonShowInfo.transform.localPosition;
			l_Pos.x -= l_ShowInfoButtonSpriteSizeX/2;
			l_Pos.x -= l_ShowInfoSpriteSizeX/2;
			l_Pos.y += l_ShowInfoButtonSpriteSizeY/2;
			l_Pos.y -= l_ShowInfoSpriteSizeY/2;
			l_Pos.z = m_ScrollableAreaShowInfo.transform.localPosition.z;
			break;
		case ENUM_ShowInfoPlaceOrientation.Original:
			l_Pos = m_ButtonShowInfo.transform.localPosition;
			l_Pos.x += l_ShowInfoButtonSpriteSizeX/2;
			l_Pos.x += l_ShowInfoSpriteSizeX/2;
			l_Pos.y += l_ShowInfoButtonSpriteSizeY/2;
			l_Pos.y -= l_ShowInfoSpriteSizeY/2;
			l_Pos.z = m_ScrollableAreaShowInfo.transform.localPosition.z;
			break;
		}

		// The edge values below are in this menu's parent space: l_Y is the panel's top, l_RefY
		// its bottom, l_X its left and l_RefX its right.
		m_ScrollableAreaShowInfo.transform.localPosition = l_Pos;
		// detect & adjust position
		float l_Y = this.gameObject.transform.localPosition.y + l_Pos.y + l_ShowInfoSpriteSizeY/2;
		float l_RefY = this.gameObject.transform.localPosition.y + l_Pos.y - l_ShowInfoSpriteSizeY/2;
		float l_X = this.gameObject.transform.localPosition.x + l_Pos.x - l_ShowInfoSpriteSizeX/2;
		float l_RefX = this.gameObject.transform.localPosition.x + l_Pos.x + l_ShowInfoSpriteSizeX/2;

		// Example: UP with button local (100, 700), button extents (10, 10), panel collider (200,
		// 150) and the menu at local y 0 puts the panel centre at (205, 770). Its top l_Y is then
		// 845 > 768, so the side becomes Down and the button, panel and drag bar are all placed
		// again.
		if( bFirst == true ){
			switch( m_PlaceOrientation ){
			case ENUM_ShowInfoPlaceOrientation.UP:
				if(l_Y > 768){
					// The recursive pass rewrites the button and panel positions, so the values
					// computed above in this call are not used afterwards.
					m_PlaceOrientation = ENUM_ShowInfoPlaceOrientation.Down;
					SetMainPos();
					SetShowInfoPos(false);
					ProcessDragContent();
				}
				break;
			case ENUM_ShowInfoPlaceOrientation.Right:
				if(l_RefX > 1024){
					m_PlaceOrientation = ENUM_ShowInfoPlaceOrientation.Left;
					SetMainPos();
					SetShowInfoPos(false);
					ProcessDragContent();
				}
				break;
			case ENUM_ShowInfoPlaceOrientation.Down:
				if(l_RefY < 0){
					m_PlaceOrientation = ENUM_ShowInfoPlaceOrientation.UP;
					SetMainPos();
					SetShowInfoPos(false);
					ProcessDragContent();
				}
				break;
			case ENUM_ShowInfoPlaceOrientation.Left:
				if(l_X < 0){
					m_PlaceOrientation = ENUM_ShowInfoPlaceOrientation.Right;
					SetMainPos();
					SetShowInfoPos(false);
					ProcessDragContent();
				}
				break;
			// Original never changes side. A panel whose bottom is below 0 gets its bottom edge at
			// the button's y minus half the button extent; otherwise one whose top is above 768
			// gets its top edge at the button's y plus that amount.
			case ENUM_ShowInfoPlaceOrientation.Original:
				if(l_RefY < 0){
					l_Pos.y = m_ButtonShowInfo.transform.localPosition.y;
					l_Pos.y -= l_ShowInfoButtonSpriteSizeY/2;
					l_Pos.y += l_ShowInfoSpriteSizeY/2;
				}
				else if(l_Y > 768){
					l_Pos.y = m_ButtonShowInfo.transform.localPosition.y;
					l_Pos.y += l_ShowInfoButtonSpriteSizeY/2;
					l_Pos.y -= l_ShowInfoSpriteSizeY/2;
				}

				m_ScrollableAreaShowInfo.transform.localPosition = l_Pos;
				break;
			}
		}
		else{
			// Second pass after a flip: UP and Down keep their new place, while Right, Left and
			// Original get the same vertical re-anchoring as Original above.
			switch( m_PlaceOrientation ){
			case ENUM_ShowInfoPlaceOrientation.UP:
				break;
			case ENUM_ShowInfoPlaceOrientation.Down:
				break;
			case ENUM_ShowInfoPlaceOrientation.Right:
			case ENUM_ShowInfoPlaceOrientation.Left:
			case ENUM_ShowInfoPlaceOrientation.Original:
				if(l_RefY < 0){
					l_Pos.y = m_ButtonShowInfo.transform.localPosition.y;
					l_Pos.y -= l_ShowInfoButtonSpriteSizeY/2;
					l_Pos.y += l_ShowInfoSpriteSizeY/2;
				}
				else if(l_Y > 768){
					l_Pos.y = m_ButtonShowInfo.transform.localPosition.y;
					l_Pos.y += l_ShowInfoButtonSpriteSizeY/2;
					l_Pos.y -= l_ShowInfoSpriteSizeY/2;
				}

				m_ScrollableAreaShowInfo.transform.localPosition = l_Pos;
				break;
			}
		}
	}

	/// <summary>
	/// Sits the drag bar on the panel's top edge at the panel's x, then parents the panel under the
	/// bar so that dragging the bar carries the panel along. Example: panel local y 770, panel
	/// height 150 and bar height 20 put the bar at 770 + 75 + 10 = 855.
	/// </summary>
	private void ProcessDragContent(){
		if(m_Sticky){ return; }

		// The panel may still be under the drag bar from an earlier call, so it is moved back
		// under this before its localPosition is read in this menu's space.
		m_ScrollableAreaShowInfo.transform.parent = gameObject.transform;

		float l_ShowInfoSpriteSizeX = m_ScrollableAreaShowInfo.GetComponent<BoxCollider>().size.x;// scale
		float l_ShowInfoSpriteSizeY = m_ScrollableAreaShowInfo.GetComponent<BoxCollider>().size.y;// scale

		float l_DragContentSpriteSizeX = m_DragContent.transform.Find("SlicedSpriteDrag").GetComponent<tk2dSlicedSprite>().dimensions.x;
		float l_DragContentSpriteSizeY = m_DragContent.transform.Find("SlicedSpriteDrag").GetComponent<tk2dSlicedSprite>().dimensions.y;

		Vector3 l_Pos;
		l_Pos = new Vector3();
		l_Pos = m_ScrollableAreaShowInfo.transform.localPosition;
		l_Pos.y += l_ShowInfoSpriteSizeY/2;
		l_Pos.y += l_DragContentSpriteSizeY/2;
		l_Pos.z = m_DragContent.transform.localPosition.z;

		m_DragContent.transform.localPosition = l_Pos;
		m_ScrollableAreaShowInfo.transform.parent = m_DragContent.transform;
	}

	/// <summary>
	/// Looks the GUID up in the role's building data and its unit template by tmpID; a miss in
	/// either shows "Null Data!!". Each line is the l_Style marker, a label, the l_Content marker
	/// and a value, with the lines joined by newlines.
	/// </summary>
	public void SetBuildingData(int GUID){
		if(Project2App.instance == null){ return; }

		S_BuildingData l_BuildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(GUID, out l_BuildingData);
		if(l_BuildingData == null){
			m_TextShowInfo.text = "Null Data!!";
			return;
		}

		S_Unit_Tmp l_Unit_Tmp = GameDataDB.UnitDB.GetData(l_BuildingData.tmpID);
		if(l_Unit_Tmp == null){
			m_TextShowInfo.text = "Null Data!!";
			return;
		}

		string l_Content = "^0";// ^[iStyle][text];
		string l_Style = "^1";// ^[iStyle][text];

		string l_TextShowInfo = 
			l_Style + "iGUID: " + l_Content + l_BuildingData.guid + "\n" +
			l_Style + "iBuildingID: " + l_Content + l_BuildingData.tmpID + "\n" +
			l_Style + "x: " + l_Content + l_BuildingData.x + "\n" +
			l_Style + "y: " + l_Content + l_BuildingData.y + "\n" +
			l_Style + "emType: " + l_Content + l_Unit_Tmp.Type + "\n" +
			l_Style + "tCreateTime: " + l_Content + l_BuildingData.createTime + "\n" +
			l_Style + "iLevel: " + l_Content + l_Unit_Tmp.Level + "\n" +
			l_Style + "emState: " + l_Content + l_BuildingData.state + "\n" +
			l_Style + "tBuffEndTime: " + l_Content + l_BuildingData.buffEndTime;

		// GUID 0 always gets the castle fields, whatever its template type.
		if(l_BuildingData.guid == 0){
			l_TextShowInfo +=
				"\n" +
				l_Style + "spaceExpand_Worker: " + l_Content + l_BuildingData.castle.spaceExpand_Worker + "\n" +
				l_Style + "spaceExpand_Citizen: " + l_Content + l_BuildingData.castle.spaceExpand_Citizen + "\n" +
				l_Style + "spaceExpand_BarrackStarLv: " + l_Content + l_BuildingData.castle.spaceExpand_BarrackStarLv;
		}
		else{
			// Other GUIDs add fields by unit type; types with an empty case add nothing more.
			switch(l_Unit_Tmp.Type){
			case ENUM_UnitType.ENUM_UnitType_NULL:
				break;
			case ENUM_UnitType.ENUM_UnitType_Landform:
				break;
			case ENUM_UnitType.ENUM_UnitType_Road:
				break;
			case ENUM_UnitType.ENUM_UnitType_Castle:
				l_TextShowInfo +=
					"\n" +
					l_Style + "spaceExpand_Worker: " + l_Content + l_BuildingData.castle.spaceExpand_Worker + "\n" +
					l_Style + "spaceExpand_Citizen: " + l_Content + l_BuildingData.castle.spaceExpand_Citizen + "\n" +
					l_Style + "spaceExpand_BarrackStarLv: " + l_Content + l_BuildingData.castle.spaceExpand_BarrackStarLv;
				break;
			case ENUM_UnitType.ENUM_UnitType_Deco:
				break;
			case ENUM_UnitType.ENUM_UnitType_Tower:
				break;
			case ENUM_UnitType.ENUM_UnitType_Bunker:
				// Exactly three slots of each array are printed, so citizenGUID and defPosIndex
				// need at least three elements.
				for(int i = 0; i < 3; ++i){
					l_TextShowInfo +=
						"\n" +
						l_Style + "citizenGUID[" + i.ToString() + "]: " + l_Content + l_BuildingData.bunker.citizenGUID[i];
				}
				for(int i = 0; i < 3; ++i){
					l_TextShowInfo +=
						"\n" +
						l_Style + "defPosIndex[" + i.ToString() + "]: " + l_Content + l_BuildingData.bunker.defPosIndex[i];
				}
				break;
			case ENUM_UnitType.ENUM_UnitType_Gold:
			case ENUM_UnitType.ENUM_UnitType_SP:
				// Gold and SP share this branch; business.citizenGUID needs at least three
				// elements.
				for(int i = 0; i < 3; ++i){
					l_TextShowInfo +=
						"\n" +
						l_Style + "iCitizenGUID[" + i.ToString() + "]: " + l_Content + l_BuildingData.business.citizenGUID[i];
				}
				l_TextShowInfo +=
					"\n" +
					l_Style + "tStartTime: " + l_Content + l_BuildingData.business.startTime;
				break;
			}
		}

		m_TextShowInfo.text = l_TextShowInfo;
		float l_Value = m_ScrollableAreaShowInfo.Value;
	}

	/// <summary>
	/// Needs both the stored citizen entry and the temporary entry under the same GUID; a miss in
	/// either shows "Null Data!!". The stats come from the final attributes, and double newlines
	/// split them into groups.
	/// </summary>
	public void SetCitizenData(int GUID){
		if(Project2App.instance == null){ return; }

		S_CitizenData l_CitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(GUID, out l_CitizenData);
		if(l_CitizenData == null){
			m_TextShowInfo.text = "Null Data!!";
			return;
		}

		S_TempCitizenData l_TempCitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue(GUID, out l_TempCitizenData);
		if(l_TempCitizenData == null){
			m_TextShowInfo.text = "Null Data!!";
			return;
		}

		string l_Content = "^0";// ^[iStyle][text];
		string l_Style = "^1";// ^[iStyle][text];
		
		string l_TextShowInfo = 
			l_Style + "guid: " + l_Content + GUID + "\n" +
			l_Style + "citizenID: " + l_Content + l_CitizenData.tmpID + "\n" +
			l_Style + "normalLV: " + l_Content + l_CitizenData.normalLV + "\n" +
			l_Style + "exp: " + l_Content + l_CitizenData.exp + "\n" +
			l_Style + "bunkerGUID: " + l_Content + l_CitizenData.bunkerGUID + "\n" +
			l_Style + "bizGUID: " + l_Content + l_CitizenData.bizGUID + "\n\n" +
			l_Style + "hp: " + l_Content + l_TempCitizenData.hp + "\n" +
			l_Style + "maxHP: " + l_Content + l_TempCitizenData.citizenAttr.final.maxHP + "\n" +
			l_Style + "attack: " + l_Content + l_TempCitizenData.citizenAttr.final.attack + "\n" +
			l_Style + "defense: " + l_Content + l_TempCitizenData.citizenAttr.final.defense + "\n\n" +
			l_Style + "physicalAtk_Per: " + l_Content + l_TempCitizenData.citizenAttr.final.physicalAtk_Per + "\n" +
			l_Style + "magicAtk_Per: " + l_Content + l_TempCitizenData.citizenAttr.final.magicAtk_Per + "\n" +
			l_Style + "groundAtk_Per: " + l_Content + l_TempCitizenData.citizenAttr.final.groundAtk_Per + "\n" +
			l_Style + "airAtk_Per: " + l_Content + l_TempCitizenData.citizenAttr.final.airAtk_Per + "\n\n" +
			l_Style + "physicalDef_Per: " + l_Content + l_TempCitizenData.citizenAttr.final.physicalDef_Per + "\n" +
			l_Style + "magicDef_Per: " + l_Content + l_TempCitizenData.citizenAttr.final.magicDef_Per + "\n" +
			l_Style + "groundDef_Per: " + l_Content + l_TempCitizenData.citizenAttr.final.groundDef_Per + "\n" +
			l_Style + "airDef_Per: " + l_Content + l_TempCitizenData.citizenAttr.final.airDef_Per + "\n\n" +
			l_Style + "attackSpeed: " + l_Content + l_TempCitizenData.citizenAttr.final.attackSpeed + "\n" +
			l_Style + "moveSpeed: " + l_Content + l_TempCitizenData.citizenAttr.final.moveSpeed + "\n" +
			l_Style + "sightRange: " + l_Content + l_TempCitizenData.citizenAttr.final.sightRange + "\n" +
			l_Style + "attackRange: " + l_Content + l_TempCitizenData.citizenAttr.final.attackRange + "\n\n" +
			l_Style + "gold: " + l_Content + l_TempCitizenData.citizenAttr.final.gold + "\n" +
			l_Style + "sp: " + l_Content + l_TempCitizenData.citizenAttr.final.sp;

		m_TextShowInfo.text = l_TextShowInfo;
		float l_Value = m_ScrollableAreaShowInfo.Value;
	}
	#endregion // Method

	#region Event & Delegate
	/// <summary>
	/// Shows or hides the drag bar, and with it the panel once ProcessDragContent has parented the
	/// panel under the bar.
	/// </summary>
	private void OnShowButtonClick(tk2dUIItem clickedUIItem) {
		SetDragContentVisible(!m_DragContent.gameObject.activeSelf);
	}

	/// <summary>
	/// m_Sticky follows the toggle's new state and takes effect at the next Close or SetPos.
	/// </summary>
	private void OnStickyToggleButtonToggle(tk2dUIToggleButton toggledUIToggleButton) {
		if(toggledUIToggleButton.IsOn){
			m_Sticky = true;
		}
		else{
			m_Sticky = false;
		}
	}
	#endregion // Event & Delegate
}
