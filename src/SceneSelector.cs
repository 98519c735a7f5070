/*
 * Hooks seven scene buttons, found by object name, to one handler that loads the matching scene.
 * The names in Start must match both the scene's objects and the name checks in the handler.
 */
using UnityEngine;

public class SceneSelector : MonoBehaviour
{
	void Start ()
    {
        // If a listed button is absent, Find returns null and GetComponent throws, so Start stops
        // before the remaining buttons are hooked.
        GameObject.Find("button_scene_game_with_time").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
        GameObject.Find("button_scene_game_with_steps").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
        GameObject.Find("button_scene_loading").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
        GameObject.Find("button_scene_map_with_news").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
        GameObject.Find("button_scene_map_with_upgrade").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
        GameObject.Find("button_scene_store").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
        GameObject.Find("button_scene_slot_machine").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
    }

    /// <summary>
    /// Both game buttons open the same scene at level 0; both map buttons open the map.
    /// </summary>
    void HandleButtonPressedEvent (tk2dButton source)
    {
        // Dispatch compares the sender's object name. A hooked button whose name matches none of
        // these loads nothing.
        if (source.name == "button_scene_game_with_time")
        {
            // The level is set before the load, so the game scene reads level 0 when it starts.
            Data.Instance.levelsData.currentLevel = 0;
            Application.LoadLevel("level_new");
        }
        else if (source.name == "button_scene_game_with_steps")
        {
            Data.Instance.levelsData.currentLevel = 0;
            Application.LoadLevel("level_new");
        }
        else if (source.name == "button_scene_loading")
        {
            Application.LoadLevel("loading");
        }
        else if (source.name == "button_scene_map_with_news" || source.name == "button_scene_map_with_upgrade")
        {
            Application.LoadLevel("map");
        }
        else if (source.name == "button_scene_store")
        {
            Application.LoadLevel("store");
        }
        else if (source.name == "button_scene_slot_machine")
        {
            Application.LoadLevel("slot_machine");
        }
    }
}
