/*
 * Fills a trophy row with index, name and amount, centring the amount text and its arrow as one
 * unit. The content can be placed at two heights, and the tip sprite shows only at the raised one.
 */
using UnityEngine;

public class TrophyData
{
	public int m_Index;
	public string m_Name;
	public int m_Amount;	
}

public class cUI_RankTrophySlot : MonoBehaviour
{
	public tk2dSlicedSprite m_BG;
	public tk2dSprite m_Icon;
	public TextMesh m_NameText;
	public TextMesh m_AmountText;
	public tk2dSprite m_AmountArrow;
	public GameObject m_Content;
	public tk2dSprite m_TipSprite;
	
	void Start()
	{
	
	}
	
	public void SetData(TrophyData trophyData)
	{
		m_Icon.SetSprite(string.Format("Trophy{0:00}", trophyData.m_Index));
		m_NameText.text = trophyData.m_Name;
		m_AmountText.text = trophyData.m_Amount.ToString();
		
		// Worked example: text width 40 puts the arrow at x 52; with an arrow half-width of 8 the
		// total is 60, so the text moves to x -30.
		float width = m_AmountText.renderer.bounds.size.x;	
		Vector3 pos = m_AmountArrow.transform.localPosition;
		pos.x = width + 12f;
		m_AmountArrow.transform.localPosition = pos;
		width = width + 12 + m_AmountArrow.renderer.bounds.extents.x;
		pos = m_AmountText.transform.localPosition;
		pos.x = -width/2;
		m_AmountText.transform.localPosition = pos;
	}
	
	public void ResetContentPos()
	{
		Vector3 pos = m_Content.transform.localPosition;
		// Resting height 70 with the tip hidden; MoveUpContentPos uses 97 with the tip shown.
		pos.y = 70f;
		m_Content.transform.localPosition = pos;
		
		m_TipSprite.gameObject.SetActive(false);
	}
	
	public void MoveUpContentPos()
	{
		Vector3 pos = m_Content.transform.localPosition;
		pos.y = 97f;
		m_Content.transform.localPosition = pos;
		
		m_TipSprite.gameObject.SetActive(true);
	}
}
