/*
 * A pop-up command menu for a guild member entry. Show chooses a command set from the viewer's
 * title, the target's title and guild membership. ShowByType then turns on those buttons, stacks
 * them vertically around the frame's centre, stretches the frame to fit and places it at the given
 * point. RecalculatePos then pushes the frame back on screen and shifts the arrow the opposite
 * way. IfClickOnButton tests a screen point against the visible buttons, and each button click
 * hides the menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class GUIGuildMemberCommand : MonoBehaviour
{
	public tk2dSlicedSprite m_FrameSprite;
	public tk2dSprite m_arrow;
	public tk2dUIItem m_VisitButton;
	public tk2dUIItem m_KickOutButton;
	public tk2dUIItem m_PromoteButton;
	public tk2dUIItem m_DemoteButton;
	public int m_GapSize;
	public float m_DefaultArrowX;
	public float m_DefaultArrowY;
	public float m_FrameOriginalY;

	float m_ButtonSizeY;
	List<tk2dUIItem> m_Buttons = new List<tk2dUIItem>();
	DateTime m_CDTime;
	S_GuildMemberData m_MemberData;

	public System.Action m_VisitCallback;

	void Awake()
	{
		m_VisitButton.OnClickUIItem += OnVisitButtonClick;
		m_KickOutButton.OnClickUIItem += OnKickOutButtonClick;
		m_PromoteButton.OnClickUIItem += OnPromoteButtonClick;
		m_DemoteButton.OnClickUIItem += OnDemoteButtonClick;
		m_CDTime = DateTime.UtcNow;
	}
	
	void Start()
	{
	}
	
	void Update()
	{
	}

	public void Show(Enum_MemberTitle myTitle, S_GuildMemberData memberData, Vector3 pos)
	{
		m_MemberData = memberData;

		ENU_GUILD_MEMBER_COMMAND type = ENU_GUILD_MEMBER_COMMAND.SAME_TITLE;
		// Visit only is chosen when the viewer has no title, ranks at or below the target by enum
		// order, or the target's guild differs from the viewer's guild.
		if (myTitle <= 0 || myTitle <= memberData.title || Project2App.instance.m_GuildSystem.GetGuildDBIDByRoleDBID(memberData.roleDBID) !=
		    Project2App.instance.m_GuildSystem.m_MyGuildData.guildDBID)
		{
			type = ENU_GUILD_MEMBER_COMMAND.SAME_TITLE;
		}
		else if (myTitle == Enum_MemberTitle.Enum_MemberTitle_Elder)
		{
			type = ENU_GUILD_MEMBER_COMMAND.ELDER_TO_MEMBER;
		}
		else if (myTitle == Enum_MemberTitle.Enum_MemberTitle_Chief)
		{
			if (memberData.title == Enum_MemberTitle.Enum_MemberTitle__None)
			{
				type = ENU_GUILD_MEMBER_COMMAND.CHIEF_TO_MEMBER;
			}
			else
			{
				type = ENU_GUILD_MEMBER_COMMAND.CHIEF_TO_ELDER;
			}
		}
		// On the viewer's own entry nothing is shown, though m_MemberData is still overwritten.
		if (Project2App.instance.roleSystem.GetRoleData().roleDBID == memberData.roleDBID) {
			return;
		}
		ShowByType(type, pos);
	}

	public void ShowByType(ENU_GUILD_MEMBER_COMMAND type, Vector3 pos)
	{
		// Order matters: SetButtons sets m_Buttons and m_ButtonSizeY for UpdateFrameSize, and the
		// frame must be resized before UpdatePosition reads its bounds.
		m_FrameSprite.gameObject.SetActive(true);
		SetButtons(type);
		UpdateFrameSize();
		UpdatePosition(pos);
		// 設定Frame這個component而不是設定根結點是因為有addevent trigger的關係
		m_FrameSprite.transform.localScale = new Vector3(0.5f, 0.5f, 1);
		m_FrameSprite.transform.DOScale(new Vector3(1, 1, 1), 0.1f);
	}

	void SetButtons(ENU_GUILD_MEMBER_COMMAND type)
	{
		// Every button is hidden and the list cleared first, so buttons from a previous type do
		// not stay visible.
		m_VisitButton.gameObject.SetActive(false);
		m_KickOutButton.gameObject.SetActive(false);
		m_PromoteButton.gameObject.SetActive(false);
		m_DemoteButton.gameObject.SetActive(false);
		m_Buttons.Clear();

		switch (type)
		{
		case ENU_GUILD_MEMBER_COMMAND.SAME_TITLE:
			// 同級只有拜訪
			m_Buttons.Add(m_VisitButton);
			break;
		case ENU_GUILD_MEMBER_COMMAND.ELDER_TO_MEMBER:
			// 長老能對一般公會成員做的事
			m_Buttons.Add(m_VisitButton);
			m_Buttons.Add(m_KickOutButton);
			break;
		case ENU_GUILD_MEMBER_COMMAND.CHIEF_TO_MEMBER:
			// 會長能對一般公會成員做的事
			m_Buttons.Add(m_VisitButton);
			m_Buttons.Add(m_PromoteButton);
			m_Buttons.Add(m_KickOutButton);
			break;
		case ENU_GUILD_MEMBER_COMMAND.CHIEF_TO_ELDER:
			// 會長能對長老做的事
			m_Buttons.Add(m_VisitButton);
			m_Buttons.Add(m_PromoteButton);
			m_Buttons.Add(m_DemoteButton);
			m_Buttons.Add(m_KickOutButton);
			break;
		}

		// calculate number of buttons
		tk2dSprite buttonGraphic = m_VisitButton.transform.FindChild("ButtonGraphic").GetComponent<tk2dSprite>();
		m_ButtonSizeY = (int)(buttonGraphic).renderer.bounds.size.y;
		int countButtons = m_Buttons.Count;
		int countSpaces = countButtons - 1;
		// Example: 3 buttons of height 40 with gap 10 give posStart 40*1 + 10*1 = 50, so the
		// buttons sit at 50, 0 and -50, centred on 0.
		float posStart = m_ButtonSizeY * ((countButtons - 1) / 2f) + m_GapSize * (countSpaces / 2f);
		for (int i = 0; i < countButtons; i++)
		{
			tk2dUIItem button = m_Buttons[i];
			button.gameObject.SetActive(true);
			// set up position relative to parents
			Vector3 localPos = button.transform.localPosition;
			localPos.y = posStart - m_ButtonSizeY * i - m_GapSize * i;
			button.transform.localPosition = localPos;
		}
	}

	void UpdateFrameSize()
	{
		// change dimension
		Vector2 dimension = m_FrameSprite.dimensions;
		// The frame grows from its one-button height by one button plus one gap per extra button,
		// e.g. 3 buttons add 2*(40+10) = 100.
		dimension.y = m_FrameOriginalY + (m_Buttons.Count - 1) * (m_ButtonSizeY + m_GapSize);
		m_FrameSprite.dimensions = dimension;
	}
	
	// you must call after UpdateFrameSize
	void UpdatePosition(Vector3 pos)
	{
		// position
		pos.z = m_FrameSprite.transform.position.z;

		m_FrameSprite.transform.position = pos;

		RecalculatePos(pos);
	}

	public void RecalculatePos(Vector3 pos)
	{
		// World bounds are compared with Screen.width and Screen.height, treating them as pixel
		// coordinates with 0 at the left and bottom edges.
		Bounds frame = m_FrameSprite.renderer.bounds;
		
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		float posOffset;
		Vector3 newPos  = new Vector3(pos.x, pos.y, pos.z);
		Vector3 arrowPos  = m_arrow.transform.localPosition;
		// The arrow is reset to its default first, so shifts from an earlier showing do not pile
		// up.
		arrowPos.x = m_DefaultArrowX;
		arrowPos.y = m_DefaultArrowY;
		if (frame.max.x > screenWidth || frame.min.x < 0)
		{
			if (frame.max.x > screenWidth)
			{
				// Example: bounds max.x 1000 on a 960-wide screen move the frame left 40 and the
				// arrow right 40, so the arrow still points at the original spot.
				posOffset = frame.max.x - screenWidth;
				newPos.x -= posOffset;
				arrowPos.x += posOffset;
			}
			else
			{
				// Here min.x is negative, e.g. -20: the frame moves right 20 and the arrow moves
				// left 20.
				newPos.x -= frame.min.x;
				arrowPos.x += frame.min.x;
			}
		}
		if (frame.max.y > screenHeight || frame.min.y < 0)
		{
			if (frame.max.y > screenHeight)
			{
				posOffset = frame.max.y - screenHeight;
				newPos.y -= posOffset;
				arrowPos.y += posOffset;
			}
			else
			{
				newPos.y -= frame.min.y;
				arrowPos.y += frame.min.y;
			}
		}
		m_FrameSprite.transform.position = newPos;
		m_arrow.transform.localPosition = arrowPos;
	}

	public bool IfClickOnButton(Vector3 mousePosition)
	{
		// Every listed button's BoxCollider is tested against a ray from the GUI camera, and the
		// result is true if any is hit.
		Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay(mousePosition);
		RaycastHit hit;
		bool clickOnButton = false;
		// buttons
		for (int i = 0; i < m_Buttons.Count; i++)
		{
			tk2dUIItem button = m_Buttons[i];
			if (button.GetComponent<BoxCollider>().Raycast(ray, out hit, float.PositiveInfinity))
			{
				clickOnButton = true;
			}
		}
		return clickOnButton;
	}

	public bool GetShow()
	{
		// activeInHierarchy also reports false when a parent object is inactive.
		return m_FrameSprite.gameObject.activeInHierarchy;
	}

	public void SetHide()
	{
		m_FrameSprite.gameObject.SetActive(false);
		// Stops a scale-in tween that may still be running on the hidden frame.
		m_FrameSprite.transform.DOKill();
	}

	#region CallBacks

	/// <summary>
	/// Each command click only hides the menu here.
	/// </summary>
	public void OnVisitButtonClick(tk2dUIItem uiItem)
	{
		SetHide();
	}

	public void OnKickOutButtonClick(tk2dUIItem uiItem)
	{
		SetHide();
	}

	public void OnPromoteButtonClick(tk2dUIItem uiItem)
	{
		SetHide();
	}

	public void OnDemoteButtonClick(tk2dUIItem uiItem)
	{
		SetHide();
	}

	#endregion
}
