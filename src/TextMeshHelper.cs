/*
 * Inserts line breaks into a string so that no line is wider than lineWidth. CJK ideographs and
 * the listed full-width punctuation count as two units, and every other character counts as one.
 * Rich-text tags starting with a listed prefix are copied through to their '>' without adding
 * width. A "[L...]" label becomes a line break, and an existing "\n" restarts the count.
 */
using UnityEngine;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;


public class TextMeshHelper {
	public TextMeshHelper()
	{}
	
	/// <summary>
	/// 單字自動斷行
	/// </summary>
	public static string WarpWord(string originalWord, int lineWidth)
	{
		// Width is the running width of the current output line and drops back to 0 whenever a
		// line break is written.
		StringBuilder sb = new StringBuilder();
		
		Regex MacthPattern = new Regex(@"[，。；？~！：‘“”’【】（）『』～…]");
		List<string> HandlePattern = new List<string>();
		List<string> JumpPattern = new List<string>();
		List<string> LabelPattern = new List<string>();
		
		// The prefixes are tried in three groups in this order, and the first match wins: a
		// literal newline, then tag openings, then the label marker.
		HandlePattern.Add("\n");
		JumpPattern.Add("<b");
		JumpPattern.Add("<i");
		JumpPattern.Add("<size");
		JumpPattern.Add("<color=");
		JumpPattern.Add("<material=");
		JumpPattern.Add("<quad material");
		JumpPattern.Add("</");
		LabelPattern.Add("[L");
			
		int Width = 0;
		
		char[] chars = originalWord.ToCharArray();
		for (int i = 0; i < chars.Length; i++)
		{
			if (chars[i] >= '\u4E00' && chars[i] <= '\u9FA5')
			{
				Width += 2;
				if (Width > lineWidth)
				{
					// Stepping i back makes the loop handle the same character again as the first
					// one on the new line. With lineWidth 4 and "中文字", 中 and 文 bring Width to 4,
					// and 字 would make 6, so the result is "中文\n字".
					i--;
					sb.Append("\n");
					Width = 0;
					continue;
				}
				else
					sb.Append(chars[i]);    
			}
			else if (MacthPattern.IsMatch(chars[i].ToString()))
			{
				Width += 2;
				if (Width > lineWidth)
				{
					i--;
					sb.Append("\n");
					Width = 0;
					continue;
				}
				else
					sb.Append(chars[i]);    
			}
			else
			{
				// The unit is added before the prefix checks, and the tag and label branches take
				// it back with Width-- so markup adds no width.
				Width ++;
				
				string Pattern = string.Empty;
				bool enumKeyword = false;
				bool jumpKeyword = false;
				bool lebelKeyword = false;
				
				string Remain = originalWord.Substring(i);
				
				foreach (var item in HandlePattern)
				{
					if (Remain.Length < item.Length)
						continue;
					
					string word = originalWord.Substring(i, item.Length);
					if (word == item)
					{
						Pattern = word;
						enumKeyword = true;
						break;
					}
				}
			
				if (Pattern == string.Empty)
				{
					foreach (var item in JumpPattern)
					{
						if (Remain.Length < item.Length)
							continue;
						
						string word = originalWord.Substring(i, item.Length);
						if (word == item)
						{
							Pattern = word;
							jumpKeyword = true;
							break;
						}
					}
				}
;
				
				if (Pattern == string.Empty)
				{
					foreach (var item in LabelPattern)
					{
						if (Remain.Length < item.Length)
							continue;
						
						string word = originalWord.Substring(i, item.Length);
						if (word == item)
						{
							Pattern = word;
							lebelKeyword = true;
							break;
						}
					}
				}
				
				if (enumKeyword == true)
				{
					Width --;
					
					if (Pattern == "\n")
					{
						sb.Append(Pattern);
						Width = 0;
						continue;
					}
				}
				else if (jumpKeyword == true)
				{
					string pattern = originalWord.Substring(i);
					int Index = pattern.IndexOf(">");
					
					if (Index >= 0)
					{
						Width --;
						
						// Copies the tag from '<' through '>' and moves i onto the '>', so the
						// loop's i++ resumes after it. For "<b>x", Index is 2 and chars 0–2 are
						// copied.
						for (int j = i; j <= i + Index; j++)
						{
							sb.Append(chars[j]);
						}
						i=i+Index;
						continue;
					}
				}
				else if (lebelKeyword == true)
				{
					string pattern = originalWord.Substring(i);
					int Index = pattern.IndexOf("]");
					
					if (Index >= 0)
					{
						Width --;
						
						if (Pattern == "[L")
						{
							// Skipping i to the closing ']' means the label text is never written;
							// only the line break replaces it.
							i=i+Index;

							sb.Append("\n");
							Width = 0;
							continue;
						}
					}
				}
				else if (Width > lineWidth)
				{
					i--;
					sb.Append("\n");
					Width = 0;
					continue;
				}
				else
					sb.Append(chars[i]);    
			}
		}
		return sb.ToString();
	}
}
