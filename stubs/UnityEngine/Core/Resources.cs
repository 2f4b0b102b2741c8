// Stand-in for the Unity engine (UnityEngine.dll): Resources (files under <dataPath>/Resources, blank assets for missing art), TextAsset, ScriptableObject, AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Blanks = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, null); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		// A file gives a TextAsset (text and bytes); anything else, or a missing file, gives a blank asset of the
		// requested type (a blank prefab when no type is given); a missing TextAsset is null.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			string file = FindFile(path);
			if (file != null && (type == null || type == typeof(Object) || type == typeof(TextAsset)))
				return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			if (type == typeof(TextAsset)) return null;
			return Blank(path, type ?? typeof(GameObject));
		}

		internal static Object Blank(string path, Type type)
		{
			if (type == typeof(Object)) type = typeof(GameObject);
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			string key = path.ToLowerInvariant() + "|" + type.FullName;
			if (s_Blanks.TryGetValue(key, out Object cached) && cached) return cached;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Object asset;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var go = new GameObject(name, false) { m_IsAsset = true, m_Placeholder = true };
				asset = type == typeof(GameObject) ? go : (Object)go.GetComponent(type);
			}
			else
			{
				asset = New(type);
				asset.name = name;
			}
			s_Blanks[key] = asset;
			return asset;
		}

		// Assets without a parameterless constructor: a 2x2 texture, a material on the default shader.
		static Object New(Type type)
		{
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return (Object)Activator.CreateInstance(type, true);
			if (type == typeof(Texture2D)) return new Texture2D(2, 2);
			if (type == typeof(Material)) return new Material(Shader.Find("Diffuse"));
			return (Object)RuntimeHelpers.GetUninitializedObject(type);
		}

		// Resources/<path>.* under Application.dataPath, matching names without regard to case.
		static string FindFile(string path)
		{
			string dir = Path.Combine(Application.dataPath, "Resources");
			string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
			for (int i = 0; i < parts.Length - 1; i++)
			{
				if (!Directory.Exists(dir)) return null;
				string next = null;
				foreach (string d in Directory.GetDirectories(dir))
					if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) { next = d; break; }
				if (next == null) return null;
				dir = next;
			}
			if (!Directory.Exists(dir)) return null;
			string last = parts[parts.Length - 1];
			foreach (string f in Directory.GetFiles(dir))
			{
				string fileName = Path.GetFileName(f);
				if (fileName.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
				if (string.Equals(fileName, last, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase)) return f;
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true, m_Progress = 1f }; }
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes = new byte[0];

		public TextAsset() { }
		internal TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes; }

		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { using (var r = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true)) return r.ReadToEnd(); } }
		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	// No real bundles here: a bundle holds nothing but answers Load with blank assets.
	public sealed class AssetBundle : Object
	{
		public Object mainAsset { get { return null; } }
		public Object Load(string name) { return Resources.Blank(name, typeof(GameObject)); }
		public Object Load(string name, Type type) { return Resources.Blank(name, type); }
		public void Unload(bool unloadAllLoadedObjects) { }
	}
}
