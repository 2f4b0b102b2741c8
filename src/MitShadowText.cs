/*
 * MitShadowText keeps one child copy named "Shadow" at m_ShadowOffset. MitTextCopy does the work
 * for both text effects: CreateCopy reuses a child that already has the name, so repeated calls do
 * not duplicate it, and CopyText copies text, layout and material. LateUpdate only reacts after
 * UpdateFont has run once, because m_Text is only set there.
 */
using UnityEngine;

/// <summary>
/// 文字陰影: 在 TextMesh 後方放一份偏移的深色複本 (子物件 "Shadow")，UpdateFont 讓複本跟上
/// 本文的文字、字型與排版。文字改變時 LateUpdate 也會自動跟上。也以 DalvitixShadowText 之名使用。
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class MitShadowText : MonoBehaviour
{
	/// <summary>
	/// The alpha is multiplied by the text's alpha: 0.75 on text with alpha 0.5 gives 0.375.
	/// </summary>
	public Color m_ShadowColor = new Color(0.0f, 0.0f, 0.0f, 0.75f);
	public Vector3 m_ShadowOffset = new Vector3(1.0f, -1.0f, 0.1f);

	[System.NonSerialized]
	private TextMesh m_Text;
	[System.NonSerialized]
	private TextMesh m_Shadow;

	/// <summary>
	/// 依本文更新陰影複本 (沒有就建立)
	/// </summary>
	public void UpdateFont()
	{
		if (m_Text == null)
			m_Text = GetComponent<TextMesh>();
		if (m_Text == null)
			return;

		if (m_Shadow == null)
			m_Shadow = MitTextCopy.CreateCopy(transform, "Shadow");

		MitTextCopy.CopyText(m_Text, m_Shadow, m_ShadowColor);
		m_Shadow.transform.localPosition = m_ShadowOffset;
	}

	void LateUpdate()
	{
		// Only text and font are compared, so changes to size, colour or offset need an explicit
		// UpdateFont.
		if (m_Text != null && m_Shadow != null && (m_Shadow.text != m_Text.text || m_Shadow.font != m_Text.font))
			UpdateFont();
	}
}

/// <summary>
/// MitShadowText / MitOutlineText 共用: 建立與複製 TextMesh 複本。
/// </summary>
public static class MitTextCopy
{
	public static TextMesh CreateCopy(Transform parent, string name)
	{
		// Reusing a child with this name keeps a copy that already exists in the hierarchy.
		Transform old = parent.Find(name);
		GameObject copy = old != null ? old.gameObject : new GameObject(name);
		copy.transform.parent = parent;
		copy.transform.localRotation = Quaternion.identity;
		copy.transform.localScale = Vector3.one;
		// The same layer makes the same cameras render the copy.
		copy.layer = parent.gameObject.layer;

		TextMesh textMesh = copy.GetComponent<TextMesh>();
		if (textMesh == null)
			textMesh = copy.AddComponent<TextMesh>();
		if (copy.GetComponent<MeshRenderer>() == null)
			copy.AddComponent<MeshRenderer>();
		return textMesh;
	}

	/// <summary>
	/// 複製文字與排版，顏色取 color (透明度乘上本文的透明度)
	/// </summary>
	public static void CopyText(TextMesh from, TextMesh to, Color color)
	{
		to.text = from.text;
		to.font = from.font;
		to.fontSize = from.fontSize;
		to.fontStyle = from.fontStyle;
		to.characterSize = from.characterSize;
		to.lineSpacing = from.lineSpacing;
		to.tabSize = from.tabSize;
		to.richText = from.richText;
		to.anchor = from.anchor;
		to.alignment = from.alignment;
		to.offsetZ = from.offsetZ;
		color.a *= from.color.a;
		to.color = color;

		Renderer fromRenderer = from.renderer;
		Renderer toRenderer = to.renderer;
		if (fromRenderer != null && toRenderer != null)
		{
			// Sharing the material makes the copy use the font texture. The enabled state is
			// mirrored only at copy time, so hidden text hides its shadow.
			toRenderer.sharedMaterial = fromRenderer.sharedMaterial;
			toRenderer.enabled = fromRenderer.enabled;
		}
	}
}
