// Stand-in for the Unity engine (UnityEngine): Resources.Load of host-registered prefabs and the files in Resources/ beside the game.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };
		static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };
		static readonly string[] audioExtensions = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };

		internal static void Clear()
		{
			prefabs.Clear();
			loaded.Clear();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		/// <summary>
		/// A prefab the host registered under path; else a file Resources/&lt;path&gt;.* as TextAsset, Texture2D or
		/// AudioClip; for a Texture2D or AudioClip asked by type and not there, a blank placeholder (missing art); else null.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			GameObject prefab;
			if (prefabs.TryGetValue(path, out prefab) && prefab && systemTypeInstance.IsInstanceOfType(prefab))
			{
				return prefab;
			}
			string key = path + "|" + systemTypeInstance.FullName;
			Object asset;
			if (loaded.TryGetValue(key, out asset) && asset)
			{
				return asset;
			}
			asset = LoadFile(path, systemTypeInstance);
			if (asset == null && systemTypeInstance == typeof(Texture2D))
			{
				// Unity's Resources.Load gives null for a missing file, but here a missing
				// Texture2D becomes a blank 2x2 one.
				asset = new Texture2D(2, 2, TextureFormat.RGBA32, false);
			}
			else if (asset == null && systemTypeInstance == typeof(AudioClip))
			{
				asset = new AudioClip();
			}
			if (asset != null)
			{
				asset.name = path.Substring(path.LastIndexOf('/') + 1);
				loaded[key] = asset;
			}
			return asset;
		}

		static Object LoadFile(string path, Type type)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
			{
				if (!string.Equals(Path.GetFileNameWithoutExtension(file), Path.GetFileName(full), StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				string ext = Path.GetExtension(file).ToLowerInvariant();
				Object asset = null;
				if (Array.IndexOf(textExtensions, ext) >= 0)
				{
					TextAsset text = new TextAsset();
					text.data = File.ReadAllBytes(file);
					asset = text;
				}
				else if (Array.IndexOf(imageExtensions, ext) >= 0)
				{
					Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
					texture.LoadImage(File.ReadAllBytes(file));
					asset = texture;
				}
				else if (Array.IndexOf(audioExtensions, ext) >= 0)
				{
					// The audio file is found, but its samples are never read, so the clip is
					// empty; Unity imports the sound.
					asset = new AudioClip();
				}
				if (asset != null && type.IsInstanceOfType(asset))
				{
					return asset;
				}
			}
			return null;
		}
	}
}
