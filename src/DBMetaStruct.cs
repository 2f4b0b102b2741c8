/*
 * Defines table record types that each implement I_BaseDBF: GetGUID returns the record's GUID, and
 * ParseJson reworks values already held in the instance's fields. Several ParseJson bodies pass a
 * Chinese/English field pair to GameDataDB.TransStringByLanguageType and store the result in the
 * first field. Some also turn each "[L]" marker into a newline. The trap record reads five
 * numbered EnableLv and Cost keys from the raw JSON, the dialogue record turns its effect
 * parameter into a time or a colour, and the ad record converts its begin and end strings into
 * times shifted by the server time zone.
 */
using System;
using System.Collections.Generic;

public class S_Trap_Tmp : I_BaseDBF
{
	public int GUID;
	public string Name_EN;
	public string Name_CH;
	public string Note_EN;
	public string Note_CH;
	public int Order;
	public int Level;
	public int MaxLevel;
	public string UnitResID;
	public ENUM_TrapType TrapType;
	public ENUM_TrapTriggerType TriggerType;
	public ENUM_TrapTriggerableUnit TriggerableUnit;
	public ENUM_TrapEffectType EffectType;
	public int TriggerInterval;
	public ENUM_AttackType AttackType;
	public int SkillID;
	public int Attack;
	public int PhysicalAtk_Per;
	public int MagicAtk_Per;
	public int AirAtk_Per;
	public int GroundAtk_Per;
    /// <summary>
    /// Index i holds the value read from key EnableLv_{i+1}. Each ParseJson call appends five
    /// entries, so the list holds exactly five only when ParseJson runs once on a fresh instance.
    /// </summary>
    public List<int> EnableLv = new List<int>();
    public List<int> Cost = new List<int>();
	public int TipGUID;
	public int GetGUID() { return GUID; }
	public void ParseJson(string JsonString, I_BaseDBF Record)
	{
		// ParseJson stops before any work unless Record is an S_Trap_Tmp. NewRecord is used only
		// for this check, and every later change goes to this instance.
		S_Trap_Tmp NewRecord = Record as S_Trap_Tmp;
		if (NewRecord==null) return;
		// The result replaces Name_CH while Name_EN keeps its value; Note_CH below follows the
		// same pattern.
		Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
		Note_CH = GameDataDB.TransStringByLanguageType(Note_CH, Note_EN);

		JsonData2 jsonData = new JsonData2(JsonString);
		// Reads suffixes 1 to 5. For i = 0 the keys are EnableLv_1 and Cost_1, and for i = 4 they
		// are EnableLv_5 and Cost_5, so Cost[i] and EnableLv[i] always share a suffix.
		for (int i=0; i<5; i++)
		{
			int enableLv = ParseTools.ParseInt(jsonData, string.Format("EnableLv_{0}", i+1));
			EnableLv.Add(enableLv);
			int cost = ParseTools.ParseInt(jsonData, string.Format("Cost_{0}", i+1));
			Cost.Add(cost);
        }
	}
}

public class S_Tip_Tmp : I_BaseDBF
{
	public int GUID;
	public string TipText;
	public string TipText_EN;

	public int GetGUID() { return GUID; }
	public void ParseJson(string JsonString, I_BaseDBF Record)
	{
		// TipText takes the translation result and TipText_EN is left unchanged.
		TipText = GameDataDB.TransStringByLanguageType(TipText, TipText_EN);
	}
}

public class S_Sound_Tmp : I_BaseDBF {

	public int GUID;
	public int DelayTime;
	public int Loop;
	public string SoundName;
	
	public int GetGUID() { return GUID; }
	public void ParseJson(string JsonString, I_BaseDBF Record)
	{
	}
}

public class S_UserGuide_Tmp : I_BaseDBF
{
	public int GUID;
	public string Name;
	public string BaseUIName;
	public string UIElementName;
	public string GUIName;
	public string Desc1;
    public string Desc1_EN;
	public string Desc2;
	public string Desc3;
	public string Desc4;
	public string Desc5;
	public string Desc6;
	public string Desc7;
	public string Desc8;
	public string Desc9;
	public string Desc10;
	public int NextID;
	public int UseBG;
	public string EndAction;	
	public int LinkDelayTime;	
	public int DialogueID;	
	public int UserGuideFlag;

	public int GetGUID() { return GUID; }
	public void ParseJson(string JsonString, I_BaseDBF Record)
	{
        // Only Desc1 has an English counterpart, so only Desc1 is translated. Translation runs
        // before the marker replacement, so the "[L]" markers are converted in whichever text the
        // translation returned.
        Desc1 = GameDataDB.TransStringByLanguageType(Desc1, Desc1_EN);
		// Each of the ten descriptions has every "[L]" replaced; for example "A[L]B" becomes A, a
		// newline, then B.
		TransString(ref Desc1);
		TransString(ref Desc2);
		TransString(ref Desc3);
		TransString(ref Desc4);
		TransString(ref Desc5);
		TransString(ref Desc6);
		TransString(ref Desc7);
		TransString(ref Desc8);
		TransString(ref Desc9);
		TransString(ref Desc10);
	}

	private void TransString(ref string TargetStr)
	{
		// Null and empty strings are returned unchanged.
		if (TargetStr==null || TargetStr.Length==0) return;
		if (TargetStr!=null)
		{
			TargetStr = TargetStr.Replace("[L]", "\n");
		}
	}
}

