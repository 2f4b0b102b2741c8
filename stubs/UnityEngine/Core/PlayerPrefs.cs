// Stand-in for the Unity engine (UnityEngine.dll): PlayerPrefs, kept as JSON in <persistentDataPath>/PlayerPrefs.json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		static Store s_Store;
		static readonly object s_Lock = new object();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Store Data
		{
			get
			{
				if (s_Store == null)
					s_Store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
				return s_Store;
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { lock (s_Lock) return Data.Ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { lock (s_Lock) return Data.Floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { lock (s_Lock) return Data.Strings.TryGetValue(key, out string v) ? v : defaultValue; }

		/// <summary>
		/// Each setter writes the whole store to the JSON file at once, while Unity holds changes
		/// in memory until Save is called or the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { lock (s_Lock) { DeleteKey(key); Data.Ints[key] = value; Save(); } }
		public static void SetFloat(string key, float value) { lock (s_Lock) { DeleteKey(key); Data.Floats[key] = value; Save(); } }
		public static void SetString(string key, string value) { lock (s_Lock) { DeleteKey(key); Data.Strings[key] = value ?? ""; Save(); } }

		public static bool HasKey(string key)
		{
			lock (s_Lock) return Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key);
		}
		public static void DeleteKey(string key)
		{
			lock (s_Lock) { Data.Ints.Remove(key); Data.Floats.Remove(key); Data.Strings.Remove(key); }
		}
		public static void DeleteAll() { lock (s_Lock) { s_Store = new Store(); Save(); } }
		public static void Save()
		{
			lock (s_Lock) File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
		}
	}
}
