/*
 * Map popup for one level. It shows the level number, the stored star count and a mission hint
 * read from the level's XML file. Play spends a life; for a Facebook-connected profile it posts
 * the new lives count through HTTPRequest, otherwise it passes a canned answer to eventSetProfile
 * directly. eventSetProfile stores the zero-based level and the map scroll position, then loads
 * level_new. Close, or play with no life to spend, hands control back to the map, and the latter
 * also opens the get-more-lives window.
 */
using System.Collections.Generic;
using Core.Helpers;
using UnityEngine;

public class LevelInfoWindowController : MonoBehaviour
{
	/// <summary>
	/// One-based level number, set by whoever creates the popup; while it stays -1 the play button
	/// does nothing.
	/// </summary>
	public int level_index = -1;

	// Use this for initialization
	void Start ()
	{
        GameAudio.Play("popup");
		THHelper.EnableMapControl(false);
		Data.Instance.levelsData.lastClickedLevel = level_index;

        // Reparents under GuiCamera and centres on x and y, keeping the local z.
        transform.parent = GameObject.Find("GuiCamera").transform;

        Vector3 p = transform.localPosition;
        p.x = 0;
        p.y = 0;
        transform.localPosition = p;
		
		transform.FindChild("button_close").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
		transform.FindChild("button_play").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
        
        GameObjectHelper.SetText(transform.FindChild("level_number"), "Level " + level_index);
        GameObjectHelper.SetText(transform.FindChild("level_number_shadow"), "Level " + level_index);
        GameObjectHelper.SetText(transform.FindChild("level_number_shadow2"), "Level " + level_index);

        // Level rows are zero-based and column 2 holds the stars; for example, 2 stars fill star1
        // and star2 and leave star3 empty.
        int stars = Data.Instance.levelsData.levels[level_index - 1][2];
        transform.FindChild("stars/star1").GetComponent<tk2dSprite>().SetSprite(stars > 0 ? "star_filled" : "star_empty");
        transform.FindChild("stars/star2").GetComponent<tk2dSprite>().SetSprite(stars > 1 ? "star_filled" : "star_empty");
        transform.FindChild("stars/star3").GetComponent<tk2dSprite>().SetSprite(stars > 2 ? "star_filled" : "star_empty");
        
        UpdateTextTargetLevel();
	}

    void UpdateTextTargetLevel()
    {
        // show target on level (only first mission)
        int levelNumber = level_index;
        // The file name is zero-padded to three digits; for example, level 7 gives
        // "levels/level_007".
        string locName = "levels/level_" + string.Format("{0:000}", levelNumber);
        string xml = THHelper.LoadXml(locName, locName, true);
        // An empty result leaves the hint text from the prefab unchanged.
        if (xml==string.Empty) return;

        LoaderOnXml loader = new LoaderOnXml();
        loader.Load(xml);
        LevelSettingsData[] levelSettings = loader.Parse<LevelSettingsData>();
        if (levelSettings.Length == 0)
        {
            Debug.Log("Cannot parsing level settings in file");
            return;
        }
        // Only the first target of the first parsed settings entry is used; an unknown type leaves
        // the hint unchanged.
        System.Type typeValue = ManagerMission.GetTypeMission(levelSettings[0].target_1_type);
        if (typeValue == null)
        {
            Debug.Log("Unknown Target Type: " + levelSettings[0].target_1_type);
            return;
        }

        // A known mission type not listed below keeps this empty string, which clears the hint
        // text.
        string target = string.Empty;
        if (typeValue == typeof(MissionCollectPoint))
        {
            target = "Collect point to\ncomplete this level!";
        }
        else if (typeValue == typeof(MissionCollectBlockInColor))
        {
            target = "Collect the right\ncolor blocks to\ncomplete this level!";
        }
        else if (typeValue == typeof(MissionCollectPercentBlock))
        {
            // The raw parameter text is inserted as it is; for example, "50" gives "Clear 50% of
            // blocks to\ncomplete this level!".
            target = "Clear " + levelSettings[0].target_1_params + "% of blocks to\ncomplete this level!";
        }
        else if (typeValue == typeof(MissionCollectGnome))
        {
            target = "Save " + levelSettings[0].target_1_params + " gnomes to\ncomplete this level!";
        }
        
        GameObjectHelper.SetText(transform.FindChild("image_text"), target);
        GameObjectHelper.SetText(transform.FindChild("image_text_shadow"), target);
    }

