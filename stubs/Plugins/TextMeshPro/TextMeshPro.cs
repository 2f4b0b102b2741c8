// Stand-in for TextMeshPro (TMPro): the 3D text component keeps its text and colours; no mesh is built.
using UnityEngine;

namespace TMPro
{
	// Colours of the text's four corners.
	public struct VertexGradient
	{
		public Color topLeft;
		public Color topRight;
		public Color bottomLeft;
		public Color bottomRight;

		public VertexGradient(Color color)
		{
			topLeft = topRight = bottomLeft = bottomRight = color;
		}

		public VertexGradient(Color color0, Color color1, Color color2, Color color3)
		{
			topLeft = color0;
			topRight = color1;
			bottomLeft = color2;
			bottomRight = color3;
		}
	}

	public class TextMeshPro : MonoBehaviour
	{
		[SerializeField] string m_text = "";
		[SerializeField] Color m_fontColor = Color.white;
		[SerializeField] Color32 m_faceColor = new Color32(255, 255, 255, 255);
		[SerializeField] VertexGradient m_fontColorGradient = new VertexGradient(Color.white);
		[SerializeField] bool m_enableVertexGradient;
		[SerializeField] float m_fontSize = 36f;
		Bounds m_bounds;

		public string text { get { return m_text; } set { m_text = value ?? ""; } }
		public Color color { get { return m_fontColor; } set { m_fontColor = value; } }
		public Color32 faceColor { get { return m_faceColor; } set { m_faceColor = value; } }
		public VertexGradient colorGradient { get { return m_fontColorGradient; } set { m_fontColorGradient = value; } }
		public bool enableVertexGradient { get { return m_enableVertexGradient; } set { m_enableVertexGradient = value; } }
		public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }

		// Local bounds of the text as last laid out by ForceMeshUpdate.
		public Bounds bounds { get { return m_bounds; } }

		// Lays the text out on one line without a font: each character half the font size wide, one font size high, centred.
		public void ForceMeshUpdate()
		{
			int longest = 0;
			string[] lines = m_text.Split('\n');
			foreach (string line in lines)
				longest = System.Math.Max(longest, line.Length);
			float unit = m_fontSize * 0.1f;
			m_bounds = new Bounds(Vector3.zero, new Vector3(longest * unit * 0.5f, lines.Length * unit, 0f));
		}
	}
}
