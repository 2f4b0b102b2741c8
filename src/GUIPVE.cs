/*
 * Drives the PVE stage-selection menu. A horizontally scrolling list of regions ("colleges") sits
 * at the top, a set of ball buttons for the selected region's stages sits below it, and a confirm
 * box lets the player attack or preview a stage. Stage templates come from GameDataDB.PveDB, where
 * GUID / 10 gives the region and GUID % 10 the stage's place within it; the static
 * m_NowCollegeIndex holds the region whose balls are shown and carries over between opens. Region
 * clicks, dial-area swipes and the all-clear effect all go through SetSelectSlotIDByKey to move
 * the list highlight and through CreateAllSlot to rebuild the balls. A ball click fills and opens
 * the confirm box, whose buttons check fight conditions, gold and resource space before calling
 * JsonSlot_Pve.StartPveGame; Awake must build the list and region data before Open refreshes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Holoville.HOTween;
using UnityEngine;

[PrefabAttribute("Prefabs/HUD/Menu/PVEMenu")]
public class GUIPVE : Singleton<GUIPVE>
{
	[Serializable]
	public class MyDynamicListController : DynamicListController
	{
		/// <summary>
		/// One wrapper per pooled row object, created in CreateListGraphics; rows are found again
		/// by transform or GUID, so this order is not tied to display indexes.
		/// </summary>
		public List<cUI_PVECollegeSlot> m_SlotList = new List<cUI_PVECollegeSlot>();

	/// <summary>
	/// RefreshCollegeAll assigns the menu's m_CollectPveTemplate list object itself here, so
	/// recollecting templates changes what this list shows without reassigning it.
	/// </summary>
	public List<S_Pve_Tmp> m_DisplayData = new List<S_Pve_Tmp>();

	public int m_NowClickID
	{
		get; private set;
	}

	public int m_NowClickCollegeIndex
	{
		get; private set;
	}

	/// <summary>
	/// Starts with row 0 clicked and no region (-1) until InitCollegeIndex or a selection derives
	/// one.
	/// </summary>
	public MyDynamicListController()
	{
	m_NowClickID = 0;
	m_NowClickCollegeIndex = -1;
}

/// <summary>
/// Ignores negative IDs; the upper range is left to callers, and InitCollegeIndex and
/// RefreshSelectContent wrap an index past the end back to 0.
/// </summary>
public void SetNowClickID(int ClickID)
{
	if (ClickID<0)
	{
	return;
}

m_NowClickID = ClickID;
}

/// <summary>
/// Derives the region from the clicked row: with row 2 holding GUID 20, m_NowClickCollegeIndex
/// becomes 2. An out-of-range row falls back to 0; an empty list or a null entry leaves the index
/// unchanged.
/// </summary>
public void InitCollegeIndex()
{
	if (m_DisplayData == null || m_DisplayData.Count == 0)
	{
	return;
}
if (m_NowClickID >= m_DisplayData.Count)
{
m_NowClickID = 0;
}
S_Pve_Tmp S_Pve_Tmp=m_DisplayData[m_NowClickID];
if (S_Pve_Tmp==null)
{
return;
}
m_NowClickCollegeIndex = S_Pve_Tmp.GUID / 10;
}

public override int GetDisplayDataCount()
{
	return m_DisplayData.Count;
}

/// <summary>
/// Wraps every unused pooled row from the base class and hooks both its body click and its
/// raise-difficulty button; this must run before rows are customized, or CustomizeListObject finds
/// no wrapper and skips the row.
/// </summary>
public override void CreateListGraphics()
{
	base.CreateListGraphics();
	int num=0;
	foreach (Transform current in this.m_UnusedContentItems)
	{
	cUI_PVECollegeSlot cUI_PVECollegeSlot=new cUI_PVECollegeSlot();
	cUI_PVECollegeSlot.Init(current.gameObject);
	cUI_PVECollegeSlot.m_Base.OnClickUIItem+=new Action<tk2dUIItem>(this.OnSlotButtonClick);
	cUI_PVECollegeSlot.m_EnhanceDifficultyButton.OnClickUIItem+=new Action<tk2dUIItem>(this.OnSlotEnhanceDifficultyButtonClick);
	this.m_SlotList.Add(cUI_PVECollegeSlot);
	num++;
}
}

/// <summary>
/// Called by the base list when a pooled row is bound to display item itemId; the wrapper is looked
/// up by transform because pooled rows are reused for different items as the list scrolls. The
/// highlight is cleared first and set only for the clicked row, so a reused row does not keep an
/// old highlight.
/// </summary>
protected override void CustomizeListObject(Transform contentRoot, int itemId)
{
base.CustomizeListObject(contentRoot, itemId);
int num=this.m_SlotList.FindIndex((cUI_PVECollegeSlot r) => r.m_Base.transform.Equals(contentRoot));
if (num < 0)
{
return;
}
this.m_SlotList[num].SetData(this.m_DisplayData[itemId]);
this.m_SlotList[num].m_SelectContent.SetActive(false);
if (this.m_NowClickID != -1 && itemId == this.m_NowClickID)
{
this.m_SlotList[num].m_SelectContent.SetActive(true);
}
}

/// <summary>
/// Blanks the wrapper of a row the base list releases; rows without a wrapper are ignored.
/// </summary>
protected override void ClearListObject(Transform contentRoot)
{
base.ClearListObject(contentRoot);
int num=this.m_SlotList.FindIndex((cUI_PVECollegeSlot r) => r.m_Base.transform.Equals(contentRoot));
if (num < 0)
{
return;
}
this.m_SlotList[num].SetEmpty();
}

/// <summary>
/// Moves the selection mark to the clicked row and scrolls it into view. If no visible row holds
/// the clicked GUID, the list is scrolled to the row and regenerated, then searched again; only if
/// it is still missing is an editor error logged and nothing selected.
/// </summary>
private void RefreshSelectContent()
{
	if (m_DisplayData == null || m_DisplayData.Count == 0)
	{
	return;
}
if (m_NowClickID >= m_DisplayData.Count)
{
m_NowClickID = 0;
}
S_Pve_Tmp S_Pve_Tmp=m_DisplayData[m_NowClickID];
if (S_Pve_Tmp==null)
{
return;
}
int num=m_SlotList.FindIndex((cUI_PVECollegeSlot r) => r.m_GUID.Equals(S_Pve_Tmp.GUID));
if (num < 0 || num >= m_SlotList.Count)
{
ScrollToIndex(m_NowClickID);
UpdateListGraphics();
num = m_SlotList.FindIndex((cUI_PVECollegeSlot r) => r.m_GUID.Equals(S_Pve_Tmp.GUID));
if (num < 0 || num >= m_SlotList.Count)
{
MinoLinUtility.DebugErrorLogForUnityEditor("取不到 SlotID");
return;
}
}
using (List<cUI_PVECollegeSlot>.Enumerator enumerator=this.m_SlotList.GetEnumerator())
{
while (enumerator.MoveNext())
{
cUI_PVECollegeSlot current=enumerator.Current;
current.SetSelected(false);
}
}
this.m_SlotList[num].SetSelected(true);
// Both boxes come from BoxColliders; the slot's corners are moved to the scroll area's min z so
// Bounds.Contains compares only x and y, and a row sticking out on either side triggers a scroll.
Bounds bounds=m_ScrollableArea.gameObject.GetComponent<BoxCollider>().bounds;
Bounds bounds2=m_SlotList[num].m_Base.gameObject.GetComponent<BoxCollider>().bounds;
Vector3 min=bounds2.min;
Vector3 max=bounds2.max;
Vector3 min2=bounds.min;
min.z = (max.z = min2.z);
if (!bounds.Contains(min) || !bounds.Contains(max))
{
ScrollToIndex(m_NowClickID);
}
}

/// <summary>
/// Key is a position in m_DisplayData; the callers in this class pass a college index here. An
/// out-of-range key is ignored, otherwise the row, its region and the highlight are updated
/// together.
/// </summary>
public void SetSelectSlotIDByKey(int Key)
{
	if (Key<0 || Key >= this.m_DisplayData.Count)
	{
	return;
}
if (m_DisplayData.Count <= 0)
{
return;
}
SetNowClickID(Key);
S_Pve_Tmp S_Pve_Tmp=m_DisplayData[Key];
if (S_Pve_Tmp==null)
{
return;
}
m_NowClickCollegeIndex = S_Pve_Tmp.GUID / 10;
RefreshSelectContent();
}

/// <summary>
/// Finds which cached row contains the clicked item and turns that position into a data index by
/// adding m_FirstCachedItem; e.g. the third cached row with first cached item 4 gives index 6.
/// Closed stages stop here, after m_NowClickID has already been updated.
/// </summary>
private void OnSlotButtonClick(tk2dUIItem uiItem)
{
	int num=0;
	int num2=-1;
	using (List<Transform>.Enumerator enumerator=this.m_CachedContentItems.GetEnumerator())
	{
	while (enumerator.MoveNext())
	{
	Transform current=enumerator.Current;
	if (uiItem.transform.IsChildOf(current))
	{
	num2 = num;
	break;
}
num++;
}
}
this.m_NowClickID = this.m_FirstCachedItem+num2;
if (m_NowClickID<0 || this.m_NowClickID >= this.m_DisplayData.Count)
{
return;
}
S_Pve_Tmp S_Pve_Tmp=m_DisplayData[m_NowClickID];
if (S_Pve_Tmp==null)
{
return;
}
bool flag=GUIPVE.IsStageOpen(S_Pve_Tmp);
if (!flag)
{
return;
}
int num3=S_Pve_Tmp.GUID / 10;
// Direction for the ball animation: moving to a lower region animates left to right, anything else
// right to left. Example: going from region 3 to region 1 gives false.
bool bRightToLeft=true;
if (num3 < m_NowClickCollegeIndex)
{
bRightToLeft = false;
}
m_NowClickCollegeIndex = num3;
RefreshSelectContent();
// CreateAllSlot returns at once when this region is already shown, so clicking the current region
// only moves the highlight.
Singleton<GUIPVE>.instance.CreateAllSlot(m_NowClickCollegeIndex, false, bRightToLeft);
}

/// <summary>
/// Same row lookup as the body click but without the open-stage check, so the difficulty box can be
/// offered for any row.
/// </summary>
private void OnSlotEnhanceDifficultyButtonClick(tk2dUIItem uiItem)
{
	int num=0;
	int num2=-1;
	using (List<Transform>.Enumerator enumerator=this.m_CachedContentItems.GetEnumerator())
	{
	while (enumerator.MoveNext())
	{
	Transform current=enumerator.Current;
	if (uiItem.transform.IsChildOf(current))
	{
	num2 = num;
	break;
}
num++;
}
}
this.m_NowClickID = this.m_FirstCachedItem+num2;
if (m_NowClickID<0 || this.m_NowClickID >= this.m_DisplayData.Count)
{
return;
}
S_Pve_Tmp S_Pve_Tmp=m_DisplayData[m_NowClickID];
if (S_Pve_Tmp==null)
{
return;
}
int num3=S_Pve_Tmp.GUID / 10;
bool bRightToLeft=true;
if (num3 < m_NowClickCollegeIndex)
{
bRightToLeft = false;
}
m_NowClickCollegeIndex = num3;
RefreshSelectContent();
// ShowUpgradeDifficulityLVMessageBox reads GUIPVE.m_NowCollegeIndex, so when another region was
// clicked CreateAllSlot must run first to make that region current before the box is built.
if (GUIPVE.m_NowCollegeIndex == this.m_NowClickCollegeIndex)
{
Singleton<GUIPVE>.instance.ShowUpgradeDifficulityLVMessageBox(S_Pve_Tmp.Name_CH);
}
else
{
Singleton<GUIPVE>.instance.CreateAllSlot(m_NowClickCollegeIndex, false, bRightToLeft);
Singleton<GUIPVE>.instance.ShowUpgradeDifficulityLVMessageBox(S_Pve_Tmp.Name_CH);
}
}
}
/// <summary>
/// Per-region layout: each entry's sprites give the position, scale and sprite of the ball slot at
/// the same index.
/// </summary>
[Serializable]
public class S_RefPosContent
{
	public List<tk2dSprite> m_RefPosList = new List<tk2dSprite>();
}

/// <summary>
/// Matches the literal 8 that CreateAllSlot and UpgradeDifficilitySucceed use as the ball-slot cap
/// per region.
/// </summary>
public const int m_PVE_MAPLEVEL_SHOWMAX = 8;

/// <summary>
/// Same value as the stage CheckCanUsePVP requires to be completed.
/// </summary>
public const int m_PVPENABLE_PVEGUID = 5;

/// <summary>
/// Region whose balls are shown; static so it persists between opens, with -1 meaning none chosen
/// yet.
/// </summary>
public static int m_NowCollegeIndex = -1;

/// <summary>
/// GUID of a stage started while it had no score, or -1; Open compares it with the combat manager's
/// template to decide whether to play the all-clear effect.
/// </summary>
private static int m_NoScorePveGUID = -1;

private S_Pve_Tmp m_NowPveTemplete;

private bool m_OpenByPVP;

public List<string> m_RefCollegeNameList = new List<string>();

public List<GUIPVE.S_RefPosContent> m_RefTypeList = new List<GUIPVE.S_RefPosContent>();

public static bool m_OpenEventMenu;

/// <summary>
/// Star count last shown in the confirm box, or 0 when the stage had no record; Open reads it.
/// </summary>
private static int m_PreviousScore;

public tk2dSprite[] m_StarIcon = new tk2dSprite[3];

public tk2dSprite[] m_StarIcon_Empty = new tk2dSprite[3];

/// <summary>
/// Ball slots of the current region in creation order; CreateAllSlot relies on index i holding the
/// stage with GUID % 10 == i when it selects a slot.
/// </summary>
private List<cUI_PVEBallSlot> m_SlotList = new List<cUI_PVEBallSlot>();

/// <summary>
/// One template per region, namely those with GUID % 10 == 0, in table order.
/// </summary>
public List<S_Pve_Tmp> m_CollectPveTemplate = new List<S_Pve_Tmp>();

/// <summary>
/// Mouse position where a press began inside m_DialArea; swipe distance and direction are measured
/// from here.
/// </summary>
private Vector3 m_TouchStartPos;

private Vector3 m_TouchDirection;

/// <summary>
/// Set when a press starts inside the dial area and cleared on release, so drags that start
/// elsewhere never switch regions.
/// </summary>
private bool m_TouchInDialAreaFlag;

private bool m_DialRolling;

public BoxCollider2D m_DialArea;

public tk2dUIItem m_CloseButton;

public GameObject m_InputMaskCollider;

public tk2dSpriteFromTexture m_BgSprite;

public tk2dSpriteFromTexture m_BgRouteSprite;

public tk2dSprite m_BgRouteSpriteColor;

public GameObject m_BgRouteEffect;

private DG.Tweening.Tween m_BgRouteFadeTween;

public tk2dSlicedSprite m_Title1Sprite;

public tk2dCameraAnchor m_CameraAnchorUpperLeft;

public TextMesh m_NameText;

public tk2dUIItem m_PVPPointUIItem;

public TMPro.TextMeshPro m_PVPPointText;

public cUI_PvpExpIcon m_PvpPointIcon;

public GUITipSprite m_tipScript;

public GameObject m_CombatProtectContent;

public tk2dSprite m_CombatProtectIcon;

public TMPro.TextMeshPro m_CombatProtectTimeText;

public tk2dCameraAnchor m_CameraAnchorUpperCenter;

public tk2dCameraAnchor m_CameraAnchorUpperRight;

public GameObject m_PropertyContent;

private GUIPropertyContent m_PropContScript;

public tk2dUIItem m_PrayAllButton;

public tk2dUIItem m_ActivityButton;

public TMPro.TextMeshPro m_ActivityText;

public tk2dSprite m_ActivityIcon;

public TMPro.TextMeshPro m_ActivityRemainTime;

public tk2dUIItem m_PVPPVEButton;

public tk2dSprite m_PVPPVESprite;

public TMPro.TextMeshPro m_PVPPVEText;

public tk2dCameraAnchor m_CameraAnchorLowerCenter;

public tk2dCameraAnchor m_CameraAnchorLowerLeft;

public tk2dCameraAnchor m_CameraAnchorLowerRight;

public tk2dCameraAnchor m_CameraAnchorMiddleCenter;

public BoxCollider2D m_AppearRange;

public GameObject m_AttackConfirmBox;

public tk2dUIItem m_BoxCloseButton;

public tk2dUIItem m_BoxOKButton;

public tk2dSlicedSprite m_BoxOKDisableSprite;

public TextMesh m_AttackText;

public TMPro.TextMeshPro m_AttackNeedGoldText;

public tk2dUIItem m_BoxPreviewButton;

public tk2dSlicedSprite m_BoxPreviewDisableSprite;

public TextMesh m_PreviewText;

public TMPro.TextMeshPro m_PercentValue;

public tk2dSprite m_StageSprite;

public SmartTextMesh m_StageNameText;

public TextMesh m_StageDifficultyLvText;

public TMPro.TextMeshPro m_StageGoldNumberText;

public tk2dUIProgressBar m_StageGoldProgressBar;

public TMPro.TextMeshPro m_StageSPNumberText;

public tk2dUIProgressBar m_StageSPProgressBar;

public GUIPVE.MyDynamicListController m_DynamicListController;

/// <summary>
/// Hidden template cloned for each ball; its name is the prefix of every clone name, which
/// OnSlotButtonClick and Update use to recognize balls.
/// </summary>
public tk2dUIItem m_SlotRefObj;

public GameObject m_AllClearEffect;

public tk2dUIItem m_AllClearCollider;

private bool m_CloseBySwitch;

/// <summary>
/// Prepares the region list before anything opens. It collects region button sprite names while the
/// sprite collection has them, stretches the scroll area to screen width, builds the list graphics
/// and fills them. The names run Button_College01, Button_College02 and so on, and collection stops
/// at the first missing one or after ten.
/// </summary>
protected virtual void Awake()
{
	m_StageDifficultyLvText.text = string.Empty;
	m_StageNameText.TheMesh.text = string.Empty;
	for (int i=0; i < 10; i++)
	{
	string text=string.Format("Button_College{0}", (i + 1).ToString().PadLeft(2, '0'));
	if (m_PVPPVESprite.Collection.GetSpriteIdByName(text, -1) == -1)
	{
	break;
}
this.m_RefCollegeNameList.Add(text);
}
BoxCollider component=this.m_DynamicListController.m_ScrollableArea.GetComponent<BoxCollider>();
Vector3 size=component.size;
size.x = SpriteHelper.GetScreenWidthForUI();
component.size = size;
this.m_DynamicListController.m_ScrollableArea.VisibleAreaLength = size.x;
GameObject m_SlotRefObj=this.m_DynamicListController.m_SlotRefObj;
Vector3 localPosition=m_SlotRefObj.transform.localPosition;
// Puts the row template flush with the left screen edge: with a 1136-unit screen and a 200-unit
// row, x = -568 + 100 = -468.
localPosition.x = -SpriteHelper.GetScreenWidthForUI() / 2f + m_SlotRefObj.GetComponent<BoxCollider>().size.x / 2f;
m_SlotRefObj.transform.localPosition = localPosition;
this.m_PropContScript = this.m_PropertyContent.GetComponent<GUIPropertyContent>();
// CreateListGraphics must precede RefreshCollegeAll, which binds data to the rows it wraps.
this.m_DynamicListController.CreateListGraphics();
CollectCollegeList();
RefreshCollegeAll();
// A region still unset or already fully cleared is replaced by the furthest region the player can
// reach.
if (GUIPVE.m_NowCollegeIndex < 0 || CheckIfMapCompleted(GUIPVE.m_NowCollegeIndex))
{
GUIPVE.m_NowCollegeIndex = GetMaxPVEClearGUID() / 10;
}
// Keeps the menu object alive across scene loads.
UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
}

private void SwordFlyInSoundEffect()
{
	Project2App.PlaySoundEffectOneShotByGUID(20012);
}

private void AllClearWordStopSoundEffect()
{
	Project2App.PlaySoundEffectOneShotByGUID(20101);
}

/// <summary>
/// Runs 3.15 s after Open starts the all-clear effect: it moves the list highlight and the balls to
/// the furthest reachable region, then hides the effect and its full-screen blocker.
/// </summary>
private void AllClearEffectEnd()
{
	int maxPVEClearGUID=GetMaxPVEClearGUID();
	int num=maxPVEClearGUID / 10;
	this.m_DynamicListController.SetSelectSlotIDByKey(num);
	CreateAllSlot(num, false, true);
	this.m_AllClearCollider.gameObject.SetActive(false);
	this.m_AllClearEffect.gameObject.SetActive(false);
}

/// <summary>
/// Binds every anchor to the GUI screen camera, wires the buttons, and sizes the input mask,
/// all-clear blocker, dial area and title to the screen. The background textures arrive later
/// through the preload callbacks, and UpdateEventStatus then refreshes once a second for the
/// object's life.
/// </summary>
private void Start()
{
	InitPos();
	Camera screenCamera=Project2App.instance.minoLinSystem.GetGUICamera().ScreenCamera;
	this.m_CameraAnchorUpperLeft.AnchorCamera = screenCamera;
	m_NameText.text = GameDataDB.StrID(4108);
	UpdatePVPScoreNumber(Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp);
	this.m_CombatProtectTimeText.text = "0";
	this.m_CameraAnchorUpperCenter.AnchorCamera = screenCamera;
	this.m_CameraAnchorUpperRight.AnchorCamera = screenCamera;
	this.m_CloseButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnCloseButtonClick);
	this.m_ActivityButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnActivityButtonClick);
	this.m_ActivityText.text = GameDataDB.StrID(4113);
	this.m_PVPPVEButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnPVPPVEButtonClick);
	this.m_PVPPVEText.text = GameDataDB.StrID(4114);
	this.m_CameraAnchorLowerCenter.AnchorCamera = screenCamera;
	this.m_CameraAnchorLowerLeft.AnchorCamera = screenCamera;
	this.m_CameraAnchorLowerRight.AnchorCamera = screenCamera;
	this.m_CameraAnchorMiddleCenter.AnchorCamera = screenCamera;
	this.m_AttackText.text = GameDataDB.StrID(2001);
	this.m_PreviewText.text = GameDataDB.StrID(2009);
	this.m_BoxCloseButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnAttackConfirmBoxCloseButtonClick);
	this.m_BoxOKButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnAttackConfirmBoxOKButtonClick);
	this.m_BoxPreviewButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnAttackConfirmBoxPreviewButtonClick);
	// Full-screen colliders: the input mask catches the taps that hide the tip, and the all-clear
	// collider blocks input during the effect.
	BoxCollider component=this.m_InputMaskCollider.GetComponent<BoxCollider>();
	component.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);
	component = this.m_AllClearCollider.GetComponent<BoxCollider>();
	component.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);
	this.m_DialArea.size = new Vector2(SpriteHelper.GetScreenWidthForUI(), this.m_DialArea.size.y);
	this.m_Title1Sprite.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() * 0.8f, this.m_Title1Sprite.dimensions.y);
	this.m_AttackConfirmBox.SetActive(false);
	this.m_PVPPointUIItem.OnClickUIItem += new Action<tk2dUIItem>(this.OnPVPPointClick);
	this.m_PrayAllButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnUpdatePrayAllButtonClick);
	Project2App.instance.m_TextureManager.DoPreLoadTexture("S_Background_PVE_new2", new BrabeRix.TextureLoaded(this.SetBgTexture));
	Project2App.instance.m_TextureManager.DoPreLoadTexture("S_Background_PVE_Route", new BrabeRix.TextureLoaded(this.SetBgRouteTexture));
	base.InvokeRepeating("UpdateEventStatus", 0f, 1f);
}

/// <summary>
/// Per-frame input. Nothing is handled while a message box, the event menu or the all-clear effect
/// is up. Otherwise taps may close the confirm box or the tip, and horizontal swipes in the dial
/// area switch regions.
/// </summary>
private void Update()
{
	if (Singleton<GUIMessageBox>.instance.gameObject.activeInHierarchy)
	{
	return;
}
if (Singleton<GUIEventMenu>.m_IsAwake && Singleton<GUIEventMenu>.instance.gameObject.activeInHierarchy)
{
return;
}
if (this.m_AllClearEffect.activeInHierarchy)
{
return;
}
if (m_AttackConfirmBox.activeInHierarchy)
{
if (Singleton<GUIItemMallConfirmBox>.instance.gameObject.activeInHierarchy)
{
return;
}
if (Singleton<GUIOKCancelBox>.instance.gameObject.activeInHierarchy)
{
return;
}
if (Singleton<GUIUserGuide>.instance.gameObject.activeInHierarchy)
{
return;
}
// A tap closes the confirm box unless it lands on the box or on a ball, which is recognized by its
// parent's name containing the template's name; a ball tap reopens the box through its own
// handler.
if (Input.GetKeyDown(KeyCode.Mouse0))
{
Ray ray=Project2App.instance.minoLinSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);
RaycastHit raycastHit;
bool flag=true;
if (m_AttackConfirmBox.GetComponent<BoxCollider>().Raycast(ray, out raycastHit, float.PositiveInfinity))
{
flag = false;
}
tk2dUIItem tk2dUIItem=GUIExchangeInfo.RaycastForUIItem();
if (tk2dUIItem!=null)
{
int num=tk2dUIItem.transform.parent.name.IndexOf(this.m_SlotRefObj.name);
if (num >= 0)
{
flag = false;
}
}
if (flag)
{
CloseAttackConfirmBox();
}
}
}
if (this.m_tipScript.GetShow() && Input.GetKeyDown(KeyCode.Mouse0))
{
Ray ray2=Project2App.instance.minoLinSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);
RaycastHit raycastHit2;
if (m_InputMaskCollider.GetComponent<BoxCollider>().Raycast(ray2, out raycastHit2, float.PositiveInfinity))
{
this.m_tipScript.SetHide();
}
}
// A press inside the dial area starts a swipe; the mouse point is converted through the GUI camera
// because the collider lives in that camera's world.
if (Input.GetMouseButtonDown(0) && m_DialArea.OverlapPoint(Project2App.instance.minoLinSystem.GetGUICamera().camera.ScreenToWorldPoint(Input.mousePosition)))
{
this.m_TouchStartPos = Input.mousePosition;
this.m_TouchInDialAreaFlag = true;
}
// While a tween tagged with this object's name plus EnterSlot is running, drag movement is
// ignored.
bool flag2=HOTween.IsTweening(base.gameObject.name + "EnterSlot");
if (Input.GetMouseButton(0) && this.m_TouchInDialAreaFlag && !flag2)
{
// Swipes shorter than TouchFT are ignored. Dragging left moves to the next region, capped at the
// furthest reachable one (GetMaxPVEClearGUID / 10); dragging right moves back, never below 0.
// Example: at region 2 with the furthest also 2, a left drag does nothing.
if (Vector3.Distance(Input.mousePosition, this.m_TouchStartPos) > Project2App.instance.minoLinSystem.TouchFT)
{
this.m_TouchDirection = Input.mousePosition - this.m_TouchStartPos;
if (this.m_TouchDirection.x < 0f)
{
int num2=this.m_DynamicListController.m_NowClickCollegeIndex;
int maxPVEClearGUID=GetMaxPVEClearGUID();
int num3=maxPVEClearGUID / 10;
if (num2 < num3)
{
num2++;
CreateAllSlot(num2, false, true);
this.m_DynamicListController.SetSelectSlotIDByKey(num2);
if (m_AttackConfirmBox.activeInHierarchy)
{
CloseAttackConfirmBox();
}
}
}
else if (this.m_TouchDirection.x > 0f)
{
int num4=this.m_DynamicListController.m_NowClickCollegeIndex;
if (num4 > 0)
{
num4--;
CreateAllSlot(num4, false, false);
this.m_DynamicListController.SetSelectSlotIDByKey(num4);
if (m_AttackConfirmBox.activeInHierarchy)
{
CloseAttackConfirmBox();
}
}
}
}
}
else if (Input.GetMouseButtonUp(0) && this.m_TouchInDialAreaFlag)
{
// Release ends the swipe, so the next drag needs a fresh press inside the dial area.
this.m_TouchInDialAreaFlag = false;
}
}

/// <summary>
/// Scroll events reach the list controller only while the menu is enabled; OnDisable removes the
/// same handler, which works because delegates built from the same target and method compare equal.
/// </summary>
private void OnEnable()
{
	this.m_DynamicListController.m_ScrollableArea.OnScroll += new Action<tk2dUIScrollableArea>(this.m_DynamicListController.OnScroll);
}

private void OnDisable()
{
	this.m_DynamicListController.m_ScrollableArea.OnScroll -= new Action<tk2dUIScrollableArea>(this.m_DynamicListController.OnScroll);
}

/// <summary>
/// Records whether PVP opened this menu; CreateSlot passes the flag to the ball enter animation.
/// </summary>
public void CustomOpen(bool bOpenByPVP)
{
	this.m_OpenByPVP = bOpenByPVP;
	Open();
}

/// <summary>
/// Order matters here: the all-clear check may move m_NowCollegeIndex before OpenRefreshPVEList
/// builds balls for it, and base.Open runs only after the content, music and input locks are set.
/// </summary>
public override void Open()
{
	Project2App.instance.PlayBGMusicByGUID(10020, -1f);
	Project2App.instance.AddShowTranslucentMaskMenuList(base.gameObject);
	Project2App.instance.mapManager.AddLockInputMenuList(base.gameObject);
	// If the last fought stage is the one recorded as unscored, its region becomes current. If
	// that region's offset-7 stage is now completed, the all-clear effect plays, with sounds at
	// 0.1 s and 0.4 s and the cleanup at 3.15 s, and the record is cleared so the effect does not
	// repeat on the next open.
	if (Project2App.instance.combatManager.m_PVETemplete != null && GUIPVE.m_NoScorePveGUID == Project2App.instance.combatManager.m_PVETemplete.GetGUID())
	{
	GUIPVE.m_NowCollegeIndex = GUIPVE.m_NoScorePveGUID / 10;
	if (CheckIfMapCompleted(GUIPVE.m_NowCollegeIndex))
	{
	GUIPVE.m_NoScorePveGUID = -1;
	this.m_AllClearCollider.gameObject.SetActive(true);
	this.m_AllClearEffect.gameObject.SetActive(true);
	base.Invoke("SwordFlyInSoundEffect", 0.1f);
	base.Invoke("AllClearWordStopSoundEffect", 0.4f);
	base.Invoke("AllClearEffectEnd", 3.15f);
}
}
OpenRefreshPVEList();
UpdatePropertyValue();
UpdatePVPScoreNumber(Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp);
HOTween.Play(base.gameObject.name + "SlotMoveToYoyo");
// The protection countdown refreshes each second while open; the IsInvoking check avoids stacking
// repeats on repeated opens, and Close cancels it.
if (!base.IsInvoking("UpdateCombatProtectTime"))
{
base.InvokeRepeating("UpdateCombatProtectTime", 0.0001f, 1f);
}
Project2App.GetGameSystemData().SetLastOpenPVPPVE(ENUM_PVPPVEType.PVE);
Project2App.instance.m_GameDataManager.SaveData();
Singleton<GUIMessageUnderBar>.instance.isEnable = true;
base.Open();
// A pending request in m_OpenEventMenu is consumed here and honoured only if an event is
// available.
if (GUIPVE.m_OpenEventMenu)
{
GUIPVE.m_OpenEventMenu = false;
if (MinoLinUtility.CheckIfEventAvailable())
{
OpenEventMenu();
}
}
UpdateEventStatus();
UpdatePVPButton();
// The guide and the two prompts below are each guarded by a played-record check; the prompts are
// marked played as they are shown.
if (!CheckFirstTimeFinishStageUserGuide() && Project2App.instance.roleSystem.GetRoleData().GetCastleLv() >= 3 && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(39))
{
Singleton<GUIUserGuide>.instance.ShowUserGuide(1100);
}
if (MinoLinUtility.CheckIfStageCompleted(7) && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(42))
{
Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1836));
Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1837));
Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(Project2App.instance.FacebookSys.FBOpenFanPage));
Singleton<GUIOKCancelBox>.instance.OpenEX();
Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(42);
}
else if (MinoLinUtility.CheckIfStageCompleted(17) && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(43))
{
Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1838));
Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1839));
Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(Project2App.instance.RateUs));
Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(43);
Singleton<GUIOKCancelBox>.instance.OpenEX();
}
if (MinoLinUtility.CheckIfStageCompleted(2) && GUIPVE.m_PreviousScore == 0)
{
TapjoyUnity.Tapjoy.ActionComplete("YOUR_TAPJOY_ACTION_ID");
}
UpdatePrayAllButton();
HideBgRoute();
}

/// <summary>
/// Undoes Open: re-enables the close button that CloseEX disables, closes the confirm box,
/// deselects all balls, stops the protection countdown and releases the mask and input lock. The
/// main-state music resumes only when the PVP menu is not active.
/// </summary>
public override void Close()
{
	base.Close();
	this.m_CloseButton.enabled = true;
	CloseAttackConfirmBox();
	HideAllBallSlotArrow(-1);
	HOTween.Pause(base.gameObject.name + "EnterSlotSlotMoveToYoyo");
	if (base.IsInvoking("UpdateCombatProtectTime"))
	{
	base.CancelInvoke("UpdateCombatProtectTime");
}
Project2App.instance.RemoveShowTranslucentMaskMenuList(base.gameObject);
Project2App.instance.mapManager.RemoveLockInputMenuList(base.gameObject);
if (!Singleton<GUIPVP>.instance.gameObject.activeInHierarchy && Project2App.instance.GetCurrentGameState().name == "MainState")
{
Project2App.instance.PlayBGMusicByGUID(10010, -1f);
}
}

public override void CloseEX()
{
	base.CloseEX();
	this.m_CloseButton.enabled = false;
}

/// <summary>
/// Checks, in order, a barrack star level above zero, the stage's open condition and then its open
/// time, each for m_NowPveTemplete. The first failure returns false and, when asked, shows its
/// message. For the barrack case this menu is first added to the barrack menu's wait lists, and the
/// message's OK opens the barrack.
/// </summary>
public bool CheckCanFight(bool bShowMessage)
{
	int barrackNowStarLv=Project2App.instance.roleSystem.GetRoleData().GetBarrackNowStarLv();
	if (barrackNowStarLv <= 0)
	{
	if (bShowMessage)
	{
	Singleton<GUIBarrack>.instance.m_WaitCloseUIList.Add(Singleton<GUIPVE>.instance);
	Singleton<GUIBarrack>.instance.m_WaitOpenUIList.Add(Singleton<GUIPVE>.instance);
	Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(4105), GameDataDB.StrID(4101), ENUM_MessageBoxType.OK, new Action<tk2dUIItem>(Singleton<GUIBarrack>.instance.OnOpenButtonClick));
}
return false;
}
if (!Project2App.instance.roleSystem.GetRoleData().CheckPveOpenCondition(this.m_NowPveTemplete))
{
if (bShowMessage)
{
Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(4102), GameDataDB.StrID(4101), ENUM_MessageBoxType.OK);
}
return false;
}
if (!Project2App.instance.roleSystem.GetRoleData().CheckPveOpenTime(this.m_NowPveTemplete))
{
if (bShowMessage)
{
Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(4103), GameDataDB.StrID(4101), ENUM_MessageBoxType.OK);
}
return false;
}
return true;
}

/// <summary>
/// Shows the shortest remaining event time with a white icon, or hides the time and dims the icon
/// when GetShortestEventRemainTime reports none.
/// </summary>
private void UpdateEventStatus()
{
	string text="";
	if (MinoLinUtility.GetShortestEventRemainTime(ref text))
	{
	this.m_ActivityRemainTime.gameObject.SetActive(true);
	this.m_ActivityRemainTime.text = text;
	this.m_ActivityIcon.color = Color.white;
}
else
{
this.m_ActivityRemainTime.gameObject.SetActive(false);
this.m_ActivityIcon.color = MinoLinUtility.ConvertRGBToColor(95, 90, 85);
}
}

private void UpdatePVPButton()
{
	if (CheckCanUsePVP(false))
	{
	this.m_PVPPVESprite.color = Color.white;
}
else
{
this.m_PVPPVESprite.color = MinoLinUtility.ConvertRGBToColor(85, 120, 145);
}
}

/// <summary>
/// Open means both the open condition and the open time pass; the result is also false when there
/// is no role data.
/// </summary>
public static bool IsStageOpen(S_Pve_Tmp pve_Tmp)
{
	C_RoleDataEx roleData=Project2App.instance.roleSystem.GetRoleData();
	if (roleData==null)
	{
	return false;
}
bool result=true;
if (!roleData.CheckPveOpenCondition(pve_Tmp))
{
result = false;
}
else if (!roleData.CheckPveOpenTime(pve_Tmp))
{
result = false;
}
return result;
}

/// <summary>
/// Walks PveDB from ResetByOrder, so the reset must come first, and keeps only templates whose GUID
/// is a multiple of 10; e.g. GUIDs 10, 11 and 20 keep 10 and 20. The list is cleared first, so
/// calling it again rebuilds the list rather than appending to it.
/// </summary>
public void CollectCollegeList()
{
	this.m_CollectPveTemplate.Clear();
	S_Pve_Tmp item=null;
	int dataSize=GameDataDB.PveDB.GetDataSize();
	GameDataDB.PveDB.ResetByOrder();
	for (int i=0; i < dataSize; i++)
	{
	item = GameDataDB.PveDB.GetDataByOrder();
	if (!(item == null))
	{
	int num=item.GUID % 10;
	if (num == 0)
	{
	this.m_CollectPveTemplate.Add(item);
}
}
}
}

/// <summary>
/// Binds the region list to the collected templates and refreshes its rows before InitCollegeIndex
/// derives the region from the clicked row.
/// </summary>
public void RefreshCollegeAll()
{
	this.m_DynamicListController.m_DisplayData = this.m_CollectPveTemplate;
	this.m_DynamicListController.UpdateListGraphics();
	this.m_DynamicListController.RefreshAllListObject();
	this.m_DynamicListController.InitCollegeIndex();
}

/// <summary>
/// Fills the confirm box for a stage: enabled state, stars, remaining loot, fee and name. Attack
/// and preview are disabled together for a closed stage, and all six star icons are hidden first so
/// only the current score's icons show.
/// </summary>
public void SetAttackConfirmBoxData(S_Pve_Tmp pveTemplete)
{
	if (pveTemplete == null)
	{
	return;
}
bool flag=IsStageOpen(pveTemplete);
this.m_BoxOKButton.enabled = true;
this.m_BoxOKDisableSprite.gameObject.SetActive(false);
this.m_BoxPreviewButton.enabled = true;
this.m_BoxPreviewDisableSprite.gameObject.SetActive(false);
if (!flag)
{
this.m_BoxOKButton.enabled = false;
this.m_BoxOKDisableSprite.gameObject.SetActive(true);
this.m_BoxPreviewButton.enabled = false;
this.m_BoxPreviewDisableSprite.gameObject.SetActive(true);
}
for (int i=0; i < 3; i++)
{
this.m_StarIcon[i].gameObject.SetActive(false);
this.m_StarIcon_Empty[i].gameObject.SetActive(false);
}
// The portrait name uses the clicked region plus one, e.g. region 0 gives Head_Pve1.
this.m_StageSprite.SetSprite(string.Format("Head_Pve{0}", Singleton<GUIPVE>.instance.m_DynamicListController.m_NowClickCollegeIndex + 1));
int num=Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_Gold(pveTemplete, pveTemplete.GetGUID());
int num2=Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_SP(pveTemplete, pveTemplete.GetGUID());
S_PveLevelData s_PveLevelData=null;
Project2App.instance.roleSystem.GetRoleData().pveLevelData.TryGetValue(pveTemplete.GUID, out s_PveLevelData);
if (s_PveLevelData!=null)
{
// The score is clamped to 0..3, since the star loop indexes arrays of length 3.
int num3=Mathf.Min(s_PveLevelData.score, 3);
num3 = Mathf.Max(0, num3);
GUIPVE.m_PreviousScore = num3;
for (int j=0; j < num3; j++)
{
this.m_StarIcon[j].gameObject.SetActive(true);
}
// Remaining slots show empty stars: with a score of 2, stars 0 and 1 are filled and slot 2 is
// empty.
for (int k=num3; k < this.m_StarIcon.Length; k++)
{
this.m_StarIcon_Empty[k].gameObject.SetActive(true);
}
switch (num3)
{
case 0:
this.m_PercentValue.text = "0%";
break;
case 1:
this.m_PercentValue.text = "50%";
break;
case 2:
this.m_PercentValue.text = "75%";
break;
case 3:
this.m_PercentValue.text = "100%";
break;
}
// Shown loot is what is left to earn: a 1,000 gold cap with 400 already taken shows 600, and the
// value never goes below 0.
num -= s_PveLevelData.gotGold;
num = Mathf.Max(num, 0);
num2 -= s_PveLevelData.gotSP;
num2 = Mathf.Max(num2, 0);
}
else
{
for (int l=0; l < 3; l++)
{
this.m_StarIcon_Empty[l].gameObject.SetActive(true);
}
this.m_PercentValue.text = "0%";
GUIPVE.m_PreviousScore = 0;
}
// A fee of zero or less shows a fixed string instead of a number.
int num4=CombatManager.CalPrepareCombatFee(true);
if (num4 <= 0)
{
this.m_AttackNeedGoldText.text = GameDataDB.StrID(183);
}
else
{
this.m_AttackNeedGoldText.text = string.Format("{0:N0}", num4);
}
TMPro.VertexGradient colorGradient=this.m_AttackNeedGoldText.colorGradient;
// The fee text turns to a red gradient when the player's gold is below the fee, otherwise it uses
// a grey-white one.
if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold < CombatManager.CalPrepareCombatFee(true))
{
colorGradient.topLeft = new Color32(254, 61, 29, 255);
colorGradient.topRight = new Color32(254, 61, 29, 255);
colorGradient.bottomLeft = new Color32(208, 25, 5, 255);
colorGradient.bottomRight = new Color32(208, 25, 5, 255);
this.m_AttackNeedGoldText.colorGradient = colorGradient;
}
else
{
colorGradient.topLeft = new Color32(234, 234, 234, 255);
colorGradient.topRight = new Color32(255, 255, 255, 255);
colorGradient.bottomLeft = new Color32(157, 157, 157, 255);
colorGradient.bottomRight = new Color32(158, 158, 158, 255);
this.m_AttackNeedGoldText.colorGradient = colorGradient;
}
string text=string.Empty;
// The displayed name depends on the difficulty level of the current region, read through its first
// GUID (region 3 gives 30). The level cycles through however many of the three names are filled:
// level 4 with three names gives 4 % 3 = 1, so Name_CH2 is shown.
int num5=GUIPVE.m_NowCollegeIndex * 10;
int pveHardLv=Project2App.instance.roleSystem.GetRoleData().GetPveHardLv(num5);
int num6=0;
if (!string.IsNullOrEmpty(pveTemplete.Name_CH))
{
num6++;
}
if (!string.IsNullOrEmpty(pveTemplete.Name_CH2))
{
num6++;
}
if (!string.IsNullOrEmpty(pveTemplete.Name_CH3))
{
num6++;
}
int num7=pveHardLv % num6;
switch (num7)
{
case 0:
text = pveTemplete.Name_CH;
break;
case 1:
text = pveTemplete.Name_CH2;
break;
case 2:
text = pveTemplete.Name_CH3;
break;
}
string text2=text;
// Everything from the first @ onward is dropped from the shown name, e.g. A@B shows A.
int num8=text.IndexOf("@");
if (num8 >= 0)
{
text2 = text.Substring(0, num8);
}
this.m_StageNameText.UnwrappedText = text2;
this.m_StageNameText.NeedsLayout = true;
this.m_StageGoldNumberText.text = string.Format("{0:N0}", num);
// The bars show remaining loot as a fraction of the stage's full bonus: 600 of 1,000 gives 0.6.
this.m_StageGoldProgressBar.Value = (float)num / (float)pveTemplete.GoldBonus_All;
this.m_StageSPNumberText.text = string.Format("{0:N0}", num2);
this.m_StageSPProgressBar.Value = (float)num2 / (float)pveTemplete.SPBonus_All;
}

public void OpenAttackConfirmBox()
{
	this.m_AttackConfirmBox.SetActive(true);
}

/// <summary>
/// Closing also deselects every ball, since -1 matches no index.
/// </summary>
public void CloseAttackConfirmBox()
{
	this.m_AttackConfirmBox.SetActive(false);
	HideAllBallSlotArrow(-1);
}

/// <summary>
/// Finds the furthest stage GUID the player can reach. First, num becomes the key of the last
/// record, in dictionary enumeration order, that has a score or lies beyond region 0. Then one pass
/// over PveDB in table order moves num to any open stage whose Cond1 or Cond2 equals it, so chained
/// prerequisites carry it forward, e.g. 12 to 13 to 14. Callers divide the result by 10 to get a
/// region; with no role data it returns 0.
/// </summary>
public int GetMaxPVEClearGUID()
{
	int num=0;
	C_RoleDataEx roleData=Project2App.instance.roleSystem.GetRoleData();
	if (roleData==null)
	{
	return num;
}
using (Dictionary<int, S_PveLevelData>.Enumerator enumerator=Project2App.instance.roleSystem.GetRoleData().pveLevelData.GetEnumerator())
{
while (enumerator.MoveNext())
{
KeyValuePair<int, S_PveLevelData> pPveLevelData=enumerator.Current;
int num2=pPveLevelData.Key / 10;
int num3=Project2App.instance.roleSystem.GetRoleData().pveData.hardLv[num2];
if (pPveLevelData.Value.score > 0 || num2 > 0)
{
num = Project2App.instance.roleSystem.GetRoleData().pveLevelData.FirstOrDefault((KeyValuePair<int, S_PveLevelData> x) => x.Value == pPveLevelData.Value).Key;
}
}
}
S_Pve_Tmp S_Pve_Tmp=null;
int dataSize=GameDataDB.PveDB.GetDataSize();
GameDataDB.PveDB.ResetByOrder();
for (int i=0; i < dataSize; i++)
{
S_Pve_Tmp=GameDataDB.PveDB.GetDataByOrder();
if (!(S_Pve_Tmp == null))
{
bool flag=roleData.CheckPveOpenCondition(S_Pve_Tmp) && roleData.CheckPveOpenTime(S_Pve_Tmp);
if (flag)
{
if (S_Pve_Tmp.Cond1 == num || S_Pve_Tmp.Cond2 == num)
{
num = S_Pve_Tmp.GetGUID();
}
}
}
}
return num;
}

/// <summary>
/// Records the current stage as unscored when it has no level record or a score of 0 or less;
/// otherwise the previous value of m_NoScorePveGUID is kept.
/// </summary>
private void SetNoScorePveGUID()
{
	S_PveLevelData s_PveLevelData=null;
	Project2App.instance.roleSystem.GetRoleData().pveLevelData.TryGetValue(this.m_NowPveTemplete.GUID, out s_PveLevelData);
	if (s_PveLevelData!=null)
	{
	if (s_PveLevelData.score <= 0)
	{
	GUIPVE.m_NoScorePveGUID = this.m_NowPveTemplete.GUID;
}
}
else
{
GUIPVE.m_NoScorePveGUID = this.m_NowPveTemplete.GUID;
}
}

/// <summary>
/// A region counts as completed when its stage at offset 7 is cleared: region 2 checks stage 27. -1
/// counts as completed, so Awake replaces it.
/// </summary>
private bool CheckIfMapCompleted(int mapIndex)
{
	bool result=true;
	if (mapIndex != -1)
	{
	int num=mapIndex * 10;
	num += 7;
	if (!MinoLinUtility.CheckIfStageCompleted(num))
	{
	result = false;
}
}
return result;
}

public void OpenRefreshPVEList()
{
	// The menu outlives battles, so the regions' raise-difficulty buttons are laid out again on open.
	this.m_DynamicListController.RefreshAllListObject();
	// The list highlight and the balls both follow the stored region; passing true as bOpen forces
	// a rebuild even when the region is unchanged.
	this.m_DynamicListController.SetSelectSlotIDByKey(GUIPVE.m_NowCollegeIndex);
	CreateAllSlot(GUIPVE.m_NowCollegeIndex, true, true);
}

/// <summary>
/// Rebuilds the ball slots for a region. With bOpen the old balls are destroyed outright; otherwise
/// they play an exit animation, the route background is hidden, and the call is skipped when the
/// region is already shown. Stages are then created in table order from GUID 10*collegeIndex up to
/// 10*collegeIndex + 10, with at most 8 created.
/// </summary>
public void CreateAllSlot(int collegeIndex, bool bOpen, bool bRightToLeft)
{
	if (!bOpen && GUIPVE.m_NowCollegeIndex==collegeIndex)
	{
	return;
}
Project2App.PlaySoundEffectDelayedByGUID(20007);
GUIPVE.m_NowCollegeIndex = collegeIndex;
if (bOpen)
{
using (List<cUI_PVEBallSlot>.Enumerator enumerator=this.m_SlotList.GetEnumerator())
{
	while (enumerator.MoveNext())
	{
	cUI_PVEBallSlot current=enumerator.Current;
	UnityEngine.Object.Destroy(current.m_Base.gameObject);
}
}
}
else
{
using (List<cUI_PVEBallSlot>.Enumerator enumerator=this.m_SlotList.GetEnumerator())
{
	while (enumerator.MoveNext())
	{
	cUI_PVEBallSlot current=enumerator.Current;
	HOTween.Kill(current.m_Base.transform);
	GUIPVP.ExitSlot(current, base.gameObject.name + "ExitSlot", bRightToLeft);
}
}
HideBgRoute();
}
this.m_SlotList.Clear();
int num=0;
int num2=10 * collegeIndex;
int num3=num2 + 10;
S_Pve_Tmp data=GameDataDB.PveDB.GetData(num2);
if (data == null)
{
return;
}
int num4=data.GUID / 10;
// The layout is picked by region, falling back to layout 0 for regions beyond m_RefTypeList.
if (num4 >= this.m_RefTypeList.Count)
{
num4 = 0;
}
GUIPVE.S_RefPosContent s_RefPosContent=this.m_RefTypeList[num4];
if (s_RefPosContent == null)
{
return;
}
S_Pve_Tmp item=null;
int dataSize=GameDataDB.PveDB.GetDataSize();
GameDataDB.PveDB.ResetByOrder();
int num5=-1;
for (int i=0; i < dataSize; i++)
{
if (num >= 8)
{
break;
}
item = GameDataDB.PveDB.GetDataByOrder();
if (!(item == null))
{
if (item.GUID >= num2)
{
if (item.GUID > num3)
{
break;
}
CreateSlot(item, s_RefPosContent, bRightToLeft, bOpen);
// The last open, unscored stage in this region is remembered and selected after the loop, using
// GUID % 10 as its slot index; e.g. stage 23 selects m_SlotList[3].
if (IsStageOpen(item) && CheckIfStageNewOpen(item.GetGUID()))
{
num5 = item.GetGUID() % 10;
}
num++;
}
}
}
if (num5 >= 0)
{
this.m_SlotList[num5].SetSelected(true);
}
}

/// <summary>
/// Hides the route picture and effect and stops its fade, so a later ShowBgRoute starts again from
/// transparent.
/// </summary>
private void HideBgRoute()
{
	this.m_BgRouteSprite.gameObject.SetActive(false);
	this.m_BgRouteEffect.SetActive(false);
	if (this.m_BgRouteFadeTween != null)
	{
	this.m_BgRouteFadeTween.Kill(false);
}
}

/// <summary>
/// Fades the route in from alpha 0 to 1 over 0.5 s with DOTween; a route that is already visible is
/// left alone, so its fade is not restarted.
/// </summary>
public void ShowBgRoute()
{
	if (this.m_BgRouteSprite.gameObject.activeInHierarchy)
	{
	return;
}
this.m_BgRouteSprite.gameObject.SetActive(true);
this.m_BgRouteEffect.SetActive(true);
this.m_BgRouteSpriteColor.color = new Color(1f, 1f, 1f, 0f);
this.m_BgRouteFadeTween = DG.Tweening.DOTween.To(() => this.m_BgRouteSpriteColor.color, delegate(Color x)
{
this.m_BgRouteSpriteColor.color = x;
}
, new Color(1f, 1f, 1f, 1f), 0.5f);
}

/// <summary>
/// Plays the first first-time-finish guide whose stage is completed and which
/// PlayByTypeAndCondition accepts; true means one was played, and Open then holds back its other
/// guide.
/// </summary>
private bool CheckFirstTimeFinishStageUserGuide()
{
	List<UserGuideRecord> recordByType=Singleton<GUIUserGuide>.instance.GetRecordByType(ENUM_UserGuideType.FirstTimeFinishStage);
	foreach (UserGuideRecord current in recordByType)
	{
	if (MinoLinUtility.CheckIfStageCompleted(current.cond))
	{
	bool flag=Singleton<GUIUserGuide>.instance.PlayByTypeAndCondition(ENUM_UserGuideType.FirstTimeFinishStage, current.cond);
	if (flag)
	{
	return true;
}
}
}
return false;
}

/// <summary>
/// A stage counts as new when it has no record yet or a score of 0 or less.
/// </summary>
private bool CheckIfStageNewOpen(int stageGUID)
{
	S_PveLevelData s_PveLevelData=null;
	Project2App.instance.roleSystem.GetRoleData().pveLevelData.TryGetValue(stageGUID, out s_PveLevelData);
	if (s_PveLevelData==null)
	{
	return true;
}
if (s_PveLevelData.score <= 0)
{
return true;
}
return false;
}

/// <summary>
/// Clones the hidden template into the same parent and places it at the layout entry for the next
/// free index, so the n-th created slot uses m_RefPosList[n]; the layout therefore needs at least
/// as many entries as slots created. The clone's name is the template name plus the GUID, which
/// OnSlotButtonClick strips back off.
/// </summary>
public void CreateSlot(S_Pve_Tmp pveTemplete, GUIPVE.S_RefPosContent refPosContent, bool bRightToLeft, bool bOpen)
{
	if (pveTemplete == null)
	{
	return;
}
tk2dUIItem tk2dUIItem=UnityEngine.Object.Instantiate(this.m_SlotRefObj) as tk2dUIItem;
tk2dUIItem.gameObject.name = this.m_SlotRefObj.name + pveTemplete.GUID;
tk2dUIItem.gameObject.transform.parent = this.m_SlotRefObj.transform.parent;
tk2dUIItem.gameObject.transform.localScale = this.m_SlotRefObj.transform.localScale;
int count=m_SlotList.Count;
Vector3 localPosition=refPosContent.m_RefPosList[count].transform.localPosition;
Vector3 scale=refPosContent.m_RefPosList[count].scale;
// Depth follows size: a scale of 1.2 gives z = -0.12, so larger balls sit at a more negative z.
tk2dUIItem.gameObject.transform.localPosition = new Vector3(localPosition.x, localPosition.y, -scale.x * 0.1f);
cUI_PVEBallSlot cUI_PVEBallSlot=new cUI_PVEBallSlot();
cUI_PVEBallSlot.Init(tk2dUIItem);
cUI_PVEBallSlot.m_RightToLeft = bRightToLeft;
cUI_PVEBallSlot.m_Base.OnClickUIItem += new Action<tk2dUIItem>(this.OnSlotButtonClick);
cUI_PVEBallSlot.m_ButtonGraphic.transform.localScale = scale;
cUI_PVEBallSlot.m_ArrowContent.transform.localScale = scale;
// The status block's y offset is scaled with the ball, keeping it at the same relative place.
cUI_PVEBallSlot.m_StatusContent.transform.localPosition = new Vector3(cUI_PVEBallSlot.m_StatusContent.transform.localPosition.x, cUI_PVEBallSlot.m_StatusContent.transform.localPosition.y * scale.y, cUI_PVEBallSlot.m_StatusContent.transform.localPosition.z);
cUI_PVEBallSlot.SetData(pveTemplete);
cUI_PVEBallSlot.m_MainSprite.SetSprite(refPosContent.m_RefPosList[count].spriteId);
cUI_PVEBallSlot.m_Base.gameObject.SetActive(true);
GUIPVP.EnterSlot(cUI_PVEBallSlot, base.gameObject.name + "EnterSlot", bOpen, this.m_OpenByPVP);
this.m_SlotList.Add(cUI_PVEBallSlot);
// The template itself is kept hidden after each clone is made.
this.m_SlotRefObj.gameObject.SetActive(false);
}

/// <summary>
/// Sets the property bar values directly, without the animated updates the Update*Number methods
/// use.
/// </summary>
private void UpdatePropertyValue()
{
	m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_GOLD, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold);
	m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_SOUL, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp);
	m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint());
}

public void UpdateGoldNumber(int value)
{
	this.m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_GOLD, value);
}

public void UpdateSPNumber(int value)
{
	this.m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_SOUL, value);
}

public void UpdateItemMallPointNumber(int value)
{
	this.m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, value);
}

public void UpdatePVPScoreNumber(int Value)
{
	this.m_PVPPointText.text = string.Format("{0:N0}", Value);
	this.m_PvpPointIcon.SetSpriteByExp(Value);
}

/// <summary>
/// Called each second while the menu is open: shows the remaining protection time and hides the
/// block once no time is left.
/// </summary>
public void UpdateCombatProtectTime()
{
	TimeSpan timeSpan=MinoLinUtility.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectEndTime);
	this.m_CombatProtectTimeText.text = MinoLinUtility.TimeSpanToString(timeSpan);
	RefreshCombatProtectVisible();
}

public void RefreshCombatProtectVisible()
{
	if (MinoLinUtility.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectEndTime).TotalSeconds > 0.0)
	{
	this.m_CombatProtectContent.SetActive(true);
}
else
{
this.m_CombatProtectContent.SetActive(false);
}
}

/// <summary>
/// Deselects every ball except the one at ExceptIndex; -1 deselects all.
/// </summary>
public void HideAllBallSlotArrow(int ExceptIndex)
{
	int num=0;
	using (List<cUI_PVEBallSlot>.Enumerator enumerator=this.m_SlotList.GetEnumerator())
	{
	while (enumerator.MoveNext())
	{
	cUI_PVEBallSlot current=enumerator.Current;
	if (ExceptIndex == num)
	{
	num++;
	}
	else
	{
	current.SetSelected(false);
	num++;
	}
}
}
}

/// <summary>
/// Pops the confirm box to 1.1 by 1.2 over 0.1 s; iTween then sends OnScaleComplete to this object,
/// which returns it to 1 over another 0.1 s, so the method name must stay in step with the string
/// here.
/// </summary>
public void ScaleButton()
{
	iTween.ScaleTo(this.m_AttackConfirmBox, iTween.Hash(new object[]
	{
	"x",
	1.1f,
	"y",
	1.2f,
	"time",
	0.1f,
	"easetype",
	iTween.EaseType.linear,
	"oncomplete",
	"OnScaleComplete",
	"oncompletetarget",
	base.gameObject
}));
}

public void OnScaleComplete()
{
	iTween.ScaleTo(this.m_AttackConfirmBox, iTween.Hash(new object[]
	{
	"x",
	1f,
	"y",
	1f,
	"time",
	0.1f,
	"easetype",
	iTween.EaseType.linear
}));
}

/// <summary>
/// In the main state the menu closes through CloseEX, which disables its close button; during a
/// fight the player goes back to the main state instead.
/// </summary>
private void OnCloseButtonClick(tk2dUIItem uiItem)
{
	if (Project2App.instance.GetCurrentGameState().name == "MainState")
	{
	CloseEX();
	GUIHUD.instance.UpdateEventNotifyIcon();
}
else if (Project2App.instance.GetCurrentGameState().name == "FightState")
{
GUIHUDFight.instance.BackToMainState();
}
}

private void OnItemMallAddButtonClick(tk2dUIItem uiItem)
{
	Singleton<GUIItemMall>.instance.GoToIAP();
}

private void OnActivityButtonClick(tk2dUIItem uiItem)
{
	if (MinoLinUtility.CheckIfEventAvailable())
	{
	OpenEventMenu();
}
else
{
Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(167), GameDataDB.StrID(165), ENUM_MessageBoxType.OK);
}
}

private void OpenEventMenu()
{
	Singleton<GUIEventMenu>.instance.m_Parent = this;
	Singleton<GUIEventMenu>.instance.OpenEX();
}

/// <summary>
/// PVP needs stage 5 completed. The message argument is built from 0 and 5, each plus one and
/// padded to two digits, giving 01-06.
/// </summary>
public bool CheckCanUsePVP(bool bShowMessage)
{
	int num=0;
	int num2=5;
	string arg=string.Format("{0}-{1}", (num + 1).ToString().PadLeft(2, '0'), (num2 + 1).ToString().PadLeft(2, '0'));
	if (!MinoLinUtility.CheckIfStageCompleted(5))
	{
	if (bShowMessage)
	{
	Singleton<GUIMessageBox>.instance.Show(string.Format(GameDataDB.StrID(2011), arg), GameDataDB.StrID(2010), ENUM_MessageBoxType.OK);
}
return false;
}
return true;
}

/// <summary>
/// Marks this close as a switch, opens PVP first, then closes this menu.
/// </summary>
private void OnPVPPVEButtonClick(tk2dUIItem uiItem)
{
	if (!CheckCanUsePVP(true))
	{
	return;
}
this.m_CloseBySwitch = true;
Singleton<GUIPVP>.instance.CustomOpen(true);
Close();
}

/// <summary>
/// Reads the GUID from the clicked object's name after the template-name prefix (template name plus
/// 23 gives 23). It then selects that ball alone, stores the stage in m_NowPveTemplete, and fills,
/// places and pops the confirm box.
/// </summary>
private void OnSlotButtonClick(tk2dUIItem uiItem)
{
	int PVEGUID=Convert.ToInt32(uiItem.name.Substring(this.m_SlotRefObj.name.Length));
	S_Pve_Tmp data=GameDataDB.PveDB.GetData(PVEGUID);
	if (data == null)
	{
	return;
}
int num=this.m_SlotList.FindIndex((cUI_PVEBallSlot r) => r.m_PveTemplete.GUID.Equals(PVEGUID));
if (num == -1)
{
return;
}
HideAllBallSlotArrow(num);
cUI_PVEBallSlot cUI_PVEBallSlot=this.m_SlotList[num];
if (cUI_PVEBallSlot==null)
{
return;
}
cUI_PVEBallSlot.SetSelected(true);
this.m_NowPveTemplete = data;
SetAttackConfirmBoxData(data);
GUIPVP.AdjustAttackConfirmBoxPos(this.m_AttackConfirmBox, cUI_PVEBallSlot, this.m_AppearRange);
OpenAttackConfirmBox();
ScaleButton();
}

private void OnAttackConfirmBoxCloseButtonClick(tk2dUIItem uiItem)
{
	CloseAttackConfirmBox();
}

/// <summary>
/// Attack path: it stops when there is no stage or CheckCanFight fails. With enough gold, it starts
/// mode 1 at once if the loot fits the resource caps, and otherwise asks first. Without enough
/// gold, it offers to buy the shortfall: a fee of 500 with 300 gold offers 200, priced by
/// GetResourceBuyPrice.
/// </summary>
private void OnAttackConfirmBoxOKButtonClick(tk2dUIItem uiItem)
{
	if (this.m_NowPveTemplete==null)
	{
	return;
}
if (!CheckCanFight(true))
{
return;
}
string text=this.m_NowPveTemplete.Name_CH;
string text2=text;
int num=text.IndexOf("@");
if (num >= 0)
{
text2 = text.Substring(0, num);
}
int num2=CombatManager.CalPrepareCombatFee(true);
if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= num2)
{
if (CheckIfEnoughResourceSpace(this.m_NowPveTemplete))
{
JsonSlot_Pve.StartPveGame(1, this.m_NowPveTemplete.GUID, 0u);
SetNoScorePveGUID();
CloseAttackConfirmBox();
}
else
{
Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(4115));
Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(4116));
Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(this.NoEnoughResourceSpaceAttackConfirm));
Singleton<GUIOKCancelBox>.instance.OpenEX();
if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(40))
{
Singleton<GUIUserGuide>.instance.PlayByGUID(40);
}
}
}
else
{
int num3=num2 - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
int num4=0;
C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, num3, ref num4);
Singleton<GUIItemMallConfirmBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), string.Empty));
Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(2008), new object[]
{
num3,
GameDataDB.StrID(901),
num4,
GameDataDB.StrID(903),
text2
}));
Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(this.OnBuyGoldThenPVEAttackConfirmOKClick));
Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, num4);
}
}

/// <summary>
/// OK handler of the resource-space warning: starts the attack even though the loot may exceed the
/// caps.
/// </summary>
private void NoEnoughResourceSpaceAttackConfirm(tk2dUIItem uiItem)
{
	JsonSlot_Pve.StartPveGame(1, this.m_NowPveTemplete.GUID, 0u);
	SetNoScorePveGUID();
	CloseAttackConfirmBox();
}

/// <summary>
/// True when the remaining loot fits: remaining gold plus current gold minus the fee must be within
/// resGoldMax, and remaining SP plus current SP within resSPMax. Example: 600 remaining, 1,000
/// gold, a fee of 200 and a cap of 1,500 give 1,400, which passes.
/// </summary>
private bool CheckIfEnoughResourceSpace(S_Pve_Tmp pveTemplete)
{
	int num=Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_Gold(pveTemplete, pveTemplete.GetGUID());
	int num2=Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_SP(pveTemplete, pveTemplete.GetGUID());
	int num3=CombatManager.CalPrepareCombatFee(true);
	int gold=Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
	int resGoldMax=Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
	int sp=Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
	int resSPMax=Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;
	S_PveLevelData s_PveLevelData=null;
	Project2App.instance.roleSystem.GetRoleData().pveLevelData.TryGetValue(pveTemplete.GUID, out s_PveLevelData);
	if (s_PveLevelData!=null)
	{
	num -= s_PveLevelData.gotGold;
	num2 -= s_PveLevelData.gotSP;
	}
	return num + gold - num3 <= resGoldMax && num2 + sp <= resSPMax;
}

/// <summary>
/// Preview starts mode 0 after the same fight checks as an attack, but without any gold or space
/// check.
/// </summary>
private void OnAttackConfirmBoxPreviewButtonClick(tk2dUIItem uiItem)
{
	if (this.m_NowPveTemplete==null)
	{
	return;
}
if (!CheckCanFight(true))
{
return;
}
JsonSlot_Pve.StartPveGame(0, this.m_NowPveTemplete.GUID, 0u);
SetNoScorePveGUID();
CloseAttackConfirmBox();
}

/// <summary>
/// After the buy prompt: if the player's item-mall points cannot cover the shortfall price, it
/// offers the store and closes the confirm box; otherwise it starts the attack. A price of 0 always
/// goes ahead.
/// </summary>
protected void OnBuyGoldThenPVEAttackConfirmOKClick(tk2dUIItem uiItem)
{
	if (this.m_NowPveTemplete==null)
	{
	return;
}
int num=CombatManager.CalPrepareCombatFee(false);
int num2=num - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
int num3=0;
C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, num2, ref num3);
int num4=num3;
if (num4 > 0 && Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < num4)
{
Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144), new object[0]));
Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419), new object[0]));
Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick));
Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(new Action<tk2dUIItem>(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick));
Singleton<GUIOKCancelBox>.instance.OpenEX();
CloseAttackConfirmBox();
}
else
{
JsonSlot_Pve.StartPveGame(1, this.m_NowPveTemplete.GUID, 0u);
SetNoScorePveGUID();
CloseAttackConfirmBox();
}
}

/// <summary>
/// Shows the PVP point tip at the clicked item's position unless a tip is already showing; Update
/// hides it on the next tap that hits the input mask.
/// </summary>
private void OnPVPPointClick(tk2dUIItem uiItem)
{
	if (!this.m_tipScript.GetShow())
	{
	S_Tip_Tmp data=GameDataDB.TipDB.GetData(30000);
	string text=TextMeshHelper.WarpWord(data.TipText, 999);
	this.m_tipScript.ShowTip(text, ((uiItem.transform)).position);
}
}

/// <summary>
/// Uses the part of the name after the first dot, e.g. 3.Name gives Name, and shows the current
/// region's difficulty level plus two, so level 0 shows 2. OK sends the upgrade request for
/// m_NowCollegeIndex.
/// </summary>
public void ShowUpgradeDifficulityLVMessageBox(string name)
{
	string text=name;
	int num=text.IndexOf(".");
	if (num >= 0)
	{
	text = text.Substring(num + ".".Length);
}
Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(4111));
int num2=GUIPVE.m_NowCollegeIndex * 10;
int num3=Project2App.instance.roleSystem.GetRoleData().GetPveHardLv(num2) + 1 + 1;
Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4112), text, num3));
Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(Singleton<GUIPVE>.instance.OnUpgradeDifficulityOK));
Singleton<GUIOKCancelBox>.instance.OpenEX();
}

public void OnUpgradeDifficulityOK(tk2dUIItem item)
{
	JsonSlot_Pve.UpgradeHardLv(GUIPVE.m_NowCollegeIndex);
}

/// <summary>
/// Applied after an upgrade: recollects the templates, which the region list shares, refreshes its
/// rows and rebinds the ball slots to GUIDs base through base + 7. It indexes m_SlotList[0..7], so
/// the current region must have eight balls.
/// </summary>
public void UpgradeDifficilitySucceed()
{
	CollectCollegeList();
	this.m_DynamicListController.RefreshAllListObject();
	int num=GUIPVE.m_NowCollegeIndex * 10;
	for (int i=0; i < 8; i++)
	{
	S_Pve_Tmp data=GameDataDB.PveDB.GetData(num + i);
	cUI_PVEBallSlot cUI_PVEBallSlot=this.m_SlotList[i];
	cUI_PVEBallSlot.SetData(data);
}
}

/// <summary>
/// The pray-all button is shown only when praying for all costs more than 0 and the temple
/// building's state is nonzero.
/// </summary>
public void UpdatePrayAllButton()
{
	S_BuildingData functionBuildingData=Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
	if (GUITemple.GetGodPowerCreateAllCost() > 0 && functionBuildingData.state != 0)
	{
	this.m_PrayAllButton.gameObject.SetActive(true);
}
else
{
this.m_PrayAllButton.gameObject.SetActive(false);
}
}

/// <summary>
/// GodPowerUpgradeProcessInvoke runs before the cost and time are read, so the prompt shows the
/// values after that call.
/// </summary>
private void OnUpdatePrayAllButtonClick(tk2dUIItem clickedUIItem)
{
	Singleton<GUITemple>.instance.GodPowerUpgradeProcessInvoke();
	int godPowerCreateAllCost=GUITemple.GetGodPowerCreateAllCost();
	int godPowerCreateAllTime=GUITemple.GetGodPowerCreateAllTime();
	Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1050));
	Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1051), godPowerCreateAllCost, MinoLinUtility.GetMoneyStringByType(ENUM_MoneyType.ENUM_MoneyType_SP), MinoLinUtility.TimeSpanToString((long)godPowerCreateAllTime)));
	Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(Singleton<GUITemple>.instance.OnPrayAllButtonClick));
	Singleton<GUIOKCancelBox>.instance.OpenEX();
}

/// <summary>
/// Preload callback from Start: builds the sprite from the loaded texture, centered, at one pixel
/// per meter.
/// </summary>
private void SetBgTexture(Texture texture)
{
	m_BgSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
}

private void SetBgRouteTexture(Texture texture)
{
	m_BgRouteSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
}
}
