/*
 * One entry of a drop-down menu. SetData sets its label, and SetSelected shows the background
 * sprite only while the entry is selected. Start hooks the button to the click handler.
 */
using System;
using UnityEngine;

public class cUI_ScrollDownMenuSlot : MonoBehaviour
{
	public TextMesh m_Text;	
	public tk2dUIItem m_BG_Button;
	public tk2dSprite m_BG;
	
	private DateTime m_CreateTime;
	
	void Start()
	{
		m_BG_Button.OnClickUIItem += OnClickItemButton;
	}
	
	public void SetData(string stringToShow)
	{
		m_Text.text = stringToShow;
	}
	
	public void SetSelected(bool isSelected)
	{
		if(isSelected)
		{
			m_BG.gameObject.SetActive(true);
		}
		else
		{
			m_BG.gameObject.SetActive(false);
		}
	}
	
	public void OnClickItemButton(tk2dUIItem uiItem)
	{
		
	}
	
}
