/*
 * Base gacha summon slot. Init finds every child widget by path under the slot object and hides
 * the icon; the other methods use these fields, so Init must run first. SetData fills the name and
 * the star range from an item-mall entry and its gacha template. SetTexture shows a loaded icon,
 * and SetSelectContentVisible toggles the selected frame and a pulsing scale tween. A set of
 * blocker objects disables the slot's tk2dUIItem while any blocker is registered, and the last
 * removal enables it again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 召喚基本欄位
/// </summary>
public class cUI_SummonBaseSlot
{
	public tk2dUIItem m_Base;
	public GameObject m_ButtonGraphic;
	public GameObject m_SelectedFrame;
	
	public tk2dTextMesh m_DebugGUIDText;
	public TextMesh m_NameText;
	public GameObject m_StarSprite;
	public GameObject m_StarSprite2;
	public TMPro.TextMeshPro m_StarText;
	public TMPro.TextMeshPro m_StarText2;
	public tk2dSpriteFromTexture m_IconSprite;
	public int m_GUID;
	
	public bool m_IsBigSlot;
	
	/// <summary>
	/// Objects that currently block input on this slot; nulls and duplicates are never added.
	/// </summary>
	private List<GameObject> m_BaseDisableCallList = new List<GameObject>();
	
	#region Block input when click, just prevent one finger
	
	public void AddBaseDisableBaseCallList(GameObject aGameobject)
	{
		if(aGameobject == null)
			return;

		if(m_BaseDisableCallList.Contains(aGameobject) == true)
			return;
		
		m_BaseDisableCallList.Add(aGameobject);
		
		if(m_BaseDisableCallList.Count > 0)
		{
			m_Base.enabled = false;
		}
	}
	
	public void RemoveBaseDisableBaseCallList(GameObject aGameobject)
	{
		if(aGameobject == null)
			return;

		if(m_BaseDisableCallList.Contains(aGameobject) == false)
			return;
		
		m_BaseDisableCallList.Remove(aGameobject);
		
		// The slot is enabled again only when the last blocker leaves, e.g. after two adds and one
		// remove it stays disabled.
		if(m_BaseDisableCallList.Count == 0)
		{
			m_Base.enabled = true;
		}
	}
	
	#endregion

	public virtual void Init(GameObject GameObjectParent)
	{
		m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
		
		m_DebugGUIDText = GameObjectParent.transform.Find("ButtonGraphic/DebugGUIDText").GetComponent<tk2dTextMesh>();
		m_DebugGUIDText.text = "GUID 0";
		m_ButtonGraphic = GameObjectParent.transform.Find("ButtonGraphic").gameObject;
		m_SelectedFrame = GameObjectParent.transform.Find("ButtonGraphic/SelectedFrame").gameObject;
		m_NameText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/NameText").GetComponent<TextMesh>();
		m_StarSprite = GameObjectParent.transform.Find("ButtonGraphic/SingleStarContent/StarSprite").gameObject;
		m_StarSprite2 = GameObjectParent.transform.Find("ButtonGraphic/SingleStarContent/StarSprite2").gameObject;
		m_StarText = GameObjectParent.transform.Find("ButtonGraphic/SingleStarContent/StarValueText").GetComponent<TMPro.TextMeshPro>();
		m_StarText2 = GameObjectParent.transform.Find("ButtonGraphic/SingleStarContent/StarValueText2").GetComponent<TMPro.TextMeshPro>();
		m_IconSprite = GameObjectParent.transform.Find("ButtonGraphic/IconSprite").GetComponent<tk2dSpriteFromTexture>();
		m_IconSprite.gameObject.SetActive(false);
	}
	
	public void SetSelectContentVisible(bool bShow)
	{
		//原本選中是外框變顏色，但是新美術圖要用一張選中框把原本的整個蓋掉
		m_SelectedFrame.SetActive(bShow);
		
		// Scale and z are reset first, so a call with false undoes an earlier selected look.
		m_ButtonGraphic.transform.localScale = new Vector3(1f, 1.0f, 1.0f);
		Vector3 pos1 = m_ButtonGraphic.transform.localPosition;
		pos1.z = -0.001f;
		m_ButtonGraphic.transform.localPosition = pos1;
		
		if(bShow == true)
		{
			//graphic z change
			pos1.z = -7f;
			m_ButtonGraphic.transform.localPosition = pos1;
			
			// The tween id is the name of the slot's great-grandparent object; killing it before
			// starting stops an earlier tween under that id from running alongside the new one.
			string name = this.m_Base.transform.parent.parent.parent.name;
			
			Holoville.HOTween.HOTween.Kill(name);
			
			// The pulse starts at y scale 1.02 and targets 0.97 over 0.6.
			m_ButtonGraphic.transform.localScale = new Vector3(1f, 1.02f, 1.0f);
				
			Vector3 targetScale = new Vector3(0.97f, 0.97f, 1.0f);
			SpriteHelper.ScaleToYoyo(m_ButtonGraphic.transform, targetScale, 0.6f, 0f, name);		
		}
	}
	
	public virtual void SetData(S_ItemMall_Tmp sData)
	{
		if(sData == null)
			return;
		
		m_GUID = sData.GUID;
		
		// Once real data arrives, the debug GUID label is cleared and hidden.
		m_DebugGUIDText.text = string.Empty;
		m_DebugGUIDText.gameObject.SetActive(false);
		
		S_Gacha_Tmp sGachaData = GameDataDB.GachaDB.GetData(sData.GUID);
		
		// With no template this returns after m_GUID is updated, leaving the name and stars as
		// before.
		if(sGachaData == null)
		{
			Debug.Log("找不到轉蛋的樣板資料，GUID: "+sData.GUID);
			return;
		}
		
		m_NameText.text = TextMeshHelper.WarpWord(sData.Name_CH, 12); 
		
		// Positions are shifted by one for display, e.g. positions 2 and 2 show a single star
		// value "3".
		int value1 = sGachaData.GetMinLvPos() +1;
		int value2 = sGachaData.GetMaxLvPos() +1;
		
		m_StarSprite.SetActive(false);
		m_StarSprite2.SetActive(false);
		m_StarText.gameObject.SetActive(false);
		m_StarText2.gameObject.SetActive(false);
		
		if(value1 == value2)
		{
			m_StarSprite.SetActive(true);
			m_StarText.gameObject.SetActive(true);
			m_StarText.text = string.Format("{0:N0}", value1);
		}
		else
		{
            string l_StarStr = string.Format("{0:N0}~", value1);
			
			m_StarSprite2.SetActive(true);
			m_StarText2.gameObject.SetActive(true);
			
			// A top value of 6 or more is shown as one less with a plus, e.g. 3 and 6 give "3~5+",
			// while 3 and 4 give "3~4".
			if(value2 >= 6)
			{
                l_StarStr += string.Format("{0:N0}+", value2 - 1);
			}
			else
			{
				l_StarStr += string.Format("{0:N0}", value2);
			}
			m_StarText2.text = l_StarStr;
		}
	}
	
	/// <summary>
	/// Does nothing here; subclasses may override it.
	/// </summary>
	public virtual void SetEmpty(){}
	
	public void SetTexture(Texture texture)
	{
		if(m_IconSprite != null)
		{
			m_IconSprite.gameObject.SetActive(true);
			// Builds the sprite from the texture at 1 pixel per meter, anchored at its centre.
			m_IconSprite.Create (tk2dSpriteCollectionSize.PixelsPerMeter (1), texture, tk2dBaseSprite.Anchor.MiddleCenter);
		}
	}
}
