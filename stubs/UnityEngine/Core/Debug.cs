// Stand-in for the Unity engine (UnityEngine.dll): Debug, one line per message to standard output, passed on to the log callbacks.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object s_Lock = new object();

		/// <summary>
		/// Always false in this stub; Unity gives true in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Write(LogType.Log, message, null); }
		/// <summary>
		/// The context is ignored in this stub; Unity links the message to that object.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message, null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, null); }
		public static void LogException(Exception exception)
		{
			string trace = exception.StackTrace ?? "";
			int end = trace.IndexOf('\n');
			string at = trace.Length == 0 ? "" : " (" + (end < 0 ? trace : trace.Substring(0, end)).Trim() + ")";
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + at, trace);
		}
		public static void LogException(Exception exception, Object context) { LogException(exception); }

		static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			string prefix = type == LogType.Log ? "" : type + ": ";
			lock (s_Lock)
			{
				Console.Out.WriteLine(prefix + text.Replace("\r", "").Replace("\n", " | "));
				Application.RaiseLog(text, stackTrace ?? "", type);
			}
		}
	}
}
