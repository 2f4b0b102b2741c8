// Stand-in for the Unity engine (UnityEngine.dll): Resources (files under <dataPath>/Resources as their kind, blank assets for missing art), TextAsset, ScriptableObject, AssetBundle.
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

		// A file loads as its kind, typed or not: an image as a Texture2D, a sound as an AudioClip (one asset a file,
		// as in Unity), anything else as a TextAsset (text and bytes). Another type, or a missing file, gives a blank
		// asset of the requested type (a blank prefab when no type is given); a missing TextAsset is null.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			string file = FindFile(path);
			if (file != null)
			{
				Object asset = FileAsset(file);
				if (type == null || type.IsInstanceOfType(asset)) return asset;
			}
			if (type == typeof(TextAsset)) return null;
			return Blank(path, type ?? typeof(GameObject));
		}

		static readonly Dictionary<string, Object> s_Files = new Dictionary<string, Object>();

		static Object FileAsset(string file)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			string kind = Path.GetExtension(file).ToLowerInvariant();
			bool image = kind == ".png" || kind == ".jpg" || kind == ".jpeg", sound = kind == ".wav" || kind == ".ogg" || kind == ".mp3";
			if (!image && !sound) return new TextAsset(name, File.ReadAllBytes(file));
			if (s_Files.TryGetValue(file, out Object loaded) && loaded) return loaded;
			byte[] bytes = File.ReadAllBytes(file);
			Object asset;
			if (image)
			{
				var texture = new Texture2D(2, 2);
				texture.LoadImage(bytes);
				asset = texture;
			}
			else
				asset = Wave(bytes);
			asset.name = name;
			s_Files[file] = asset;
			return asset;
		}

		// A RIFF WAVE file's clip: channels and rate from its "fmt " chunk, samples from its "data" chunk
		// (other sounds: a clip with no samples).
		static AudioClip Wave(byte[] b)
		{
			var clip = new AudioClip();
			int bytesPerSample = 0;
			for (int p = 12; b.Length >= 12 && b[0] == 'R' && b[8] == 'W' && p + 8 <= b.Length;)
			{
				string id = Encoding.ASCII.GetString(b, p, 4);
				int size = BitConverter.ToInt32(b, p + 4);
				if (size < 0) break;
				if (id == "fmt " && p + 24 <= b.Length)
				{
					clip.channels = BitConverter.ToInt16(b, p + 10);
					clip.frequency = BitConverter.ToInt32(b, p + 12);
					bytesPerSample = clip.channels * BitConverter.ToInt16(b, p + 22) / 8;
				}
				else if (id == "data" && bytesPerSample > 0)
					clip.samples = Math.Min(size, b.Length - p - 8) / bytesPerSample;
				p += 8 + size + (size & 1);
			}
			return clip;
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
