/*
 * Runs the loading screen. Start fits the background to the screen's aspect and begins a chain of
 * server requests and file downloads, in which each completion callback starts the next step. On
 * later runs the chain fetches daily bonuses, level updates, the map file, its background images
 * and the level field files; first runs skip the downloads. Default profile values are fetched
 * when needed, then slot combos, and finally the next scene loads. The shared MultiLoader holds
 * one batch at a time; DownloadResource coroutines claim its files and call its OverDownloadFunc
 * once the batch is complete.
 */
using Core.Parsing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LoadingController : MonoBehaviour {
    tk2dSprite ProgressBack; // фон полосы загрузки
    tk2dClippedSprite ProgressLine; // полоса загрузки
    float ProgressStartTime; // время старта загрузки
    float Progress; // процент загрузки
    float StartPoint; // начало полосы загрузки 
    
    /// <summary>
    /// Remote names of the level files queued for download; stays null on a first run, which makes
    /// eventMapFilenamesUpdateOver skip the field files.
    /// </summary>
    List<string> loadedLevels;
    string logVisible = "Logged:";

    /// <summary>
    /// Reused for successive batches; later steps clear it before queueing their files.
    /// </summary>
    MultiLoader multiloader = new MultiLoader();

    /// <summary>
    /// Set when no map update file was queued, so eventLevelUpdatesOver skips parsing the map and
    /// downloading its backgrounds.
    /// </summary>
    bool skipLoadMapTextures;
    bool flagRunNextScene = false;

    void Start() {
        int level = Data.Instance.levelsData.currentLevel;

        // The Facebook session is logged out whenever the profile is not marked as connected.
        if(!Data.Instance.profileData.isFacebookConnected) {
            FacebookUnityPlugin.Logout();
            FacebookUnityPlugin.Logout();
        }

        // Both lookups require children Progress/Back and Progress/Line; a missing one throws
        // here.
        ProgressBack = transform.Find("Progress").transform.Find("Back").GetComponent<tk2dSprite>();
        ProgressLine = transform.Find("Progress").transform.Find("Line").GetComponent<tk2dClippedSprite>();
        StartPoint = ProgressBack.GetBounds().min.x + 5f;
		
		// Inverse of the stored ratio difference: a stored 0.8 gives 1.25, which places the side
		// planes at x = ±400 instead of ±320 below.
		float aspectDiff = 1f/Data.Instance.aspect_ratio_diff;
		
		GameObject back = GameObject.Find("leftPlane");
		if(back != null) {
			back.transform.localPosition = new Vector3(-320f * aspectDiff, 0f, back.transform.localPosition.z);
		}
		
		back = GameObject.Find("rightPlane");
		if(back != null) {
			back.transform.localPosition = new Vector3(320f * aspectDiff, 0f, back.transform.localPosition.z);
		}
		
		back = GameObject.Find("back");
		if(back != null) {
			float aspect_640x1136 = 640f/1136f; // 0.5633
			// The ratio below is 1 for an exact 640:1136 screen; a 1080x1920 screen gives 0.5634 /
			// 0.5625 ≈ 1.0016, which CheckAspect accepts as 16:9.
			float aspect = (float)Screen.width / (float)Screen.height;
			float aspect_ratio_640x1136 = aspect_640x1136 / aspect;
			
			Debug.Log("Aspect1: "+Data.Instance.aspect_ratio_diff+" Aspect2: "+aspect_ratio_640x1136);
			// Tested first, so a screen matching this ratio gets the 640x960 sprite at unit scale
			// even if it would also match 640x1136.
			if(CheckAspect(Data.Instance.aspect_ratio_diff)) // обычные 3:2
			{
				Debug.Log("640x960 backGround");
				back.GetComponent<tk2dSprite>().SetSprite("640x960");
				back.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			else if(CheckAspect(aspect_ratio_640x1136)) // 16:9
			{
				Debug.Log("640x1136 backGround");
				back.GetComponent<tk2dSprite>().SetSprite("640x1136");
				// For a factor above one the background and both top and bottom planes are scaled
				// up uniformly; topPlane and bottomPlane must exist or this throws.
				if(back != null && aspectDiff > 1f) {
					back.transform.localScale = new Vector3(aspectDiff*1f, aspectDiff*1f, 1f);
					GameObject.Find("topPlane").transform.localScale = new Vector3(aspectDiff, aspectDiff, 1f);
					GameObject.Find("bottomPlane").transform.localScale = new Vector3(aspectDiff, aspectDiff, 1f);
				}
				else if(back != null) {
					back.transform.localScale = new Vector3(aspectDiff, aspectDiff, 1f);
				}
			}
			else if(back != null && aspectDiff > 1f) {
				back.transform.localScale = new Vector3(aspectDiff*0.84f, aspectDiff*0.93f, 1f);
				GameObject.Find("topPlane").transform.localScale = new Vector3(aspectDiff, aspectDiff, 1f);
				GameObject.Find("bottomPlane").transform.localScale = new Vector3(aspectDiff, aspectDiff, 1f);
			}
			else if(back != null) {
				back.transform.localScale = new Vector3(aspectDiff*0.81f, 0.93f, 1f);
			}
		}
		
        ProgressStartTime = Time.time;

        // Starts the request chain; every later step runs from a response or download callback.
        LoadData(DAILY_BONUSES, eventGetDailyBonuses);

    }
	/// <summary>
	/// Accepts values in [0.999, 1.002): 1.0016 passes, 1.002 and 0.998 do not.
	/// </summary>
	private bool CheckAspect(float aspect) {
		if(aspect < 1.002f && aspect >= 0.999f) {
			return true;
		}
		return false;
	}
	
    #region TYPE_DATA
    static readonly int DAILY_BONUSES = 1;
    static readonly int UPDATED_LEVELS = 2;
    static readonly int DEFAULT_VALUES = 3;
    static readonly int SLOT_MACHINE_WIN_COMBOS = 4;
    #endregion

    /// <summary>
    /// Maps a request kind to a server method name; only level updates send a parameter, the
    /// current level version. An unknown kind sends nothing, so its handler never runs and the
    /// chain stops.
    /// </summary>
    private void LoadData(int type, Action<string> eventHandler) {
        Dictionary<string, string> dict = new Dictionary<string, string>();

        if(type == DAILY_BONUSES) {
            GetComponent<HTTPRequest>().Request("getProgressiveDailyBonus", dict, eventHandler);
        }
        else if(type == UPDATED_LEVELS) {
            dict.Add("level_version", Data.Instance.levelsData.levels_update_version.ToString());
            GetComponent<HTTPRequest>().Request("getLevelUpdates", dict, eventHandler);
        }
        else if(type == SLOT_MACHINE_WIN_COMBOS) {
            GetComponent<HTTPRequest>().Request("getSpinTotalWinCombos", dict, eventHandler);
        }
        else if(type == DEFAULT_VALUES) {
            GetComponent<HTTPRequest>().Request("getDefaultProfile", dict, eventHandler);
        }
    }

    private void eventGetDailyBonuses(string answer) {
        logVisible += "\neventGetDailyBonuses: "+ answer;
        List<Dictionary<string, object>> listResult = new List<Dictionary<string, object>>();
        // An answer starting with "ERROR:" leaves the list empty, but bonuses are still set up
        // from it; the length test keeps Substring from throwing on short answers.
        if(answer.Length < "ERROR:".Length || answer.Substring(0, "ERROR:".Length) != "ERROR:") {
            listResult = THHelper.HttpAnswerToArray(answer);
        }
        
        Data.Instance.SetupDailyBonuses(listResult);

        // A first run skips every update download and goes straight to the field step, which in
        // turn passes on to the profile request.
        if(Data.Instance.notFirstRun) {
            LoadData(UPDATED_LEVELS, eventGetUpdatedLevels);
        }
        else {
            eventMapFilenamesUpdateOver();
        }
    }

    private void eventGetUpdatedLevels(string answer) {
        logVisible += "\neventGetUpdatedLevels: " + answer;
        List<Dictionary<string, object>> listResult = new List<Dictionary<string, object>>();
        if(answer.Length < "ERROR:".Length || answer.Substring(0, "ERROR:".Length) != "ERROR:") {
            listResult = THHelper.HttpAnswerToArray(answer);
        }

        String levelsPath = Application.persistentDataPath + Data.LEVELS_FOLDER;
		if(!Directory.Exists(levelsPath)) {
            Directory.CreateDirectory(levelsPath);
        }

        String mapsPath = Application.persistentDataPath + Data.MAPS_FOLDER;
        if(!Directory.Exists(mapsPath)) {
            Directory.CreateDirectory(mapsPath);
        }

        List<Dictionary<string, object>> updateMaps = GetMapUpdates(listResult);
        
        loadedLevels = new List<string>();
        // Returns the level files to fetch keyed by level index; each index is flagged in
        // updated_levels and its file queued.
        Dictionary<int, string> loadFiles = Data.Instance.levelsData.SetupUpdatesLevels(listResult, updateMaps);
        foreach(KeyValuePair<int, string> pair in loadFiles) {
            Data.Instance.levelsData.updated_levels[pair.Key] = "true";

            MultiLoader.LoadedFile loadedFile = new MultiLoader.LoadedFile();
            loadedFile.load_filename = pair.Value;
            loadedLevels.Add(pair.Value);

            loadedFile.url_downloading = Data.RESOURCES_URL + Data.LEVELS_FOLDER;
            loadedFile.path_saving = Application.persistentDataPath + Data.LEVELS_FOLDER;
            multiloader.loaded_files.Add(loadedFile);
        }

        // At most one map file is queued, always saved locally as map.xml whatever its remote
        // name; an empty result means no map update.
        string file = Data.Instance.levelsData.SetupUpdateMaps(updateMaps);
        if(file != string.Empty) {
            MultiLoader.LoadedFile loadedFile = new MultiLoader.LoadedFile();
            loadedFile.load_filename = file;
            loadedFile.save_filename = "map.xml";
            loadedFile.url_downloading = Data.RESOURCES_URL + Data.MAPS_FOLDER;
            loadedFile.path_saving = Application.persistentDataPath + Data.MAPS_FOLDER;
            multiloader.loaded_files.Add(loadedFile);
        }
        else {
            skipLoadMapTextures = true;
        }

        // Set before the coroutines start so the one that completes the batch can call it.
        multiloader.OverDownloadFunc = eventLevelUpdatesOver;

        if(multiloader.loaded_files.Count > 0) {
            // One coroutine per queued file; each claims the next unclaimed file, so the batch
            // downloads in parallel.
            for(int i = 0; i < multiloader.loaded_files.Count; i++) {
                StartCoroutine("DownloadResource");
            }
        }
        else {
            eventLevelUpdatesOver();
        }
    }

    /// <summary>
    /// Each run marks the file it takes as downloading before its first wait, so coroutines started
    /// in the same loop claim different files. A failed download is still marked complete, so the
    /// batch can finish; only successful answers are saved.
    /// </summary>
    private IEnumerator DownloadResource() {
        if(multiloader.LoadingComplete()) {
            if(multiloader.OverDownloadFunc != null) {
                multiloader.OverDownloadFunc();
                multiloader.OverDownloadFunc = null;
            }

            yield return null;
        }

        int nowLoaded = multiloader.NextInQuery();
        if(nowLoaded == -1) {
            yield return null;
        }

        String url_file = multiloader.loaded_files[nowLoaded].url_downloading + "/" + multiloader.loaded_files[nowLoaded].load_filename;

        WWW www = new WWW(url_file);
        multiloader.loaded_files[nowLoaded].state = MultiLoader.LoadedFile.STATE_DOWNLOADING;

        yield return www;

        string answer = string.Empty;
        // A failure is turned into "ERROR: ..." text so the prefix test below drops it.
        if(www.error == null) {
            answer = www.text;
        }
        else {
            answer = "ERROR: " + www.error;
        }

        Debug.Log("Loaded level: " + url_file + ", " + answer);
        multiloader.loaded_files[nowLoaded].state = MultiLoader.LoadedFile.STATE_COMPLETE;

        // This test uses "ERROR" without the colon, so any file whose text begins with those
        // letters is not saved either.
        if(answer.Length < "ERROR".Length || answer.Substring(0, "ERROR".Length) != "ERROR") {
            string save_filename = multiloader.loaded_files[nowLoaded].path_saving + "/";
            if(multiloader.loaded_files[nowLoaded].save_filename != string.Empty) {
                save_filename += multiloader.loaded_files[nowLoaded].save_filename;
            }
            else {
                save_filename += multiloader.loaded_files[nowLoaded].load_filename;
            }
		
		
            // Writes only when the resolved path stays inside the saving folder; an existing file
            // is deleted and replaced.
            if(IsInsideFolder(multiloader.loaded_files[nowLoaded].path_saving, save_filename)) {
                if(File.Exists(save_filename)) {
                    File.Delete(save_filename);
                }

                // .jpg and .png files are written as raw bytes, anything else as the response
                // text.
                if(save_filename.Substring(save_filename.Length - 4) == ".jpg" || save_filename.Substring(save_filename.Length - 4) == ".png") {
                    File.WriteAllBytes(save_filename, www.bytes);
                }
                else {
                    StreamWriter sw = new StreamWriter(save_filename);
                    sw.Write(answer);
                    sw.Close();
                }
            }
            else {
                Debug.Log("Skipped file outside of folder: " + save_filename);
            }
        }

        // The coroutine whose file completes the batch calls the callback here.
        if(multiloader.LoadingComplete() && multiloader.OverDownloadFunc != null) {
            multiloader.OverDownloadFunc();
        }

        yield return null;
    }

    /// <summary>
    /// Resolves both paths with Path.GetFullPath and requires the file to lie strictly below the
    /// folder: with folder /data/levels, /data/levels/a.txt passes, while /data/levels/../a.txt,
    /// /data/levelsX/a.txt and the folder itself fail. The appended separator stops the levelsX
    /// case; paths that make GetFullPath throw also return false.
    /// </summary>
    private static bool IsInsideFolder(string folder, string filePath) {
        try {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(filePath);
            return full.StartsWith(root, StringComparison.Ordinal) && full.Length > root.Length;
        }
        catch(Exception) {
            return false;
        }
    }

    /// <summary>
    /// Picks the update entries whose level_list value starts with "map:"; entries without that key
    /// count as empty and are skipped. A null or empty input gives an empty list.
    /// </summary>
    private List<Dictionary<string, object>> GetMapUpdates(List<Dictionary<string, object>> listUpdates) {
        List<Dictionary<string, object>> mapList = new List<Dictionary<string, object>>();
        if(listUpdates == null || listUpdates.Count == 0) {
            return mapList;
        }

        for(int i = 0; i < listUpdates.Count; i++) {
            string file = string.Empty;
            if(listUpdates[i].ContainsKey("level_list")) {
                file = listUpdates[i]["level_list"].ToString();
            }

            if(file.Length >= "map:".Length && file.Substring(0, "map:".Length) == "map:") {
                mapList.Add(listUpdates[i]);
            }
        }
        return mapList;
    }

    /// <summary>
    /// Also set as the batch callback, so it returns until every queued file is complete.
    /// </summary>
    private void eventLevelUpdatesOver() {
        if(!multiloader.LoadingComplete()) {
            return;
        }

        // подгрузили - сразу прячем хеши
        Data.Instance.Save();

        // парс новых карт
        if(!skipLoadMapTextures) {
            // Parses the newly saved map and queues each background image it names as a fresh
            // batch.
            Data.Instance.levelsData.map_data = THHelper.ParseLastMap();

            Dictionary<string, bool> parseBackNames = Data.Instance.levelsData.GetMapBackFilenames(Data.Instance.levelsData.map_data);
            multiloader.Clear();

            foreach(KeyValuePair<string, bool> pair in parseBackNames) {
                MultiLoader.LoadedFile loadedFile = new MultiLoader.LoadedFile();
                loadedFile.load_filename = pair.Key;
                loadedFile.url_downloading = Data.RESOURCES_URL + Data.MAPS_FOLDER;
                loadedFile.path_saving = Application.persistentDataPath + Data.MAPS_FOLDER;
                multiloader.loaded_files.Add(loadedFile);
            }

            multiloader.OverDownloadFunc = eventMapFilenamesUpdateOver;
            if(multiloader.loaded_files.Count > 0) {
                for(int i = 0; i < multiloader.loaded_files.Count; i++) {
                    StartCoroutine("DownloadResource");
                }
            }
            else {
                eventMapFilenamesUpdateOver();
            }
        }
        else {
            eventMapFilenamesUpdateOver();
        }
    }

    private void eventMapFilenamesUpdateOver() {
        // Field files are fetched only on a later run that downloaded level files; their names
        // come from parsing those levels.
        if(Data.Instance.notFirstRun && loadedLevels != null && loadedLevels.Count > 0) {
            Dictionary<string, bool> fieldFilenames = THHelper.ParseFieldsFromLevels(loadedLevels);
            multiloader.Clear();

            foreach(KeyValuePair<string, bool> pair in fieldFilenames) {
                MultiLoader.LoadedFile loadedFile = new MultiLoader.LoadedFile();
                loadedFile.load_filename = pair.Key;
                loadedFile.url_downloading = Data.RESOURCES_URL + Data.LEVELS_FOLDER;
                loadedFile.path_saving = Application.persistentDataPath + Data.LEVELS_FOLDER;
                multiloader.loaded_files.Add(loadedFile);
            }
            
            multiloader.OverDownloadFunc = eventLevelFieldsUpdateOver;
            if(multiloader.loaded_files.Count > 0) {
                for(int i = 0; i < multiloader.loaded_files.Count; i++) {
                    StartCoroutine("DownloadResource");
                }
            }
            else {
                eventLevelFieldsUpdateOver();
            }
        }
        else {
            eventLevelFieldsUpdateOver();
        }
    }

    private void eventLevelFieldsUpdateOver() {
        // Default profile values are requested only when the profile is neither Facebook-connected
        // nor already initialized from the server; both paths end at the slot combo request.
        if(Data.Instance.profileData.isFacebookConnected || Data.Instance.profileData.defaultInitFromInternet) {
            LoadData(SLOT_MACHINE_WIN_COMBOS, eventSlotMachineWinCombos);
        }
        else {
            LoadData(DEFAULT_VALUES, eventGetDefaultValues);
        }
    }

    private void eventGetDefaultValues(string answer) {
        logVisible += "\neventGetDefaultValues: " + answer;
        // Unwraps a top-level "response" object when present. Setup runs and the profile is saved
        // only the first time, guarded by defaultInitFromInternet.
        Dictionary<string, object> dict = JSONParser.JSONToDict(answer);
        if(dict != null && dict.ContainsKey("response")) {
            dict = dict["response"] as Dictionary<string, object>;
        }

        if(!Data.Instance.profileData.defaultInitFromInternet) {
            Data.Instance.profileData.defaultInitFromInternet = true;
            Data.Instance.profileData.Setup(dict);
            Data.Instance.Save();
        }

        LoadData(SLOT_MACHINE_WIN_COMBOS, eventSlotMachineWinCombos);
    }

    private void eventSlotMachineWinCombos(string answer) {
        logVisible += "\neventSlotMachineWinCombos: " + answer;
        List<Dictionary<string, object>> listResult = new List<Dictionary<string, object>>();
        // Combos are applied only for a non-error, non-empty answer; the next scene loads either
        // way.
        if(answer.Length < "ERROR".Length || answer.Substring(0, "ERROR".Length) != "ERROR") {
            listResult = THHelper.HttpAnswerToArray(answer);
            if(listResult != null && listResult.Count > 0) {
                Data.Instance.profileData.SetupSlotMachineWinCombos(listResult);
            }
        }

        LoadNextScene();
    }

    void AdjustLine() {
        if(ProgressLine != null) {
            Rect r = ProgressLine.ClipRect;
            r.width = Progress;
            ProgressLine.ClipRect = r;
        }
    }

    void Update() {
    }

    /// <summary>
    /// Forces the fake bar to full and disables it so its Update no longer changes the width.
    /// </summary>
    public void LoadNextScene() {
        
        Transform tr = transform.Find("Progress/Line");
        if(tr != null) {
			FakeLoading fl = tr.GetComponent<FakeLoading>();
			if(fl != null) {
				fl.progress = 100f;
				fl.SetProgress(100f);
				fl.enabled = false;
			}
        }
        
        GameAudio.Play("ProgressBarFull");

		// A first run opens level 0 in level_new, then sets notFirstRun and saves, so later
		// launches take the update path and open the map.
		if (Data.Instance.notFirstRun)
        {
            Application.LoadLevel("map");
        }
        else
        {
			Data.Instance.levelsData.currentLevel = 0;
            Application.LoadLevel("level_new");
            Data.Instance.notFirstRun = true;
            Data.Instance.Save();
        }
    }

    /// <summary>
    /// One batch of downloads, each file tracked by a state that moves from none to downloading to
    /// complete.
    /// </summary>
    public class MultiLoader {
        public Action OverDownloadFunc;
        public List<LoadedFile> loaded_files = new List<LoadedFile>();

        /// <summary>
        /// Index of the first file not yet claimed, or -1 when all are claimed.
        /// </summary>
        public int NextInQuery() {
            for(int i = 0; i < loaded_files.Count; i++) {
                if(loaded_files[i].state == LoadedFile.STATE_NONE) {
                    return i;
                }
            }
            return -1;
        }

        public void Clear() {
            loaded_files.Clear();
        }

        /// <summary>
        /// True when every file is complete, which includes an empty list.
        /// </summary>
        public bool LoadingComplete() {
            for(int i = 0; i < loaded_files.Count; i++) {
                if(loaded_files[i].state != LoadedFile.STATE_COMPLETE) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A new file starts in STATE_NONE since state defaults to 0; an empty save_filename means
        /// the file is saved under load_filename.
        /// </summary>
        public class LoadedFile {
            public const int STATE_NONE = 0;
            public const int STATE_DOWNLOADING = 1;
            public const int STATE_COMPLETE = 2;

            public int state;
            public string url_downloading = string.Empty;
            public string path_saving = string.Empty;
            public string load_filename = string.Empty;
            public string save_filename = string.Empty;

        }
    }
}
