/*
 * Drives one stage button on a PVE map: Init binds its child graphics by fixed paths under the
 * given object, and SetData or SetEmpty then redraw them. SetData looks up the player's saved
 * result for the stage GUID to fill up to three stars. The disable overlay shows unless the stage
 * passes both the open-condition and open-time checks. Init must run first, since both later
 * methods write to the bound components.
 */
using UnityEngine;

public class cUI_PVEMapSlot
{
	public tk2dUIItem m_Base;
	public tk2dSlicedSprite m_Disable;
	public tk2dTextMesh m_DebugGUIDText;
	public tk2dSprite m_ClearSprite;
	public TextMesh m_StageNameText;
	public tk2dSprite[] m_StarSprite = new tk2dSprite[3];
	public GameObject m_StarContent;
	
	public S_Pve_Tmp m_Data;
	public int m_SlotGUID;
	
	public void Init(GameObject GameObjectParent)
	{
		m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
		m_Disable = GameObjectParent.transform.Find("ButtonGraphic_Disable").GetComponent<tk2dSlicedSprite>();
		
		m_DebugGUIDText = GameObjectParent.transform.Find("ButtonGraphic/DebugGUIDText").GetComponent<tk2dTextMesh>();
		m_DebugGUIDText.text = "GUID 999";
		m_ClearSprite = GameObjectParent.transform.Find("ButtonGraphic/ClearSprite").GetComponent<tk2dSprite>();
		m_ClearSprite.SetSprite("ToggleButton_Star_Off");
		m_StageNameText = GameObjectParent.transform.Find("ButtonGraphic/StageNameText").GetComponent<TextMesh>();
		m_StageNameText.text = "第一關";
		m_StarContent = GameObjectParent.transform.Find("ButtonGraphic/StarContent").gameObject;
		for(int i=0; i < m_StarSprite.Length; i++)
		{
			// Children must be named StarSprite0 to StarSprite2, matching the array's three slots.
			m_StarSprite[i] = m_StarContent.transform.Find("StarSprite" + i).GetComponent<tk2dSprite>();
		}
	}
	
	public void SetData(S_Pve_Tmp sData)
	{
		// A null stage or missing role data returns early, leaving the slot and m_Data as they
		// were.
		if(sData == null)
			return;
		
		C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();
		
		if(roleData == null)
			return;
		
		m_Data = sData;
		
		S_PveLevelData pveLevelData = null;
		roleData.pveLevelData.TryGetValue(sData.GUID, out pveLevelData);
		
		m_StageNameText.text = sData.Name_CH;
		m_DebugGUIDText.text = "GUID " + sData.GUID;
		// All stars are reset first so a reused slot drops the previous stage's stars.
		m_ClearSprite.SetSprite("ToggleButton_Star_Off");
		m_StarSprite[0].SetSprite("Pic_1StarEmpty");
		m_StarSprite[1].SetSprite("Pic_2StarEmpty");
		m_StarSprite[2].SetSprite("Pic_3StarEmpty");
		if (pveLevelData != null)
		{
			// The clamp keeps the loop inside the array: a score of 5 fills three stars, 2 fills
			// stars 0 and 1, and 0 or less leaves everything empty.
			int score = Mathf.Min(pveLevelData.score, 3);
			if(score > 0)
			{
				m_ClearSprite.SetSprite("ToggleButton_Star_On");
				for(int i=0; i < score; i++)
				{
					m_StarSprite[i].SetSprite(string.Format("Pic_{0}StarSolid", i+1));
				}
			}
		}
		
		bool bCanUnlock = (roleData.CheckPveOpenCondition(m_Data) && roleData.CheckPveOpenTime(m_Data));
		
		if(bCanUnlock)
			m_Disable.gameObject.SetActive(false);
		else
			m_Disable.gameObject.SetActive(true);
	}
	
	public void SetEmpty()
	{
		m_Data = null;
		
		m_DebugGUIDText.text = string.Empty;
		m_StageNameText.text = string.Empty;
		m_ClearSprite.SetSprite("ToggleButton_Star_Off");
		m_StarSprite[0].SetSprite("Pic_1StarEmpty");
		m_StarSprite[1].SetSprite("Pic_2StarEmpty");
		m_StarSprite[2].SetSprite("Pic_3StarEmpty");
		
		// With no stage bound, the overlay is always shown.
		m_Disable.gameObject.SetActive(true);
	}
	
}
