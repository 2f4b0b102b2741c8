/*
 * Lays out a TextMesh's text to fit MaxWidth, and MaxHight when it is positive, by measuring
 * renderer bounds while text is added piece by piece. Update runs the layout whenever NeedsLayout
 * is set and the object is active. It strips rich-text tags and newlines with RemoveHTMLCode,
 * wraps with StringWrap (which uses BreakPartIfNeeded for words wider than a line), then restores
 * the tags with InsertHTMLCode. The mesh text serves as scratch space for every measurement.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// One removed tag: m_Pos is its index in the text with earlier tags and newlines taken out, and
/// m_Data is the tag text.
/// </summary>
public class PosData
{
	public int m_Pos;
	public string m_Data;
}

[RequireComponent(typeof(TextMesh))]
public class SmartTextMesh : MonoBehaviour
{
	public TextMesh TheMesh;
	public string UnwrappedText;
	public bool NeedsLayout = true;
	/// <summary>
	/// Width in renderer.bounds world units; zero turns wrapping off.
	/// </summary>
	public float MaxWidth;
	public float MaxHight;
	public bool ConvertNewLines;
	public bool WrapString = true;
	/// <summary>
	/// StringWrap sets this once the text exceeds MaxHight, which stops further wrapping in Update.
	/// </summary>
	private bool TextmeshTooHigh = false;
	
	private List<PosData> m_HTMLPos = new List<PosData>();

	private List<int> m_BreakLinePos = new List<int>();
	
	void Awake()
	{
	}

	void Start()
	{
	}

	/// <summary>
	/// Returns part unchanged if it fits; otherwise it cuts greedy prefixes that fit. For example,
	/// "abcdef" with room for four characters: i reaches 5, overflows and steps back to 4, giving
	/// "abcd" and a newline, then "ef" fits. The mesh text is restored before returning.
	/// </summary>
	string BreakPartIfNeeded(string part)
	{
		string originalString = TheMesh.text;

		try
		{
			TheMesh.text = part;
		}
		catch (ArgumentException e)
		{
			string debugString = String.Format("{0}",e.Message);
			Debug.LogError(debugString);
		}

		
		if (TheMesh.renderer.bounds.size.x > MaxWidth)
		{
			string tempString = part;
			part = "";
			
			while (true)
			{
				// Starting at 2 keeps at least one character per line even when one character
				// alone is too wide, so the loop always advances.
				int i = 2;
				
				for (; i <= tempString.Length; i++)
				{
					TheMesh.text = tempString.Substring(0, i);
					
					if (TheMesh.renderer.bounds.size.x > MaxWidth)
					{
						i--;
						break;
					}
				}
				
				if (i >= tempString.Length)
				{
					part += tempString;
					break;
				}
				
				part = part + tempString.Substring(0, i) + Environment.NewLine;
				tempString = tempString.Substring(i); 
			}
			
			part = part.TrimEnd();
		}
		
		TheMesh.text = originalString;
		
		return part;
	}
	
	/// <summary>
	/// Appends words to the mesh text, which holds the current line. When a word, or the line plus
	/// a newline, is too wide, the line so far goes to stringList and the word starts a new line.
	/// After each word, all lines are measured against MaxHight. The mesh text is finally rebuilt
	/// from stringList plus, unless too high, the current line.
	/// </summary>
	void StringWrap(string inputString, bool addSpace)
	{
		string originalString = TheMesh.text;
		string newString = inputString;
		string[] parts = newString.Split(' ');
		string spaceString;
		string tempString = TheMesh.text;
		string tempString2 = null;
		List <string> stringList = new List<string>();
		
		if (addSpace)
		{
			spaceString = " ";
		}
		else
		{
			spaceString = "";
		}
		
		for (int i = 0; i < parts.Length; i++)
		{
			string part = BreakPartIfNeeded(parts[i]);
			
			if (i == parts.Length - 1)
			{
				spaceString = "";
			}

			TheMesh.text += part + spaceString;
			
			if (TheMesh.renderer.bounds.size.x > MaxWidth)
			{
				stringList.Add(originalString + Environment.NewLine);
				originalString = "";
				TheMesh.text = part + spaceString;
			}
			else
			{
				string check = TheMesh.text;
				TheMesh.text += Environment.NewLine;

				if (TheMesh.renderer.bounds.size.x > MaxWidth)
				{
					int index = check.LastIndexOf(part + spaceString);
					string remaining = check.Substring(index);
					string original = check.Substring(0, index);
					
					stringList.Add(originalString + Environment.NewLine);
					originalString = "";
					TheMesh.text = part + spaceString;
				}
				else
				{
					TheMesh.text = check;
				}
			}

			tempString2 = "";
			for (int j = 0; j < stringList.Count; j++) {
				tempString2 += stringList [j];
			}
			tempString2 += TheMesh.text;

			string tempString3 = TheMesh.text;
			
			TheMesh.text = tempString2;
			if (MaxHight > 0)
			{
				// When too high, the current line, including this word, is left out of the final
				// text.
				if (TheMesh.renderer.bounds.size.y > MaxHight)
				{
					TextmeshTooHigh = true;
					TheMesh.text = tempString3;
					break;
				}
			}

			TheMesh.text = tempString3;
			originalString = TheMesh.text;
		}
		
		tempString2 = TheMesh.text;
		TheMesh.text = "";
		while (stringList.Count > 0) {
			string s_string = stringList[0];
			TheMesh.text += s_string;
			stringList.RemoveAt(0);
		}

		if (!TextmeshTooHigh) {
			TheMesh.text += tempString2;
		}
	}
	
	/// <summary>
	/// Strips tags, matched by the prefixes below up to the next '&gt;', and newlines from
	/// startIndex on, recording each and recursing from the same index. Newlines are reinserted as
	/// the recursion unwinds, so only tags are lost. For example, "&lt;b&gt;ab&lt;/b&gt;" records
	/// ("&lt;b&gt;", 0) and ("&lt;/b&gt;", 2) and returns "ab".
	/// </summary>
	private string RemoveHTMLCode(List<PosData> HTMLPos, List<int> breakLinePos, string originalString, int startIndex)
	{
		string finalString = "";
		char[] stringMesh = originalString.ToCharArray();
		List<string> listHTMLString = new List<string>() {
			"<b",
			"<i",
			"<size",
			"<color=",
			"<material=",
			"<quad material",
			"</",
		};
		
		bool bgetHTMLCode = false;
		bool bgetBreakLine = false;
		
		finalString = originalString;
		int i;
		int insertHTMLPos = -1; 
		for (i = startIndex; i < stringMesh.Length; ++i)
		{
			foreach (string sHTMLString in listHTMLString)
			{
				string subString = originalString.Substring(i);
				
				if (subString.Length < sHTMLString.Length)
				{
					continue;
				}
				
				string getHTMLString = originalString.Substring(i, sHTMLString.Length);
				
				if (sHTMLString == getHTMLString)
				{
					bgetHTMLCode = true;
					break;
				}
			}
			
			if (bgetHTMLCode)
				break;
			
			string subString1 = originalString.Substring(i);
			
			if (subString1.Length < Environment.NewLine.Length)
			{
				continue;
			}
			
			string getEnvironmentString = originalString.Substring(i, Environment.NewLine.Length);
			if (getEnvironmentString == Environment.NewLine)
			{
				bgetBreakLine = true;
				break;
			}		
		}
		if (bgetHTMLCode)
		{
			// An opener with no closing '>' is logged and left in place, and scanning stops there.
			int indexIner = originalString.IndexOf(">", i);
			if (indexIner >= 0) {
				string removeHTMLStirng = originalString.Remove(i, indexIner - i + 1);
				string HTMLCode =  originalString.Substring(i, indexIner - i + 1);
				PosData  temp = new PosData();
				temp.m_Pos = i;
				temp.m_Data = HTMLCode;
				HTMLPos.Add(temp);
				finalString = RemoveHTMLCode(HTMLPos, breakLinePos, removeHTMLStirng, i);			
			}
			else
			{
				MinoLinUtility.DebugErrorLogForUnityEditor("字串可能有誤" + originalString);
			}
		}
		if (bgetBreakLine)
		{
			string removeHTMLStirng = originalString.Remove(i, Environment.NewLine.Length);
			int temp = i; 
			breakLinePos.Add(temp);
			insertHTMLPos = i;
			finalString = RemoveHTMLCode(HTMLPos, breakLinePos, removeHTMLStirng, i);		
		}
	
		if (insertHTMLPos >= 0) {
			finalString = finalString.Insert(insertHTMLPos, Environment.NewLine);
		}
		return finalString;
	}
	
	/// <summary>
	/// Inserts tags from last to first so earlier positions stay valid. Since positions ignore
	/// newlines, newlines before a tag's position are removed, the tag inserted, then the newlines
	/// reinserted in reverse. For example, "ab" gives "ab&lt;/b&gt;" then "&lt;b&gt;ab&lt;/b&gt;".
	/// Positions past the end are skipped.
	/// </summary>
	private string InsertHTMLCode(List<PosData> HTMLPos, string originalString)
	{
		string finalString = originalString;
		List<int> deleteBreakLinePos = new List<int>();
		int breakLinePos = -1;
		
		while (HTMLPos.Count > 0)
		{
			int first = HTMLPos.Count - 1;
			PosData posData = HTMLPos[first];

			do
			{
				breakLinePos = finalString.IndexOf(Environment.NewLine);
				
				if (breakLinePos >= 0 && breakLinePos < posData.m_Pos)
				{
					deleteBreakLinePos.Add(breakLinePos);
					finalString = finalString.Remove(breakLinePos, Environment.NewLine.Length);
				}
			}
			while (breakLinePos != -1 && breakLinePos < posData.m_Pos);
			
			int size = finalString.Length;

			if (posData.m_Pos <= size) {
				finalString = finalString.Insert(posData.m_Pos, posData.m_Data);
			}
			
			while (deleteBreakLinePos.Count > 0)
			{
				int iner_first = deleteBreakLinePos.Count - 1;
				int iner_pos = deleteBreakLinePos[iner_first];
				finalString = finalString.Insert(iner_pos, Environment.NewLine);
				deleteBreakLinePos.RemoveAt(iner_first);
			}	
			HTMLPos.RemoveAt(first);
		}
		
		return finalString;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (!NeedsLayout)
		{
			return;
		}

		if (!TheMesh.gameObject.activeInHierarchy)
		{
			return;
		}
		
		// Cleared here so each request lays out once; an inactive object returned earlier and
		// keeps the flag for a later frame.
		NeedsLayout = false;
		
		if (ConvertNewLines)
		{
			UnwrappedText = UnwrappedText.Replace("\n", Environment.NewLine);
			UnwrappedText = UnwrappedText.Replace("[L]", Environment.NewLine);
			
		}
		
		if (MaxWidth == 0f)
		{
			TheMesh.text = UnwrappedText;
			return;
		}
		
		m_HTMLPos.Clear();
		m_BreakLinePos.Clear();

		// Find out if there's HTML code in string
		string tempString = RemoveHTMLCode(m_HTMLPos, m_BreakLinePos, UnwrappedText, 0);

		tempString= MinoLinUtility.ReplaceSpecialWord( tempString);

		string[] parts = tempString.Split(' ');
		char[] stringMesh = tempString.ToCharArray();

		TheMesh.text = "";
		stringMesh = tempString.ToCharArray();
		string tmpStr = "";
		TextmeshTooHigh = false;
		if (WrapString)
		{
			// Single-byte UTF-8 characters collect in tmpStr and wrap as space-separated words. A
			// multibyte character flushes tmpStr, then wraps alone with no space, so unspaced text
			// can break between such characters.
			for (int i = 0; i < stringMesh.Length; ++i)
			{
				string tmpChar = String.Format("{0}", stringMesh[i]);
				if (Encoding.UTF8.GetBytes (tmpChar ).Length >= 2) {
					if (!string.IsNullOrEmpty (tmpStr)) {
						StringWrap(tmpStr, true);
						tmpStr = "";
					}
					if (Encoding.UTF8.GetBytes (tmpChar ).Length >= 4) {
						tmpChar = "?";
					}
					StringWrap(tmpChar, false);
				} else {
					tmpStr += stringMesh[i];
				}

				if (TextmeshTooHigh) {
					break;
				}
			}

			if (!string.IsNullOrEmpty (tmpStr)) {
				StringWrap(tmpStr, true);
			}
			
			// Bring back HTML code
			if (m_HTMLPos.Count > 0)
			{
				TheMesh.text = InsertHTMLCode(m_HTMLPos, TheMesh.text);
			}
		}
		else
		{
			TheMesh.text = UnwrappedText;
			
			// Overlong unwrapped text keeps its end by dropping leading characters until it fits.
			// For example, "abcdef" with room for three shows "bcdef", "cdef", then "def".
			if (TheMesh.renderer.bounds.size.x > MaxWidth)
			{
				stringMesh = UnwrappedText.ToCharArray();			
				List<char> tempString2 = new List<char>();
				for (int i = 1; i < stringMesh.Length; ++i)
				{
					tempString2.Add(stringMesh[i]);
				}
				Bounds newMeshSize;
				Vector3 meshSize;
				do
				{
					TheMesh.text = "";
					foreach (char s in tempString2)
					{
						TheMesh.text += s;
					}
					tempString2.RemoveAt(0);
					newMeshSize = TheMesh.renderer.bounds;
					meshSize = newMeshSize.size;
										
				} while (meshSize.x > MaxWidth);				
			}
		}
	}
	
	/// <summary>
	/// Runs the layout now instead of next frame; it does nothing unless NeedsLayout is set.
	/// </summary>
	public void ForceUpdate()
	{
		Update();
	}
}
