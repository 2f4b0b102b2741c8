/*
 * A slide-in chat panel with two tabs, zone and guild, each showing a scrollable list built from
 * the message lists held by the channel system. Open picks the tab, refreshes the zone send
 * buttons, tweens the panel to m_EndX and registers it as an input-locking menu. The close button
 * tweens it back to m_StartX, and Close undoes the lock. Each channel refuses a new send for 2
 * seconds after a send is accepted. On the zone diamond path, a purchase confirm box opens when
 * the item-mall balance is too low. AddGuildMessage and AddZoneMessage push incoming messages into
 * the lists even while the panel or tab is hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Mm2DLitJsonExt;
using DG.Tweening;

[Prefab("Prefabs/HUD/Menu/GuildChannel")]
public class GUIGuildChannel : Singleton<GUIGuildChannel>
{
	public tk2dUIItem m_CloseButton;
	public GUITextInput m_ZoneTextInput;
	public tk2dUIItem m_ZoneFreeEnterButton;
	public tk2dUIItem m_ZoneDiamondEnterButton;
	public GUITextInput m_GuildTextInput;
	public tk2dUIItem m_GuildEnterButton;
	public tk2dUIToggleButtonGroup m_ToggleButtonGroupTag;
	public ChannelScrollableArea m_ZoneChannelScrollableArea;
	public ChannelScrollableArea m_GuildChannelScrollableArea;
	public GameObject m_ZoneChannel;
	public GameObject m_GuildChannel;
	public TMPro.TextMeshPro m_ZoneFreeButtonText;
	public TMPro.TextMeshPro m_ZoneDiamondButtonText;
	public TextMesh m_ZoneHintText;

	// 是否在畫面內
	public bool m_Inside;
	// 開啟關閉, 動畫設定
	public float m_StartX;
	public float m_EndX;

	/// <summary>
	/// One flag per tab index (0 zone, 1 guild), filled with two entries in Awake. The first visit
	/// to a tab builds its list, and later visits only refresh slot times.
	/// </summary>
	List<bool> m_CreatedSlot = new List<bool>();
	List<cUI_GuildChannelListSlot> m_SlotList = new List<cUI_GuildChannelListSlot>();
	/// <summary>
	/// These fields refer to the same list objects as the channel system, so the lists built from
	/// them see the system's data.
	/// </summary>
	List<S_GuildMessageData> m_GuildMessageData;								// GuildMessageData是前端用的, guild message是後端給的
	List<S_ZoneMessageData> m_ZoneMessageData;
	float m_ListLength;
	int m_SlotCounter;
	/// <summary>
	/// UTC time before which another zone send is refused. It starts at DateTime.MinValue, so the
	/// first send is allowed.
	/// </summary>
	DateTime m_ZoneCDTime;
	DateTime m_GuildCDTime;

	protected virtual void Awake()
	{
		// Reparents under the HUD's middle-left anchor, then zeroes local x and y but keeps z.
		// Horizontal placement is left to the Open and MoveOut tweens.
		SetParent(GUIHUD.instance.m_MiddleLeftAnchor);
		Vector3 objPos = this.transform.localPosition;
		objPos.x = objPos.y = 0;
		this.transform.localPosition = objPos;

		m_ListLength = 0;
		m_SlotCounter = 0;
		for(int i=0; i<2; i++)
		{
			m_CreatedSlot.Add(false);
		}
		
		// Price defaults to 2 when function switch row 6 is missing. The click handler repeats the
		// same lookup, so the label and the charge check use one source.
		int zoneDiamondPrice = 2;
		S_FunctionSwitch_Tmp data = GameDataDB.FunctionSwitchDB.GetData(6);
		if (data != null) 
		{
			zoneDiamondPrice = data.Value1;
		}

		m_GuildMessageData = Project2App.instance.m_ChannelSystem.m_GuildMessageList;
		m_ZoneMessageData = Project2App.instance.m_ChannelSystem.m_ZoneMessageList;
		m_GuildTextInput.emptyDisplayText = GameDataDB.StrID(3573);
		m_ZoneTextInput.emptyDisplayText = GameDataDB.StrID(3573);
		m_ZoneHintText.text = GameDataDB.StrID(4600);
		m_ZoneDiamondButtonText.text = string.Format("X{0}", zoneDiamondPrice);
	}

	void Start()
	{
		m_CloseButton.OnClickUIItem += OnCloseButtonClick;
		m_ZoneFreeEnterButton.OnClickUIItem += OnZoneFreeEnterButtonClick;
		m_ZoneDiamondEnterButton.OnClickUIItem += OnZoneDiamondEnterButtonClick;
		m_GuildEnterButton.OnClickUIItem += OnGuildEnterButtonClick;
		m_ToggleButtonGroupTag.OnChange += OnPressTagBtn;
		// Members of a guild (guildDBID > 0) start on the guild tab, and everyone else starts on
		// the zone tab.
		if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0) {
			m_ToggleButtonGroupTag.SelectedIndex = 1;
		}
		else {
			m_ToggleButtonGroupTag.SelectedIndex = 0;
		}
	}

	void Update()
	{
	}

	public override void Open()
	{
		base.Open();
		// Forcing the zone tab for players without a guild keeps OnPressTagBtn from reaching its
		// not-in-guild message box on every open.
		if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID <= 0) {
			m_ToggleButtonGroupTag.SelectedIndex = 0;
		}
		// Called directly so the shown tab and its list times refresh even when the selection did
		// not change.
		OnPressTagBtn(m_ToggleButtonGroupTag);
		UpdateZoneChannelButton();
		// Killing a running slide-out tween keeps its OnComplete(Close) from firing after the
		// panel has reopened.
		this.transform.DOKill();
		this.transform.DOLocalMoveX(m_EndX, 0.5f).OnComplete(OpenDone);
		Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);
		GUIHUD.instance.EnableHUDMenu(false);
		if (Project2App.instance.m_ChannelSystem.m_GotNewMessage) 
		{
			Project2App.instance.m_ChannelSystem.ReadNewMessage();
		}
		m_Inside = true;
	}
	
	public override void OpenDone()
	{
		// Puts the panel back on the GUI layer once the slide-in finishes, undoing the
		// TouchDisabled layer set by MoveOut.
		Mit2DUtility.ChangeLayersRecursively(this.transform, "GUI");
	}
	
	public void MoveOut()
	{
		// Touch stays disabled for the whole slide-out, so buttons cannot be pressed
		// mid-animation.
		Mit2DUtility.ChangeLayersRecursively(this.transform, "TouchDisabled");
		this.transform.DOKill();
		this.transform.DOLocalMoveX(m_StartX, 0.5f).OnComplete(Close);
	}
	
	public override void Close()
	{
		base.Close();
		Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
		GUIHUD.instance.EnableHUDMenu(true);
		m_Inside = false;
	}

	public void UpdateZoneChannelButton()
	{
		// With no free messages left, only the diamond button shows. Otherwise the free button
		// shows the count, e.g. 3 gives "X3".
		if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.zoneMsgFreeCount <= 0) {
			m_ZoneFreeEnterButton.gameObject.SetActive(false);
			m_ZoneDiamondEnterButton.gameObject.SetActive(true);
		}
		else {
			m_ZoneFreeButtonText.text = string.Format("X{0}", (int)Project2App.instance.roleSystem.GetRoleData().baseRoleData.zoneMsgFreeCount);
			m_ZoneFreeEnterButton.gameObject.SetActive(true);
			m_ZoneDiamondEnterButton.gameObject.SetActive(false);
		}
	}

	public void AddGuildMessage(S_GuildMessageData message)
	{
		// The panel and the guild tab are switched on just long enough for the scroll area to add
		// the slot. The flags record which objects were off, so only those are switched back off.
		bool hasSetActive = false;
		bool hasGuild = false;
		if (!this.gameObject.activeSelf)
		{
			hasSetActive = true;
			this.gameObject.SetActive(true);
		}
		if (!m_GuildChannel.activeSelf)
		{
			hasGuild = true;
			m_GuildChannel.SetActive(true);
		}
		m_GuildChannelScrollableArea.AddGuildMessage(message);
		if (hasSetActive)
		{
			this.gameObject.SetActive(false);
		}
		if (hasGuild)
		{
			m_GuildChannel.SetActive(false);
		}
	}

	/// <summary>
	/// Same temporary activation as AddGuildMessage, applied to the zone tab.
	/// </summary>
	public void AddZoneMessage(S_ZoneMessageData message)
	{
		bool hasSetActive = false;
		if (!this.gameObject.activeSelf)
		{
			hasSetActive = true;
			this.gameObject.SetActive(true);
		}
		bool hasZone = false;
		if (!m_ZoneChannel.activeSelf)
		{
			hasZone = true;
			m_ZoneChannel.SetActive(true);
		}
		m_ZoneChannelScrollableArea.AddZoneMessage(message);
		if (hasSetActive)
		{
			this.gameObject.SetActive(false);
		}
		if (hasZone)
		{
			m_ZoneChannel.SetActive(false);
		}
	}

	#region CallBacks

	void OnCloseButtonClick(tk2dUIItem uiItem)
	{
		MoveOut();
	}

	void OnZoneFreeEnterButtonClick(tk2dUIItem uiItem)
	{
		// Empty input is ignored silently, and only non-empty text reaches the cooldown check.
		if (!string.IsNullOrEmpty(m_ZoneTextInput.inputLabel.text)) {
			if (m_ZoneCDTime > DateTime.UtcNow) {
				Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
				return;
			}
			SendZoneMessage();
		}
	}
	
	void OnZoneDiamondEnterButtonClick(tk2dUIItem uiItem)
	{
		if (!string.IsNullOrEmpty(m_ZoneTextInput.inputLabel.text)) {
			int zoneDiamondPrice = 2;
			S_FunctionSwitch_Tmp data = GameDataDB.FunctionSwitchDB.GetData(6);
			if (data != null) 
			{
				zoneDiamondPrice = data.Value1;
			}

			if (m_ZoneCDTime > DateTime.UtcNow) {
				Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
				return;
			}
			// Example: price 2 and balance 0 give lessGold 2. GetResourceBuyPrice fills needCash
			// with the cash cost, and OK in the confirm box sends through ConfirmSendZoneMessage.
			if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < zoneDiamondPrice) {
				//黃金
				int lessGold = zoneDiamondPrice - (int)Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint();
				Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(3575));
				int needCash = 0;
				C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lessGold, ref needCash);      //購買黃金需要的價格
				Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4601), lessGold, GameDataDB.StrID(901), needCash, GameDataDB.StrID(903)));
				Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(ConfirmSendZoneMessage);
				Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, needCash);
			}
			else {
				SendZoneMessage();
			}
		}
	}

	void ConfirmSendZoneMessage(tk2dUIItem uiItem)
	{
		SendZoneMessage();
	}

	void SendZoneMessage()
	{
		// The cooldown and wait indicator start only when SendZoneMsg returns true, and the
		// cooldown is set to now plus 2000 ms.
		if (JsonSlot_Farm.SendZoneMsg(m_ZoneTextInput.Text)) 
		{
			Singleton<GUIWaitServerResponse>.instance.Show();
			m_ZoneCDTime = DateTime.UtcNow;
			m_ZoneCDTime = m_ZoneCDTime.AddMilliseconds(2000);
		}
	}
	
	void OnGuildEnterButtonClick(tk2dUIItem uiItem)
	{
		if (!string.IsNullOrEmpty(m_GuildTextInput.inputLabel.text)) {
			if (m_GuildCDTime > DateTime.UtcNow) {
				Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
				return;
			}
			// Guild sends follow the same rule: the cooldown and wait indicator start only after
			// an accepted send.
			if (JsonSlot_Guild.SendGuildMsg(m_GuildTextInput.Text)) 
			{
				Singleton<GUIWaitServerResponse>.instance.Show();
				m_GuildCDTime = DateTime.UtcNow;
				m_GuildCDTime = m_GuildCDTime.AddMilliseconds(2000);
			}
		}
	}

	void OnPressTagBtn(tk2dUIToggleButtonGroup toggleButtonGroup)
	{
		// Both tabs are hidden first, so only the one chosen below ends up visible.
		m_GuildChannel.SetActive(false);
		m_ZoneChannel.SetActive(false);
		switch (toggleButtonGroup.SelectedIndex) {
		case 0:
			m_ZoneChannel.SetActive(true);
			if (!m_CreatedSlot[toggleButtonGroup.SelectedIndex]) {
				m_ZoneChannelScrollableArea.CreateZoneList(m_ZoneMessageData);
				m_CreatedSlot[toggleButtonGroup.SelectedIndex] = true;
			}
			else {
				m_ZoneChannelScrollableArea.UpdateSlotsTime();
			}
			break;
		case 1:
			if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0) {
				m_GuildChannel.SetActive(true);
				if (!m_CreatedSlot[toggleButtonGroup.SelectedIndex]) {
					m_GuildChannelScrollableArea.CreateGuildList(m_GuildMessageData);
					m_CreatedSlot[toggleButtonGroup.SelectedIndex] = true;
				}
				else {
					m_GuildChannelScrollableArea.UpdateSlotsTime();
				}
			}
			else {
				// Without a guild the zone tab stays visible, a message box explains why, and the
				// selection is reset to index 0.
				m_ZoneChannel.SetActive(true);
				Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(166), GameDataDB.StrID(165), ENUM_MessageBoxType.OK);
				m_ToggleButtonGroupTag.SelectedIndex = 0;
			}
			break;
		default:
			break;
		}
	}

	public void SendGuildMessageSucceed()
	{
		m_GuildTextInput.Text = string.Empty;
	}

	public void SendZoneMessageSucceed()
	{
		m_ZoneTextInput.Text = string.Empty;
		m_ZoneFreeButtonText.text = string.Format("{0}", (int)Project2App.instance.roleSystem.GetRoleData().baseRoleData.zoneMsgFreeCount);
		// Re-decides which zone send button shows, using the updated free count.
		UpdateZoneChannelButton();
	}

	#endregion
}
