/*
 * Keeps level progress, the current level's score and targets, owned boosts, map layout, and the
 * versions of downloaded level and map updates. Load and Save move this state through the "levels"
 * section of PlayerPrefsDict. Data.Load and Data.Save call them; Data.Save also commits the store.
 * SetupUpdateMaps and SetupUpdatesLevels take lists from the server, raise the stored versions,
 * save everything through Data.Instance, and return the file names to fetch. The per-level score
 * and target fields are reset and increased during play.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class LevelsData
{
    // Target entries
    public static readonly int TARGET_SCORE = 0;
    public static readonly int TARGET_BLOCKS_COUNT_OF_COLOR = 1;
    public static readonly int TARGET_BLOCKS_PERCENT = 2;
    public static readonly int TARGET_TREASURES_COUNT = 3;
    public static readonly int TARGET_GNOMES_COUNT = 4;
    public static readonly int TARGET_ARTEFACTS_COUNT = 5;
    public static readonly int TARGET_GNOMES_AND_ARTEFACTS_COUNT = 6;
    public static readonly int TARGETS_TOTAL = 7;

    public static readonly int GAME_FIELD_VISIBLE_WIDTH = 9;
    public static readonly int GAME_FIELD_VISIBLE_HEIGHT = 9;

    public static readonly int OFFSET_X = 64;
    public static readonly int OFFSET_Y = 64;
    public static readonly string DEFAULT_LEVEL_FIELD_FILENAME = "_default_field";

    // LevelsData
    public static int COUNT_LEVELS = 60;
    public static int LEVELS_OPENED_AFTER_INSTALL = 1;

    public int levels_update_version = 0;
    public int maps_update_version = 0;
    /// <summary>
    /// Level id mapped to "true" for updates saved earlier, or "loaded_now" for updates marked in
    /// this session. Save keeps only the ids, so each entry reads back as "true".
    /// </summary>
    public Dictionary<int, string> updated_levels = new Dictionary<int, string>();
    public float lastMapPosY = float.NaN;
    public bool lastMapPosYActive;
    public int lastClickedLevel = -1;
    public int lastMaxCompletedLevel = -1;
    public int firstNowUnlockedLevel = -1;
    public bool firstLevelCompleteFlag;
    public bool toNextLevelNow = false;

    public int currentLevel = 0;
    public int currentScore = 0;
    public List<int> currentTarget = new List<int>();
    public List<List<int>> targetParams = new List<List<int>>();

    /// The list of all levels
    public List<int[]> levels;

    public class Boost_Data
    {
        public BoostType type;
        public int Count;
        public Boost_Data(BoostType bt, int count)
        {
            type = bt;
            Count = count;
        }
    }
    public List<Boost_Data> boost = new List<Boost_Data>();
    public int[] scoreForStars = new int[3];
    
	public class MapData 
    {
        public class LevelsBlock
        {
            public class LevelInfo
            {
                public int index;
                public float x;
                public float y;
            }
            public int unlock_stars = 0;
            public float fog_x = 0;
            public float fog_y = 0;
            public string game_back_filename = string.Empty;
            public List<LevelInfo> levels = new List<LevelInfo>();
        }

        public class Back
        {
            public float x;
            public float y;
            public string map_back_filename = string.Empty;
        }

        public string fog_filename = string.Empty;
        public List<Back> backs = new List<Back>();
        public List<LevelsBlock> level_blocks = new List<LevelsBlock>();
        public Rect move_region;

        public void Clear()
        {
            fog_filename = string.Empty;
            backs = new List<Back>();
            level_blocks = new List<LevelsBlock>();
        }
    }
    
    public MapData map_data = new MapData();
    
    public LevelsData()
    {
        levels = new List<int[]>();

        for (int i = 0; i < COUNT_LEVELS; i++)
        {
            // Each level gets five ints. The first is 1 only for the first
            // LEVELS_OPENED_AFTER_INSTALL levels. With the value 1, level 0 starts as {1,0,0,0,0}
            // and every other level as all zeros.
            int[] item = new int[] {i < LEVELS_OPENED_AFTER_INSTALL ? 1 : 0, 0, 0, 0, 0};
            levels.Add(item);
        }
    }

    public void Load()
    {
        string str = string.Empty;

        str = PlayerPrefsDict.GetValue("levels", "levels_update_version");
        if (str != null && str != string.Empty)
            levels_update_version = int.Parse(str);

        str = PlayerPrefsDict.GetValue("levels", "maps_update_version");
        if (str != null && str != string.Empty)
            maps_update_version = int.Parse(str);

        str = PlayerPrefsDict.GetValue("levels", "updated_levels");
        if (str != null && str != string.Empty)
        {
            string[] array = str.Split(',');

            for (int i = 0; i < array.Length; i++)
            {
                // Every saved id comes back as "true", whatever value it had when saved.
                updated_levels[int.Parse(array[i])] = "true";
            }
        }

        // Load Flags
        str = PlayerPrefsDict.GetValue("levels", "firstLevelCompleteFlag");
        firstLevelCompleteFlag = str.ToLower() == "true";

        str = PlayerPrefsDict.GetValue("levels", "lastMaxCompletedLevel");
        if (str != string.Empty)
            lastMaxCompletedLevel = int.Parse(str);

        // load levels data
        string levelStates = PlayerPrefsDict.GetValue("levels", "levels_data");

        // THHelper fills the preset list from the saved string, so the list keeps its constructor
        // size.
        THHelper.SetLevelStates(levelStates, levels);

        str = PlayerPrefsDict.GetValue("levels", "boosts");

        // boosts = {1_2},{2_2},{3_1},{4_2}
        if (str != string.Empty)
        {
            string[] boost_array = str.Split(',');

            for (int i = 0; i < boost_array.Length; i++)
            {
                // Skips empty pieces, such as one left by a trailing comma from Save.
                if (boost_array[i] == string.Empty)
                    continue;
                    
                string[] boost_full = boost_array[i].Split('_');

                // For the piece "{1_2}", the split gives "{1" and "2}". Substring(1) removes the
                // brace to give type 1, and the last character is cut from "2}" to give count 2.
                BoostType type = (BoostType)int.Parse(boost_full[0].Substring(1));
                int Count = int.Parse(boost_full[1].Substring(0, boost_full[1].Length - 1));
                // Appends to the list, so the parsed boosts are added after any already in memory.
                boost.Add(new Boost_Data(type, Count));
            }
        }
    }

    public void Save()
    {
        PlayerPrefsDict.SetValue("levels", "levels_update_version", levels_update_version.ToString());
        PlayerPrefsDict.SetValue("levels", "maps_update_version", maps_update_version.ToString());
        PlayerPrefsDict.SetValue("levels", "firstLevelCompleteFlag", firstLevelCompleteFlag.ToString());
        PlayerPrefsDict.SetValue("levels", "lastMaxCompletedLevel", lastMaxCompletedLevel.ToString());

        string str = string.Empty;
        int cnt = 0;
        int len = updated_levels.Count;

        foreach (KeyValuePair<int, string> element in updated_levels)
        {
            str += element.Key;

            if (cnt + 1 < len)
            {
                str += ",";
            }

            cnt++;
        }

        PlayerPrefsDict.SetValue("levels", "updated_levels", str);

        // Reads the list through the Data singleton, not through this object's own field.
        string levelStates = THHelper.GetLevelStatesInString(Data.Instance.levelsData.levels);

        PlayerPrefsDict.SetValue("levels", "levels_data", levelStates);

        string boostsText = string.Empty;

        for (int i = 0; i < boost.Count; i++)
        {
            // Boosts with a count of zero are not saved. If the last boost is zero, the text ends
            // with a comma, which Load skips.
            if (boost[i].Count == 0)
                continue;

            boostsText += "{" + (int)boost[i].type + "_" + boost[i].Count + "}";

            if (i + 1 < boost.Count)
            {
                boostsText += ",";
            }
        }

        PlayerPrefsDict.SetValue("levels", "boosts", boostsText);
    }

    public Dictionary<string, bool> GetMapBackFilenames(MapData map_data)
    {
        // Used as a set: each distinct file name appears once, with the value true.
        Dictionary<string, bool> dict = new Dictionary<string, bool>();

        string filename = map_data.fog_filename;

        if (filename != null)
        {
            dict[filename] = true;
        }
        
        for (int i = 0; i < map_data.backs.Count; i ++)
        {
            filename = map_data.backs[i].map_back_filename;
            // This entry has no null check, and a null key makes the Dictionary indexer throw.
            dict[filename] = true;
        }
        
        for (int i = 0; i < map_data.level_blocks.Count; i ++)
        {
            filename = map_data.level_blocks[i].game_back_filename;

            if (filename != null)
            {
                dict[filename] = true;
            }
        }

        return dict;
    }
    
    public string SetupUpdateMaps(List<Dictionary<string, object>> mapsUpdatesList)
    {
        string filename = string.Empty;

        foreach (Dictionary<string, object> item in mapsUpdatesList)
        {
            // Drops the first four characters, then parses the rest. For example, "map:7" gives 7.
            int map_version = int.Parse(item["level_list"].ToString().Substring("map:".Length));

            if (map_version > maps_update_version)
            {
                maps_update_version = map_version;

                // Pads the version to three digits: 7 gives "map_007.xml". Only the last item that
                // raises the version sets the name, and the version only grows, so the highest
                // newer map wins. If nothing is newer, the result is empty.
                filename = "map_" + string.Format("{0:000}", map_version) + ".xml";
            }
        }

        // Saves through the singleton even when no version changed.
        Data.Instance.Save();

        return filename;
    }
    
    public Dictionary<int, string> SetupUpdatesLevels(List<Dictionary<string, object>> updatedLevelsList, List<Dictionary<string, object>> mapsUpdatesList)
    {
        Dictionary<int, string> filenameList = new Dictionary<int, string>();

        // Returns before Save, so an empty list writes nothing.
        if (updatedLevelsList.Count == 0)
        {
            return filenameList;
        }

        foreach (Dictionary<string, object> item in updatedLevelsList)
        {
            if (item == null || item.Count == 0)
            {
                continue;
            }

            // An item without "level_version" counts as -1, so it never raises the stored version.
            int level_version = -1;
            if (item.ContainsKey("level_version"))
            {
                level_version = int.Parse( item["level_version"].ToString() );
            }

            if (level_version > levels_update_version)
            {
                levels_update_version = level_version;
            }

            bool map_loaded_now = false;
            for (int j = 0; j < mapsUpdatesList.Count; j++)
            {
                // Compares references, not contents. An item that is also in the maps list counts
                // toward the version but is not read as a level list.
                if (mapsUpdatesList[j] == item)
                {
                    map_loaded_now = true;
                    break;
                }
            }

            if (map_loaded_now)
            {
                continue;
            }

            string levelList = string.Empty;
            if (item.ContainsKey("level_list"))
            {
                levelList = item["level_list"].ToString();
            }

            string[] array = levelList.Split(',');

            for (int j = 0; j < array.Length; j++)
            {
                int level_id = -1;

                // TryParse sets 0 on failure, so bad text and ids of zero or below are logged and
                // ignored.
                int.TryParse(array[j], out level_id);

                if (level_id > 0)
                {
                    // For "3,12", levels 3 and 12 are marked for download.
                    updated_levels[level_id] = "loaded_now";
                }
                else
                {
                    Debug.Log("LevelList unknown value: " + array[j]);
                }
            }

        }

        Data.Instance.Save();

        // Also returns "loaded_now" entries marked by earlier calls in this session. For example,
        // level 3 maps to "level_003.xml".
        foreach (KeyValuePair<int, string> element in updated_levels)
        {
            if (element.Value != "loaded_now")
                continue;

            int levelID = element.Key;
            string filename = "level_" + string.Format("{0:000}", levelID) + ".xml";

            filenameList[levelID] = filename;
        }

        return filenameList;
    }

    public void ResetForLevel()
    {
        currentScore = 0;
    }

    public int AddScore(int inc)
    {
        currentScore += inc;
        return currentScore;
    }

    /// <summary>
    /// Returns true only once: on level 0 before the flag is set. Save stores the flag, so after a
    /// reload this returns false.
    /// </summary>
    public bool FirstLevelFirstTime()
    {
        if (currentLevel == 0 && firstLevelCompleteFlag == false)
        {
            firstLevelCompleteFlag = true;
            return true;
        }

        return false;
    }
}
