/*
 * UpdateFont finds the TextMesh, creates four child copies through MitTextCopy on the first call,
 * and copies the text into each in the outline colour. Each copy is offset by m_OutlineWidth along
 * one of s_Directions. LateUpdate does nothing until UpdateFont has run once, then reruns it
 * whenever the first copy's text or font differs.
 */
using UnityEngine;

/// <summary>
/// 文字外框: 在 TextMesh 後方放四份往上下左右偏移的深色複本 (子物件 "Outline0".."Outline3")，
/// UpdateFont 讓複本跟上本文。文字改變時 LateUpdate 也會自動跟上。也以 DalvitixOutlineText 之名使用。
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class MitOutlineText : MonoBehaviour
{
	public Color m_OutlineColor = Color.black;
	public float m_OutlineWidth = 1.0f;

	[System.NonSerialized]
	private TextMesh m_Text;
	[System.NonSerialized]
	private TextMesh[] m_Outlines;

	private static readonly Vector2[] s_Directions = new Vector2[] {
		new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(0, -1)
	};

	public void UpdateFont()
	{
		if (m_Text == null)
			m_Text = GetComponent<TextMesh>();
		if (m_Text == null)
			return;

		if (m_Outlines == null)
		{
			m_Outlines = new TextMesh[s_Directions.Length];
			for (int i = 0; i < s_Directions.Length; i++)
			{
				m_Outlines[i] = MitTextCopy.CreateCopy(transform, "Outline" + i);
			}
		}

		for (int i = 0; i < m_Outlines.Length; i++)
		{
			MitTextCopy.CopyText(m_Text, m_Outlines[i], m_OutlineColor);
			// z 0.1 places every copy slightly farther along local z than the text.
			m_Outlines[i].transform.localPosition = new Vector3(s_Directions[i].x * m_OutlineWidth, s_Directions[i].y * m_OutlineWidth, 0.1f);
		}
	}

	void LateUpdate()
	{
		// Only the first copy is compared, since UpdateFont keeps all four in step.
		if (m_Text != null && m_Outlines != null && (m_Outlines[0].text != m_Text.text || m_Outlines[0].font != m_Text.font))
			UpdateFont();
	}
}