public class S_UserGuideFS_Tmp : I_BaseDBF
{
	public int GUID;
	public string Name;
	public string FuncName;
	public int CondType;
    public int Cond;
	public int UnitCheck;
	public string PVEMap;
	public int UserGuideID;
    public int RelativeGUID;

	public int GetGUID() { return GUID; }
	public void ParseJson(string JsonString, I_BaseDBF Record)
	{
	}
}

public class S_Dialogue_Tmp : I_BaseDBF
{
	public int GUID;
	public string Name;
	public string Note;
	public int Position;
	public string ShowName;
    public string ShowName_EN;
	public string HeadImage;
	public ENUM_FadeInType emHeadImageFadeInType;
	public float FadeInParam;
	public ENUM_FadeInType emHeadImageFadeOutType;
	public float FadeOutParam;
	public string BGImage;
	public float WaitTime;
	public int NextID;
	public string SpeechContent;
    public string SpeechContent_EN;
	public string SoundEffect;
	public ENUM_DialogueEffect emEffectType;
	public string EffectParam;
	public float fEffectParam_Time;
	public UnityEngine.Color fEffectParam_Color;
	public int UserGuideID;
	public int Flip;


	public int GetGUID() { return GUID; }
	public void ParseJson(string JsonString, I_BaseDBF Record)
	{
        // ShowName and SpeechContent are both translated first, and only then do SpeechContent's
        // "[L]" markers become newlines.
        ShowName = GameDataDB.TransStringByLanguageType(ShowName, ShowName_EN);
        SpeechContent = GameDataDB.TransStringByLanguageType(SpeechContent, SpeechContent_EN);
		if (SpeechContent!=null) { SpeechContent = SpeechContent.Replace("[L]", "\n"); }

		// Only the shake and colour effect types set a parameter. Any other effect type leaves
		// fEffectParam_Time and fEffectParam_Color as they were.
		switch(emEffectType)
		{
			case ENUM_DialogueEffect.ImageIcon_Shark:
			case ENUM_DialogueEffect.Screen_Shark:
			{
				// If EffectParam does not parse as a float in the current culture, TryParse sets
				// fEffectParam_Time to 0; "1.5" gives 1.5.
				float.TryParse(EffectParam, out fEffectParam_Time);
			}break;
			case ENUM_DialogueEffect.ImageIcon_Color:
			case ENUM_DialogueEffect.Screen_Color:
			{
				// The name is lower-cased, so "Red" and "RED" both match "red". Any name not
				// listed keeps the white default.
				string TmpColor = EffectParam.ToLower();
				fEffectParam_Color = UnityEngine.Color.white;
				if (TmpColor=="black") fEffectParam_Color = UnityEngine.Color.black;
				if (TmpColor=="blue") fEffectParam_Color = UnityEngine.Color.blue;
				if (TmpColor=="cyan") fEffectParam_Color = UnityEngine.Color.cyan;
				if (TmpColor=="gray") fEffectParam_Color = UnityEngine.Color.gray;
				if (TmpColor=="green") fEffectParam_Color = UnityEngine.Color.green;
				if (TmpColor=="grey") fEffectParam_Color = UnityEngine.Color.grey;
				if (TmpColor=="red") fEffectParam_Color = UnityEngine.Color.red;
				if (TmpColor=="yellow") fEffectParam_Color = UnityEngine.Color.yellow;
			}break;
		}
	}
}

public class S_CitizenDialogueNo_Tmp : I_BaseDBF {  

	public int GUID;
	public int DialogueID;
	
	public int GetGUID() { return GUID; }
	public void ParseJson(string JsonString, I_BaseDBF Record)
	{
	}
}

public class S_LoadingTip_Tmp : I_BaseDBF {

	public int GUID;
	public int EnableLv;
	public int DisableLv;
	public string Text_EN;
	public string Text_CH;
	public int TmpID;
	
	public int GetGUID() { return GUID; }
	public void ParseJson(string JsonString, I_BaseDBF Record)
	{
		Text_CH = GameDataDB.TransStringByLanguageType(Text_CH, Text_EN);
	}
}

public class S_Texture_Tmp : I_BaseDBF {
	
	public int GUID;
	public string TextureName;
	
	public int GetGUID() { return GUID; }
	public void ParseJson(string JsonString, I_BaseDBF Record)
	{
	}
}

public class S_AD_Tmp : I_BaseDBF {
	
	public int GUID;
	public string TextureID_TW;
	public string TextureID_CN;
	public string TextureID_EN;
	public string BeginTime;
	public string EndTime;
	public int DontBother;	
	public int ButtonType;
	public int ItemmallID;	
	public string Link;

	
	public int GetGUID() { return GUID; }
	public void ParseJson(string JsonString, I_BaseDBF Record)
	{
	}

	public System.DateTime GetBeginTime()
	{
		// Parses BeginTime with Convert.ToDateTime in the current culture, which throws
		// FormatException on text it cannot read, then subtracts m_ServerTimeZone hours. For
		// example, with m_ServerTimeZone = 8, a parsed 12:00 becomes 04:00.
		return Convert.ToDateTime(BeginTime).AddHours(-Project2App.instance.m_ServerTimeZone);
	}
		
	public System.DateTime GetEndTime()
	{
		// EndTime gets the same parsing and time-zone shift, so begin and end stay on one clock.
		return Convert.ToDateTime(EndTime).AddHours(-Project2App.instance.m_ServerTimeZone);
	}
}
