/*
 * Sets the text of whichever TextMesh or TextMeshPro is on this object to string-table entry
 * DBStrID. It then asks any outline or shadow text component on the object to refresh its font.
 */
using UnityEngine;


using TMPro;

public class MitTextDBStr : MonoBehaviour
{
	public int DBStrID = -1;
	
	
	/// <summary>
	/// A negative ID, including the default -1, leaves the text unchanged and skips the font
	/// refresh. The ContextMenu attribute lets the same method be run from the editor.
	/// </summary>
	[ContextMenu("reloadText")]
	void Start()
	{
		if(DBStrID < 0)
			return;
		{
			TextMesh textMesh = GetComponent<TextMesh>();
			if (textMesh != null) 
			{
				textMesh.text = GameDataDB.StrID(DBStrID);
			}
		}
		{
			TextMeshPro textMesh = GetComponent<TextMeshPro>();
			if (textMesh != null) 
			{
				textMesh.text = GameDataDB.StrID(DBStrID);
			}
		}
		{
			
			MitOutlineText otlText = GetComponent<MitOutlineText>();
			if (otlText != null) 
			{
				otlText.UpdateFont();
			}
		}

		{
			MitShadowText shadowText = GetComponent<MitShadowText>();
			if (shadowText != null) 
			{
				shadowText.UpdateFont();
			}
		}
	}

	void Update() 
	{
	}
	
	
}
