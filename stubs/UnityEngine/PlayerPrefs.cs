// Stand-in for the Unity engine (UnityEngine): PlayerPrefs
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Kept in memory; read from and saved to &lt;persistentDataPath&gt;/PlayerPrefs.txt, one
	/// "key\tvalue" line per entry, both escaped with Uri.EscapeDataString.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;

		private static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					Reload();
				}
				return values;
			}
		}

		private static string FilePath
		{
			get
			{
				string dir = Application.persistentDataPath;
				return string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, "PlayerPrefs.txt");
			}
		}

		/// <summary>Drops what is in memory and reads the file of the current persistentDataPath (if any).</summary>
		internal static void Reload()
		{
			values = new Dictionary<string, string>();
			string file = FilePath;
			if (file == null || !File.Exists(file))
			{
				return;
			}
			foreach (string line in File.ReadAllLines(file))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0)
				{
					values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
				}
			}
		}

		public static void Save()
		{
			string file = FilePath;
			if (file == null)
			{
				return;
			}
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in Values)
			{
				sb.Append(Uri.EscapeDataString(pair.Key)).Append('\t').Append(Uri.EscapeDataString(pair.Value)).Append('\n');
			}
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, sb.ToString());
		}

		public static string GetString(string key)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : string.Empty;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? string.Empty;
		}
	}
}
