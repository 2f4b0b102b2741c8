/*
 * Extends the ball slot with a PVP rival's details: Init must run first to find the PVPBG child
 * and its level and name texts, then SetData keeps the rival and shows both.
 */
using UnityEngine;

public class cUI_PVPBallSlot : cUI_BallBaseSlot
{
	public GameObject m_PVPBG;
	public TMPro.TextMeshPro m_PlayerBuildLevelText;
	public TextMesh m_NameText;
	
	public S_PvpRivalData m_PvpRivalData;
	
	public override void Init(tk2dUIItem GameObjectParent)
	{
		base.Init(GameObjectParent);
		
		m_PVPBG = GameObjectParent.transform.Find("PVPBG").gameObject;
		
		m_PlayerBuildLevelText = m_PVPBG.transform.Find("PlayerBuildLevel/PlayerBuildLevelText").GetComponent<TMPro.TextMeshPro>();
		m_NameText = m_PVPBG.transform.Find("NameText").GetComponent<TextMesh>();
	}
	
	public void SetData(S_PvpRivalData sData)
	{
		// A null rival leaves the stored data and both texts as they were.
		if(sData == null)
			return;
		
		m_PvpRivalData = sData;
		
		// N0 adds group separators, e.g. level 1234 shows "1,234" under an en-US culture.
		m_PlayerBuildLevelText.text = string.Format("{0:N0}", sData.gameLv);
		m_NameText.text = sData.roleName;
	}
}
