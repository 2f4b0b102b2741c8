/*
 * Closes the topmost open menu when a mouse click lands on empty background. Menus add themselves
 * with AddOpenUI when they open and take themselves off with RemoveOpenUI, which keeps a stack
 * with no duplicates. Update follows press and release pairs, and it ignores input while the
 * exchange info popup, the user guide or the wait screen is showing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[PrefabAttribute("Prefabs/HUD/Menu/RootMenu")]
public class GUIRoot : Singleton<GUIRoot>
{
	private tk2dUIItem	m_KeyDownUIItem;

	private	List<cSingleton>	m_OpenUIList	= new List<cSingleton>();

	protected virtual void Awake()
	{
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(GUIExchangeInfo.m_IsAwake == true && GUIExchangeInfo.instance.m_Info.m_From_type != eExchangeInfoType.NONE)
		{
			// Clears any stored press, so a release after the exchange popup closes is not treated
			// as a click that began on an item.
			m_KeyDownUIItem	= null;
			return;
		}

		if(GUIUserGuide.m_IsAwake == true && GUIUserGuide.instance.gameObject.activeInHierarchy == true)
		{
			return;
		}

		if(GUIWaitServerResponse.m_IsAwake == true && GUIWaitServerResponse.instance.gameObject.activeInHierarchy == true)
		{
			return;
		}

		if(Input.GetKeyDown(KeyCode.Mouse0) == true)
		{
			tk2dUIItem	uiItem	= GUIExchangeInfo.RaycastForUIItemIgnoreUIMask();

			if(uiItem != null)
			{
				// Remembers that the press began on a UI item, so the matching release is consumed
				// rather than read as a background click.
				m_KeyDownUIItem	= uiItem;
			}
		}
		else if(Input.GetKeyUp(KeyCode.Mouse0) == true)
		{
			if(m_KeyDownUIItem != null)
			{
				m_KeyDownUIItem	= null;
				return;
			}

			tk2dUIItem	uiItem	= GUIExchangeInfo.RaycastForUIItemIgnoreUIMask();

			if(uiItem == null)
			{
				// Only a release with no UI item under the pointer, after a press that did not
				// start on one, closes the topmost menu.
				OnRootMouseUp();
			}

			m_KeyDownUIItem	= null;
		}
	}
	
	public override void Open()
	{
		gameObject.SetActive(true);
	}

	public override void Close()
	{
		base.Close();
	}

	public void	AddOpenUI(cSingleton gui)
	{
		int		index	= m_OpenUIList.IndexOf(gui);

		if(index != -1)
		{
			return;
		}

		m_OpenUIList.Add(gui);
	}
	public void RemoveOpenUI(cSingleton gui)
	{
		int		index	= m_OpenUIList.IndexOf(gui);

		if(index == -1)
		{
			return;
		}

		m_OpenUIList.RemoveAt(index);
	}

	public void	OnRootMouseUp()
	{
		if(m_OpenUIList.Count == 0)
		{
			return;
		}


		int index = m_OpenUIList.Count - 1;
		cSingleton gui	= m_OpenUIList[index];

        // Keeps the mini citizen list open and shows a message when it is on top for a bunker with
        // no guard and guide 16 has not been played.
        if (gui == GUICitizenListNew_Mini.instance && GUIBuilding.instance.m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker && 
            GUIUserGuide.instance.UserGuidePlayedCheckByGUID(16) == false && GUIBuilding.instance.isHaveguard == false)
        {
            GUIMessageBox.instance.Show(GameDataDB.StrID(1719), GameDataDB.StrID(1718), ENUM_MessageBoxType.OK);
            return;
        }

		m_OpenUIList.RemoveAt(index);
		gui.CloseEX();
	}
}
