// Stand-in for the Unity engine (UnityEngine.dll): screen, device and quality settings, platform enums, and the Android Java bridge (no Java VM here).
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public static class Screen
	{
		static int s_Width = 1136, s_Height = 640;
		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		/// <summary>
		/// The dpi here is always 326, whatever the machine. Unity reports the screen's actual DPI,
		/// or 0 when it cannot tell.
		/// </summary>
		public static float dpi { get { return 326f; } }
		public static bool fullScreen;
		public static int sleepTimeout = -2;
		public static void SetResolution(int width, int height, bool fullscreen) { s_Width = width; s_Height = height; fullScreen = fullscreen; }
	}

	public static class SystemInfo
	{
		// Stable for a machine: a hash of its name.
		public static string deviceUniqueIdentifier
		{
			get
			{
				using (SHA1 sha = SHA1.Create())
				{
					byte[] h = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
					var sb = new StringBuilder();
					foreach (byte b in h) sb.Append(b.ToString("x2"));
					return sb.ToString();
				}
			}
		}
		public static string deviceName { get { return Environment.MachineName; } }
		/// <summary>
		/// This stub always returns "PC". Unity returns the hardware model of the device it runs
		/// on.
		/// </summary>
		public static string deviceModel { get { return "PC"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
	}

	public static class QualitySettings
	{
		static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int s_Level = 3;
		public static string[] names { get { return (string[])s_Names.Clone(); } }
		public static int GetQualityLevel() { return s_Level; }
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { if (index >= 0 && index < s_Names.Length) s_Level = index; }
	}

	// There is no Java VM: objects are made, calls do nothing and reads give the default value.
	public class AndroidJavaObject : IDisposable
	{
		public readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T Get<T>(string fieldName) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
