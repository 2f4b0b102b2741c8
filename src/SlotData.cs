/*
 * Defines record types for data tables keyed by GUID; two of them hold blocked words, one for
 * names and one for messages. Each ReplaceStr walks its whole rule table in order and lower-cases
 * both the input and each blocked word. It replaces every occurrence with the same number of
 * full-width asterisks, then copies those asterisk positions back into the caller's string.
 * Characters outside a match keep their original case. The method returns true if any rule
 * matched.
 */
using UnityEngine;

public class S_SlotBonusBox_Tmp : I_BaseDBF
{
	public int GUID;
	public int Group;
	public int GiftBoxID;
		
	public int GetGUID()
	{
		return GUID;
	}

	public void ParseJson(string JsonString, I_BaseDBF Record)
	{
		JsonData2 jd = new JsonData2(JsonString);
	}
}

/// <summary>
/// Name rule.
/// 封鎖字串在此紀錄
/// </summary>
public class S_NameRule_Tmp : I_BaseDBF
{
	public int GUID;
	public string Name;
	

	public int GetGUID()
	{
		return GUID;
	}
	
	public void ParseJson(string JsonString, I_BaseDBF Record)
	{
		if(!(Record is S_NameRule_Tmp))
		{
			return;
		}
	}
	
	public override string ToString()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder("GUID:"+GUID);
		sb.Append("\n Name:"+Name);
		return sb.ToString();
	}

	public static bool ReplaceStr(ref string nameStr)
	{
		bool success = false;
		// Resets the table's read order; the loop then reads one record per pass with
		// GetDataByOrder, size passes in all.
		GameDataDB.NameRuleDB.ResetByOrder();
		int size = GameDataDB.NameRuleDB.GetDataSize();
		// Matching runs on a lower-cased copy, so upper-case input still matches a lower-case
		// rule.
		string checkStr = nameStr.ToLower();
		string targetStr = string.Empty;
		for(int i=0;i<size;i++)
		{
			S_NameRule_Tmp nameRuleData = GameDataDB.NameRuleDB.GetDataByOrder();
			if(nameRuleData == null)
			{
				continue;
			}
			targetStr = nameRuleData.Name;
			targetStr = targetStr.ToLower();
			// A rule longer than the current text cannot occur in it, so it is skipped before the
			// Contains check.
			if(checkStr.Length < targetStr.Length)
			{
				continue;
			}
			if(!checkStr.Contains(targetStr))
			{
				continue;
			}
			string hintStr = string.Empty;
			for (int j = 0; j < targetStr.Length; j++)
			{
				hintStr+="＊";
			}
			
			// Replace masks every occurrence at once, e.g. "abcab" with rule "ab" becomes "＊＊c＊＊".
			// Later rules match against this masked text.
			checkStr = checkStr.Replace(targetStr,hintStr);
			success = true;
		}

		//處理原字串中的*
		for(int i=0;i<checkStr.Length; i++)
		{
			// Each masked position in the copy overwrites the same position in the original, e.g.
			// "XAbY" with rule "ab" becomes "X＊＊Y".
			if(checkStr[i] == '＊')
			{
				nameStr = nameStr.Remove(i,1);
				nameStr = nameStr.Insert(i,"＊");
				
			}
		}
		
		return success;
	}
}

/// <summary>
/// Message rule.
/// 封鎖字串在此紀錄
/// </summary>
public class S_MsgRule_Tmp : I_BaseDBF
{
	public int GUID;
	public string Name;
	
	
	public int GetGUID()
	{
		return GUID;
	}
	
	public void ParseJson(string JsonString, I_BaseDBF Record)
	{
		if(!(Record is S_MsgRule_Tmp))
		{
			return;
		}
	}
	
	public override string ToString()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder("GUID:"+GUID);
		sb.Append("\n Name:"+Name);
		return sb.ToString();
	}
	
	/// <summary>
	/// Masks in the same way as S_NameRule_Tmp.ReplaceStr, but reads the message rule table.
	/// </summary>
	public static bool ReplaceStr(ref string msgStr)
	{
		bool success = false;
		GameDataDB.MsgRuleDB.ResetByOrder();
		int size = GameDataDB.MsgRuleDB.GetDataSize();
		string checkStr = msgStr.ToLower();
		string targetStr = string.Empty;
		for(int i=0;i<size;i++)
		{
			S_MsgRule_Tmp msgRuleData = GameDataDB.MsgRuleDB.GetDataByOrder();
			if(msgRuleData == null)
			{
				continue;
			}
			targetStr = msgRuleData.Name;
			targetStr = targetStr.ToLower();
			if(checkStr.Length < targetStr.Length)
			{
				continue;
			}
			if(!checkStr.Contains(targetStr))
			{
				continue;
			}
			string hintStr = string.Empty;
			for (int j = 0; j < targetStr.Length; j++)
			{
				hintStr+="＊";
			}
			
			checkStr = checkStr.Replace(targetStr,hintStr);
			success = true;
		}

		//處理原字串中的*
		for(int i=0;i<checkStr.Length; i++)
		{
			if(checkStr[i] == '＊')
			{
				msgStr = msgStr.Remove(i,1);
				msgStr = msgStr.Insert(i,"＊");
				
			}
		}
		
		return success;
	}
}