	void HandleButtonPressedEvent (tk2dButton source)
	{
        GameAudio.Play("SmallButtonClick");
		if (source.name == "button_close")
		{
			THHelper.EnableMapControl(true);
			Object.Destroy(this.gameObject);
		}
		else if (source.name == "button_play" && level_index != -1)
		{
            // Removes the boost info popup, if one is open, before the level starts.
            GameObject popup = GameObject.FindGameObjectWithTag("MapBoostInfoPopup");
			if (popup != null)
			{
				DestroyObject(popup);
				popup = null;
			}
			
			// The life is spent before any network call. On the online path, both buttons and
			// their colliders are disabled so nothing else can be pressed while waiting for the
			// callback.
			if (Data.Instance.profileData.DecLive())
			{
                GameObject.Find("topPanel").GetComponent<TopPanelController>().UpdateInfo();
				
				if(Data.Instance.profileData.isFacebookConnected)
				{
					Dictionary<string, string> fields = new Dictionary<string, string>();
					fields.Add("uid",Data.Instance.profileData.FacebookId);
					fields.Add("lives",Data.Instance.profileData.lives.ToString());

                    GameObject guiCamera = GameObject.Find("GuiCamera");
                    HTTPRequest httpRequest = guiCamera.GetComponent<HTTPRequest>();
                    httpRequest.Request("setProfile", fields, eventSetProfile);
					
					transform.FindChild("button_play").GetComponent<tk2dButton>().enabled = false;
					transform.FindChild("button_play").GetComponent<BoxCollider>().enabled = false;
					transform.FindChild("button_close").GetComponent<tk2dButton>().enabled = false;
					transform.FindChild("button_close").GetComponent<BoxCollider>().enabled = false;
				}
				else
				{
                    // The offline path reuses eventSetProfile with a fixed answer so both paths
                    // share one continuation.
                    GameAudio.Play("EndLife");
					eventSetProfile("{\"response\":{\"state\":0}}"); 
				}
			}
			else
			{
				// No life to spend: hands control back to the map, closes this popup and opens the
				// get-more-lives window instead.
				THHelper.EnableMapControl(true);
				Object.Destroy(this.gameObject);
                GameObject guiCamera = GameObject.Find("GuiCamera");
                MapInterfaceController mapInterface = guiCamera.GetComponent<MapInterfaceController>();
				mapInterface.ToggleWindow("GetMoreLiveWindow");
			}
		}
	}

	void eventSetProfile(string answer)
	{
		List<Dictionary<string, object>> ret = new List<Dictionary<string,object>>();
		// Only answers that do not start with "ERROR:" are parsed; for example, "ERROR: timeout"
		// leaves ret empty. Either way, the level still loads.
		if (answer.Length < "ERROR:".Length || answer.Substring(0, "ERROR:".Length) != "ERROR:")
		{
			ret = THHelper.HttpAnswerToArray(answer);
		}
			
		// Converts the one-based level_index to the zero-based currentLevel; for example, 7
		// becomes 6.
		Data.Instance.levelsData.currentLevel = level_index - 1;
		Object.Destroy(this.gameObject);
		
		// When the main camera has a MapMoveController, its y position is stored and marked
		// active.
		if (Camera.main.GetComponent<MapMoveController>() != null)
		{
			Data.Instance.levelsData.lastMapPosYActive = true;
			Data.Instance.levelsData.lastMapPosY = Camera.main.GetComponent<MapMoveController>().currentPosition.y;
		}

        FirstFlyCameraController.ResetParameters();
        Application.LoadLevel("level_new");
	}
}
