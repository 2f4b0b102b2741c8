// Stand-in for the Unity engine (UnityEngine.dll): Application (paths, platform, scene loading, log callbacks, quit).
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public delegate void LogCallback(string condition, string stackTrace, LogType type);

	public static class Application
	{
		internal static bool s_Quit;
		internal static string s_LoadedLevelName = "";
		internal static int s_LoadedLevel = -1;
		static string s_DataPath;
		static LogCallback s_LogCallback;

		/// <summary>
		/// Always Android in this stub; Unity reports the platform the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>
		/// Always false in this stub, and isPlaying is always true; in the Unity editor outside
		/// play mode these are the other way round.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		// The folder holding Resources/: PROJECT2_DATA, else the repo root found above the current or the program's folder.
		public static string dataPath
		{
			get
			{
				if (s_DataPath != null) return s_DataPath;
				string env = Environment.GetEnvironmentVariable("PROJECT2_DATA");
				s_DataPath = !string.IsNullOrEmpty(env) ? env
					: FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory) ?? Directory.GetCurrentDirectory();
				s_DataPath = Path.GetFullPath(s_DataPath).Replace('\\', '/').TrimEnd('/');
				return s_DataPath;
			}
		}

		static string FindRoot(string dir)
		{
			for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && File.Exists(Path.Combine(d.FullName, "Project2.slnx")))
					return d.FullName;
			return null;
		}

		public static string persistentDataPath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("PROJECT2_SAVE");
				string path = Path.GetFullPath(!string.IsNullOrEmpty(env) ? env : "Save").Replace('\\', '/').TrimEnd('/');
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
		public static string temporaryCachePath { get { return Path.GetTempPath().Replace('\\', '/').TrimEnd('/'); } }

		/// <summary>
		/// Only sets a flag in this stub; Unity's player shuts the application down.
		/// </summary>
		public static void Quit() { s_Quit = true; }
		/// <summary>
		/// Only logs the URL in this stub; Unity opens it with the system's handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		/// <summary>
		/// Empty in this stub; Unity writes a screenshot file under the given name.
		/// </summary>
		public static void CaptureScreenshot(string filename) { }

		// ---- scenes ----
		public static string loadedLevelName { get { return s_LoadedLevelName; } }
		public static int loadedLevel { get { return s_LoadedLevel; } }
		public static bool isLoadingLevel { get { return Player.Loading; } }

		public static void LoadLevel(string name) { Player.QueueLoad(name, false); }
		public static void LoadLevel(int index) { LoadLevel(Player.LevelName(index)); }
		public static void LoadLevelAdditive(string name) { Player.QueueLoad(name, true); }
		public static void LoadLevelAdditive(int index) { LoadLevelAdditive(Player.LevelName(index)); }
		public static AsyncOperation LoadLevelAsync(string name) { return Async(Player.QueueLoad(name, false)); }
		public static AsyncOperation LoadLevelAsync(int index) { return LoadLevelAsync(Player.LevelName(index)); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Async(Player.QueueLoad(name, true)); }
		public static AsyncOperation LoadLevelAdditiveAsync(int index) { return LoadLevelAdditiveAsync(Player.LevelName(index)); }
		static AsyncOperation Async(AsyncOperation op) { op.m_Async = true; return op; }

		// ---- log callbacks ----
		public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }
		public static event LogCallback logMessageReceived;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			s_LogCallback?.Invoke(condition, stackTrace, type);
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string m_Level;
		internal bool m_Additive, m_Async, m_Done;
		internal int m_Frame;
		internal float m_Progress;

		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Progress; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}
}
