using UnityEngine;
using System;
using System.Collections.Generic;
using Core.Format;

/// <summary>
/// Sections of string values kept in PlayerPrefs as one text with a signature made from it and
/// the key, e.g. "common/sounds_enabled=True&amp;profile/gems=10" (each part URI-escaped).
/// </summary>
public static class PlayerPrefsDict
{
    private static readonly string DATA_PREF = "PlayerPrefsDict";
    private static readonly string SIGNATURE_PREF = "PlayerPrefsDict_sig";

    private static Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();

    /// <summary>
    /// Replaces what is in memory with the saved store. A store whose signature does not match
    /// (changed by hand or saved with another key) is dropped, so everything starts from
    /// nothing. The flag is not used.
    /// </summary>
    public static void LoadData(bool unused, string key)
    {
        sections.Clear();
        string data = PlayerPrefs.GetString(DATA_PREF);
        if (string.IsNullOrEmpty(data) || PlayerPrefs.GetString(SIGNATURE_PREF) != Sign(data, key))
        {
            return;
        }

        foreach (string entry in data.Split('&'))
        {
            int slash = entry.IndexOf('/');
            int equals = entry.IndexOf('=');
            if (slash < 0 || equals < slash)
            {
                continue;
            }
            SetValue(Uri.UnescapeDataString(entry.Substring(0, slash)),
                     Uri.UnescapeDataString(entry.Substring(slash + 1, equals - slash - 1)),
                     Uri.UnescapeDataString(entry.Substring(equals + 1)));
        }
    }

    /// <summary>
    /// Writes every section and the signature in one go and flushes PlayerPrefs. The flag is not
    /// used.
    /// </summary>
    public static void SaveData(bool unused, string key)
    {
        List<string> entries = new List<string>();
        foreach (KeyValuePair<string, Dictionary<string, string>> section in sections)
        {
            foreach (KeyValuePair<string, string> value in section.Value)
            {
                entries.Add(Uri.EscapeDataString(section.Key) + "/" + Uri.EscapeDataString(value.Key) + "=" + Uri.EscapeDataString(value.Value));
            }
        }
        string data = string.Join("&", entries.ToArray());

        PlayerPrefs.SetString(DATA_PREF, data);
        PlayerPrefs.SetString(SIGNATURE_PREF, Sign(data, key));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Never null: a missing section or key gives "".
    /// </summary>
    public static string GetValue(string section, string key)
    {
        Dictionary<string, string> values;
        string value;
        if (sections.TryGetValue(section, out values) && values.TryGetValue(key, out value))
        {
            return value;
        }
        return string.Empty;
    }

    public static void SetValue(string section, string key, string value)
    {
        if (!sections.ContainsKey(section))
        {
            sections[section] = new Dictionary<string, string>();
        }
        sections[section][key] = value;
    }

    private static string Sign(string data, string key)
    {
        return Converter.Md5Sum(data + key);
    }
}
