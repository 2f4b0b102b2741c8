/*
 * Shows one mail in a scrollable box: caption and body, plus a grid of reward items when the mail
 * has a gift box or a money type other than Priceless. Show picks the layout, and SetupUI clones
 * m_RewardItemRef once per reward and places the divider and body below the grid. OpenEX then
 * starts the open animation. Clones are named with their index so Close can find and destroy them
 * using m_TotalItem. Open and Close register the box with GUIRoot's open-UI list and, in
 * MainState, with the map manager's input-lock list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RewardItemData {
	public ENUM_GiftType m_GiftType;
	public int m_GiftID;
	public int m_Amount;
}

[PrefabAttribute("Prefabs/HUD/Menu/MessageMenuBox")]
public class GUIMessageMenuBox : Singleton<GUIMessageMenuBox> {
	public tk2dUIItem m_CloseButton;
	public TextMesh m_CaptionText;
	public SmartTextMesh m_MessageText;
	public GameObject m_InputMaskCollider;
	public tk2dUIItem m_InputItemCollider;
	
	public GameObject m_MultiContent;
	public TextMesh m_MultiContentTitle;
	public cUI_MessageRewardItem m_RewardItemRef;
	public tk2dSprite m_Line;
	public tk2dUIScrollableArea m_ScrollableArea;
	
	/// <summary>
	/// Body text's designed y, saved in Awake and restored for text-only mails after a reward
	/// layout has moved the text down.
	/// </summary>
	float m_OriginalTextY;
	/// <summary>
	/// Number of clones made by the last reward layout; Close uses it to look them up.
	/// </summary>
	int m_TotalItem;
	
	public class MessageData {
		public string m_Caption;
		public string m_Message;
	}
	public List<MessageData> m_MessageDataList = new List<MessageData>();

	public event Action<tk2dUIItem> m_OKActionStore;

	protected virtual void Awake() {
		m_OriginalTextY = m_MessageText.transform.localPosition.y;
		m_MultiContentTitle.text = GameDataDB.StrID(2107);
	}

	void Start () {
		InitPos();

		m_CloseButton.OnClickUIItem += OnCloseButtonClick;
		
		BoxCollider collider = (BoxCollider)m_InputMaskCollider.GetComponent<BoxCollider>();
		collider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);
		
		tk2dSlicedSprite sprite = (tk2dSlicedSprite)m_InputMaskCollider.GetComponent<tk2dSlicedSprite>();
		sprite.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
	}

	public override void OpenEX(float scaleTime) {
		base.OpenEX();
		// The tap collider is enabled as soon as the open starts, not in OpenDone.
		m_InputItemCollider.enabled = true;
	}

	public override void OpenDone() {
		base.OpenDone();
	}

	public override void Open() {
		// 被選單暫
		if (Project2App.instance.GetCurrentGameState().name == "MainState")
			Project2App.instance.mapManager.AddLockInputMenuList( this.gameObject);

		m_InputMaskCollider.SetActive(true);
		
		Singleton<GUIRoot>.instance.AddOpenUI(this);
		base.Open();
	}

	public override void Close() {
		base.Close();
		
		if (Project2App.instance.GetCurrentGameState().name == "MainState")
			Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
		Singleton<GUIRoot>.instance.RemoveOpenUI(this);
		
		// Clones are looked up by the name m_RewardItemRef.name + index; a name Find no longer
		// locates is skipped.
		for (int ii = 0; ii < m_TotalItem; ++ii) {
			string name = m_RewardItemRef.name + ii;
			Transform trans = m_MultiContent.transform.Find(name);
			if (trans != null) {
				UnityEngine.Object.Destroy(trans.gameObject);
			}
		}
	}
	
	public override void CloseEX() {
		base.CloseEX();
		m_InputItemCollider.enabled = false;
	}

	public void Show(MailShowData mailShowData) {
		bool isOnlyString = true;
		// A mail counts as text-only only when giftBoxID is -1 and moneyType is Priceless.
		if (mailShowData.mailData.giftBoxID != -1 || mailShowData.mailData.moneyType != ENUM_MoneyType.ENUM_MoneyType_Priceless)
			isOnlyString = false;
		
		SetupUI(mailShowData, isOnlyString);
		OpenEX();
	}
	
	void SetupUI(MailShowData mailShowData, bool isOnlyString) {
		Vector3 localPos;
		Vector3 latestLocalPos = m_RewardItemRef.transform.localPosition;
		
		// 只顯示字串
		if (isOnlyString) {
			// 把文字置中
			localPos = m_MessageText.transform.localPosition;
			localPos.y = m_OriginalTextY;
			m_MessageText.transform.localPosition = localPos;
		}
		else {
			List<RewardItemData> list = Dalvitix2DUtility.GetRewardItemList(mailShowData.mailData);
			m_TotalItem = list.Count;
			
			for (int ii = 0; ii < m_TotalItem; ++ii) {
				// Four columns 190 apart, rows 86 apart going down from the template's position;
				// e.g. item 5 is column 1, row 1, so x + 190 and y - 86.
				int x = ii % 4;
				int y = ii / 4;
				
				RewardItemData data = list[ii];
				
				cUI_MessageRewardItem go = UnityEngine.Object.Instantiate(m_RewardItemRef) as cUI_MessageRewardItem;
				go.name = m_RewardItemRef.name + ii;
				go.SetData(data.m_GiftType, data.m_GiftID, data.m_Amount);
				go.transform.SetParent(m_MultiContent.transform);
				
				localPos = m_RewardItemRef.transform.localPosition;
				localPos.x += 190 * x;
				localPos.y -= 86 * y;
				go.transform.localPosition = localPos;
				
				go.gameObject.SetActive(true);
				
				// Ends at the last item's position; with an empty reward list it keeps the
				// template's.
				latestLocalPos = localPos;
			}
			
			localPos = m_Line.transform.localPosition;
			// The divider sits 60 below the last row and the body text 26 below the divider.
			localPos.y = latestLocalPos.y - 60.0f;
			m_Line.transform.localPosition = localPos;
			
			latestLocalPos = localPos;
			localPos = m_MessageText.transform.localPosition;
			localPos.y = latestLocalPos.y - 26;
			m_MessageText.transform.localPosition = localPos;
		}
		
		// An untitled mail takes caption and body from its gift box template; if that lookup
		// fails, an editor error is logged and the texts keep their previous values.
		if (string.IsNullOrEmpty(mailShowData.mailData.title)) {
			S_GiftBox_Tmp giftBoxData = GameDataDB.GiftBoxDB.GetData(mailShowData.mailData.giftBoxID);
			if (giftBoxData == null) {
				Dalvitix2DUtility.DebugErrorLogForUnityEditor("無法取得禮包樣版");
			}
			else {
				m_CaptionText.text = giftBoxData.Name_CH;
				m_MessageText.UnwrappedText = giftBoxData.Note_CH;
			}
		}
		else {
			// For Simplified Chinese, title and content go through ChineseConvertor.TCtoSC.
			if (Project2App.GetGameSystemData().languageType == ENUM_LanguageType.ENUM_LanguageType_ZHCN) {
				m_CaptionText.text = ChineseConvertor.TCtoSC(mailShowData.mailData.title);
				m_MessageText.UnwrappedText = ChineseConvertor.TCtoSC(mailShowData.mailData.content);
			}
			else {
				m_CaptionText.text = mailShowData.mailData.title;
				m_MessageText.UnwrappedText = mailShowData.mailData.content;
			}
		}
		m_CaptionText.GetComponent<DalvitixShadowText>().UpdateFont();
		
		this.gameObject.SetActive(true);
		// 動態設定內容，可能原本沒有打開
		m_MessageText.gameObject.SetActive(true);
		m_MessageText.NeedsLayout = true;
		m_MessageText.ForceUpdate();
		
		// Scrollable
		m_MultiContent.gameObject.SetActive(false);
		// Text-only mails keep the reward container hidden and scroll over the body text's height
		// alone.
		if (isOnlyString) {
			m_ScrollableArea.ContentLength = m_MessageText.renderer.bounds.size.y;
		}
		else {
			// 動態設定內容，可能原本沒有打開
			m_MultiContent.gameObject.SetActive(true);
			
			// 必須先這樣設定一次，renderer.bounds才會正常，把這些牽涉計算跟localPos的東西做好
			m_ScrollableArea.ContentLength = m_ScrollableArea.MeasureContentLength();
			
			// 加上Title、訊息本身、還有第一個多物品坐標的高度(加上兩行內容的offset高度)
			m_ScrollableArea.ContentLength += m_CaptionText.renderer.bounds.size.y;
			m_ScrollableArea.ContentLength += m_MessageText.renderer.bounds.size.y;
			m_ScrollableArea.ContentLength += 24.0f;
		}
	}

	public void CloseDlg() {
		Close();
	}

	void OnCloseButtonClick(tk2dUIItem clickedUIItem) {
		CloseDlg();
	}
}
