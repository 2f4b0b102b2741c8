/*
 * Keeps one static table of text commands, keyed by lowercased name, and runs handlers for input
 * typed as "/name args". RegCommand stores a handler with its help text. CmdProc splits the input
 * with GetCmdWords in slash mode and looks up the first word in any letter case. It passes the
 * whole word array, command name included, to that handler and returns the handler's result, or
 * false when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;


//------------------------------
//以文字方式所下的指令
//------------------------------
public class ConsoleCommand
{
   public delegate bool CmdFunction(string[] Argc);

   private class CmdManageStruct
   {
       public string Name;
       public string Help;
       public CmdFunction Fun;
   };

   static Dictionary<string, CmdManageStruct> m_Cmds = new Dictionary<string, CmdManageStruct>();

   //Command Register Function
   //指令註冊函數
   public static void RegCommand(string Cmd,CmdFunction Fun,string Help)
   {       
      string StrCmd = Cmd.ToLower();

      CmdManageStruct temp =  new CmdManageStruct();
      temp.Name = StrCmd;
      temp.Fun = Fun;
      temp.Help = Help;
      // A second registration under the same name in any letter case is dropped without notice, so
      // the first handler wins.
      if ( !m_Cmds.ContainsKey( StrCmd ) )
         m_Cmds.Add(StrCmd,temp);
   }
   //Get Cmd Words Function
   public static string[] GetCmdWords(string Str)
   {
      //送出的訊息是否為聊天室指令
      return GetCmdWords(Str, false); 
   }

   public static string[] GetCmdWords(string Str, bool bGMCmd)
   {
      string StrCmd = string.Empty;
      if (bGMCmd)
      {
         // 為了避免與自言自語的字串起衝突，所以要加上'/'的前置碼, 越過非於/後面的就不是指令
         int stringSlashidx = Str.IndexOf("/");
         // Input counts as a command only when '/' is its very first character and at least one
         // more character follows. For example "hi /x" has the slash at index 3 and yields an
         // empty array.
         if (Str.Length < 2 || stringSlashidx == -1 || stringSlashidx > 0)  return new string[]{};
			StrCmd = Str.Substring(1);
      }else
		StrCmd = Str;
		
      char[] delimiterChars = { ' ', ',', '.', ':', '\t' ,'\n'};  //指令分割字符
      // Separators in a row collapse, so "/give 10,,3" gives ["give","10","3"].
      string[] StrWords = StrCmd.Split(delimiterChars,System.StringSplitOptions.RemoveEmptyEntries );
      if (StrWords.Length <= 0) return new string[]{};

      return StrWords;
   }

   //Command Process Function
   //指令程序
   public static bool CmdProc(string Str)
   {   
      string[] StrCmds = GetCmdWords(Str,true );
      if (StrCmds.Length <= 0) return false;

      //無註冊的指令
      if (!m_Cmds.ContainsKey(StrCmds[0].ToLower()))
         return false;

	  
      CmdManageStruct theCmd = m_Cmds[StrCmds[0].ToLower()];
      if (theCmd == null) 
	  		{
				return false;
			}
     

      return theCmd.Fun(StrCmds);
   }         
}
