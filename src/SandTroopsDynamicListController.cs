/*
 * Wraps each content item made by the base list in a cUI_CSMSandTroopsSlot and fills slots with
 * integer entries from m_DisplayData. CreateListGraphics must run first, since CustomizeListObject
 * finds its slot by matching a slot button's transform to contentRoot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class SandTroopsDynamicListController : DynamicListController
{
	public List<cUI_CSMSandTroopsSlot> m_SlotList = new List<cUI_CSMSandTroopsSlot>();
	public List<int> m_DisplayData = new List<int>();

	public override int GetDisplayDataCount()
	{
		return m_DisplayData.Count;
	}

	public override void CreateListGraphics()
	{
		base.CreateListGraphics();
		int iIndex = 0;
		for (int i = 0; i < m_UnusedContentItems.Count; ++i)
		{
			cUI_CSMSandTroopsSlot item = new cUI_CSMSandTroopsSlot();
			item.Init(m_UnusedContentItems[i].gameObject, iIndex);			
			m_SlotList.Add(item);
			iIndex++;
		}
	}

	protected override void CustomizeListObject(Transform contentRoot, int itemId)
	{
		base.CustomizeListObject(contentRoot, itemId);
		// FindIndex gives -1 when no slot's button is contentRoot, so unknown roots are ignored.
		int iButtonIndex = m_SlotList.FindIndex(r => r.m_Button.transform.Equals(contentRoot));
		if (iButtonIndex < 0)
		{
			return;
		}
		// Ids at or past the data count leave the slot's earlier data unchanged.
		if (itemId < m_DisplayData.Count)
		{
			m_SlotList[iButtonIndex].SetData(m_DisplayData[itemId]);
		}
	}
}
