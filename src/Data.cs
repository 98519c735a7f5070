/*
 * Holds the game's settings, counters and daily bonuses as one shared object, and ties the profile
 * and level data to a signed key-value store. The only instance is built by a static field, so the
 * first use of the class runs the constructor. The constructor points HTTPRequest at the server
 * key and API, works out the screen's aspect scale, and loads saved state. Load reads the "common"
 * section and then asks levelsData and profileData to read theirs. Save writes them back in the
 * reverse order and only then commits the store.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public sealed class Data
{
    /// <summary>
    /// Game rule constants shared across scenes; the code here does not read them.
    /// </summary>
    public static readonly int GAME_TIME = 20;
    public static readonly int ADDITIONAL_TIME_PACKET = 10;
    public static readonly int ADDITIONAL_STEPS_PACKET = 10;

    public static readonly int GAME_OVER_COUNTER = 9;

    public static readonly int KILL_BOX_COUNT = 15;
    public static readonly int INC_LIVE_TO_MINUTES = 45;

    // Signature key for save data
    private static readonly string SIGNATURE_KEY = "SIGNATURE_KEY_PLACEHOLDER";
    // Security key for requests
    private static readonly string SERVER_KEY = "SERVER_KEY_PLACEHOLDER";
    
    private static readonly string API_URL = "http://games.example/data/treasure_trail/api.php";

    // The start and the tests point this at the server stand-in on this machine.
    public static string RESOURCES_URL = "http://games.example/data/treasure_trail/resources/_game";
    public static readonly string LEVELS_FOLDER = "/levels";
    public static readonly string MAPS_FOLDER = "/maps";
    
    
    /// <summary>
    /// Read from "not_first_run"; an empty or missing value leaves it false.
    /// </summary>
    public bool notFirstRun = false;
    public bool FirstRun;
    public int lastDayLoadedShop = -1;
    public int enterToGameCounter;

    public bool sounds_enabled = true;
    public bool music_enabled = true;
    public bool notifications_enabled = true;
    public bool hints_enabled = true;
    public bool tutorial_enabled = true;

    public bool firstShowNews;
    public int startStoreItem;
    public bool saveNowToServer;
    public bool saveProgressToServer;
    public bool shopOffersDataUpdatedNow;
    public bool useFreeBoost;

    public class DailyBonusData
    {
        public int id = -1;
        public int day = -1;
        public int gems = 0;
        public int coins = 0;
        public int lives = 0;
        public int spins = 0;
    }

    /// <summary>
    /// Keyed by each bonus's id; SetupDailyBonuses fills it.
    /// </summary>
    public Dictionary<int, DailyBonusData> dailyBonusesList = new Dictionary<int, DailyBonusData>();

    public float aspect_ratio_diff = 1f;
    public ProfileData profileData = new ProfileData();
    public LevelsData levelsData = new LevelsData();

    private static readonly Data instance = new Data();
    private Data()
    {
        HTTPRequest.secretKey = SERVER_KEY;
        HTTPRequest.urlApi = API_URL;
        // The ratio of target width to actual width at equal height. For example, a 1080x1920
        // screen gives 0.5625, so the diff is 0.6667 / 0.5625 ≈ 1.185. A screen exactly 480:720
        // gives 1.
        float target_aspect_ratio = 480f / 720f;
        float current_aspect_ratio = (float)Screen.width / (float)Screen.height;
        aspect_ratio_diff = target_aspect_ratio / current_aspect_ratio;
    
        // Load runs before FirstRun is set, so the stored FirstRun value is replaced with true for
        // this session.
        Load();
        FirstRun = true;
    }

    public static Data Instance
    {
        get
        {
            return instance;
        }
    }

    public void Load()
    {
        // Must run before any GetValue call, so the store is filled and checked against the
        // signature key.
        PlayerPrefsDict.LoadData(false, SIGNATURE_KEY);
        string str = string.Empty;

        str = PlayerPrefsDict.GetValue("common", "not_first_run");
        notFirstRun = str.ToLower() == "true";

        str = PlayerPrefsDict.GetValue("common", "FirstRun");
        if (str != string.Empty)
            FirstRun = str.ToLower() == "true";

        str = PlayerPrefsDict.GetValue("common", "sounds_enabled");
        // An empty stored value counts as enabled, so these options default to on until a false is
        // saved.
        sounds_enabled = str.ToLower() == "true" || str == string.Empty;

        str = PlayerPrefsDict.GetValue("common", "music_enabled");
        music_enabled = str.ToLower() == "true" || str == string.Empty;

        str = PlayerPrefsDict.GetValue("common", "notifications_enabled");
        notifications_enabled = str.ToLower() == "true" || str == string.Empty;

        str = PlayerPrefsDict.GetValue("common", "hints_enabled");
        hints_enabled = str.ToLower() == "true" || str == string.Empty;

        str = PlayerPrefsDict.GetValue("common", "tutorial_enabled");
        tutorial_enabled = str.ToLower() == "true" || str == string.Empty;
        
        str = PlayerPrefsDict.GetValue("common", "enter_to_game_counter");
        // int.Parse throws on a stored value that is not a whole number.
        if (str != string.Empty)
            enterToGameCounter = int.Parse(str);
        
        str = PlayerPrefsDict.GetValue("common", "useFreeBoost");
        useFreeBoost = str.ToLower() == "true";
        
        str = PlayerPrefsDict.GetValue("common", "last_day_loaded_shop");
        
        if(str != string.Empty){
            lastDayLoadedShop = int.Parse(str);
        }
        
        // Levels are loaded before the profile; Save writes them in the opposite order.
        levelsData.Load();
        profileData.Load();
    }

    public void Save()
    {
        PlayerPrefsDict.SetValue("common", "FirstRun", FirstRun.ToString());
        PlayerPrefsDict.SetValue("common", "not_first_run", notFirstRun.ToString());
        PlayerPrefsDict.SetValue("common", "sounds_enabled", sounds_enabled.ToString());
        PlayerPrefsDict.SetValue("common", "music_enabled", music_enabled.ToString());
        PlayerPrefsDict.SetValue("common", "notifications_enabled", notifications_enabled.ToString());
        PlayerPrefsDict.SetValue("common", "hints_enabled", hints_enabled.ToString());
        PlayerPrefsDict.SetValue("common", "tutorial_enabled", tutorial_enabled.ToString());

        PlayerPrefsDict.SetValue("common", "last_day_loaded_shop", lastDayLoadedShop.ToString());
        PlayerPrefsDict.SetValue("common", "enter_to_game_counter", enterToGameCounter.ToString());
        
        PlayerPrefsDict.SetValue("common", "useFreeBoost", useFreeBoost.ToString());
        
        profileData.Save();
        levelsData.Save();
        // The SetValue calls above only stage values, and this call writes them out. A SetValue
        // made after it is kept only if a later SaveData runs.
        PlayerPrefsDict.SaveData(false, SIGNATURE_KEY);
    }

    /// <summary>
    /// Each entry must carry "id", "day", "coins", "lives" and "spins"; only "gems" is optional.
    /// The list is cleared first, so a later loading replaces it; Dictionary.Add throws on an id
    /// repeated within one answer.
    /// </summary>
    public void SetupDailyBonuses(List<Dictionary<string, object>> dailyList)
    {
        // The constructor is private and only the static field calls it, so Instance is the same
        // object as this.
        Instance.dailyBonusesList.Clear();
        foreach (Dictionary<string, object> item in dailyList)
        {
            DailyBonusData data = new DailyBonusData();
            data.id = int.Parse(item["id"].ToString());
            data.day = int.Parse(item["day"].ToString());

            if (item.ContainsKey("gems"))
            {
                data.gems = int.Parse(item["gems"].ToString());
            }

            data.coins = int.Parse(item["coins"].ToString());
            data.lives = int.Parse(item["lives"].ToString());
            data.spins = int.Parse(item["spins"].ToString());            

            Instance.dailyBonusesList.Add(data.id, data);            
        }
    }
}
