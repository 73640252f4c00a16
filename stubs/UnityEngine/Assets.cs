// Stand-in for UnityEngine's assets and services: Sprite, Material, TextAsset, Renderer, SpriteRenderer, audio (prints what
// plays), PlayerPrefs (kept in a file) and Resources (text assets from the output's Resources folder, prefabs registered by the
// placeholder scenes).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public class Sprite : Object { }

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	public class Material : Object
	{
		Dictionary<string, object> values = new Dictionary<string, object>();
		public Material() { }
		public Material(Material source) { name = source.name; values = new Dictionary<string, object>(source.values); }
		public void SetColor(string property, Color c) { values[property] = c; }
		public void SetFloat(string property, float f) { values[property] = f; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		Material shared;
		bool ownMaterial;
		public Material sharedMaterial { get { return shared; } set { shared = value; ownMaterial = false; } }
		// A per-renderer copy, made on first use, as in Unity.
		public Material material
		{
			get
			{
				if (!ownMaterial)
				{
					shared = shared == null ? new Material() : new Material(shared);
					ownMaterial = true;
				}
				return shared;
			}
			set { shared = value; ownMaterial = true; }
		}
		internal override Component CopyFor(GameObject go)
		{
			Renderer r = (Renderer)base.CopyFor(go);
			r.ownMaterial = false;
			return r;
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, time;
		public bool loop;
		/// <summary>
		/// Play only prints the clip's name, and a loop mark when loop is set, in this stub,
		/// whereas Unity plays the sound.
		/// </summary>
		public void Play() { if (clip != null) Console.WriteLine("[audio] " + clip.name + (loop ? " (loop)" : "")); }
		/// <summary>
		/// Stop does nothing in this stub, whereas Unity halts playback.
		/// </summary>
		public void Stop() { }
	}

	public class AudioReverbFilter : Behaviour
	{
		public float decayTime, reverbLevel;
	}

	public static class PlayerPrefs
	{
		public static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		static Dictionary<string, string> values;
		static string loadedFrom;

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null || loadedFrom != path)
				{
					values = new Dictionary<string, string>();
					loadedFrom = path;
					if (File.Exists(path))
						foreach (string line in File.ReadAllLines(path))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0)
								values[line.Substring(0, tab)] = line.Substring(tab + 1);
						}
				}
				return values;
			}
		}
		public static int GetInt(string key) { string v; return Values.TryGetValue(key, out v) ? int.Parse(v, CultureInfo.InvariantCulture) : 0; }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static string GetString(string key) { string v; return Values.TryGetValue(key, out v) ? v : ""; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> p in Values)
				lines.Add(p.Key + "\t" + p.Value);
			File.WriteAllLines(path, lines);
		}
	}

	public static class Resources
	{
		static Dictionary<string, Object> registered = new Dictionary<string, Object>();
		public static void Register(string name, Object o) { registered[name] = o; }
		public static Object Load(string name) { return Load(name, typeof(Object)); }
		/// <summary>
		/// The type argument is ignored in this stub, so an object of any type is returned, whereas
		/// Unity returns only an asset of the requested type.
		/// </summary>
		public static Object Load(string name, Type type)
		{
			Object o;
			if (registered.TryGetValue(name, out o))
				return o;
			foreach (string ext in new[] { ".xml", ".txt", ".bytes" })
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", name + ext);
				if (File.Exists(file))
					return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(name) };
			}
			return null;
		}
		/// <summary>
		/// Nothing is unloaded in this stub, and the operation is already done, whereas Unity
		/// unloads assets in the background.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}
}
