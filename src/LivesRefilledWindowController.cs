/*
 * Popup saying lives were refilled. Exit only closes it and restores map control; play opens the
 * level info window for the level after the last unlocked one.
 */
using UnityEngine;

public class LivesRefilledWindowController : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
        GameAudio.Play("popup");
		THHelper.EnableMapControl(false);
		
		transform.parent = GameObject.Find("GuiCamera").transform;
		transform.localPosition = new Vector3(0,0,
			transform.localPosition.z);
		
		transform.FindChild("button_exit").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
		transform.FindChild("button_play").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
	}
	
	void HandleButtonPressedEvent (tk2dButton source)
	{
        GameAudio.Play("SmallButtonClick");
		if (source.name == "button_exit")
		{
			THHelper.EnableMapControl(true);
			Object.Destroy(this.gameObject);
		}
		else if (source.name == "button_play")
		{
			THHelper.EnableMapControl(true);
			
			// For example, if GetLastUnlockedLevel() returns 9, ShowLevelInfo receives 10.
			int nextLevel = THHelper.GetLastUnlockedLevel() + 1;
			
            GameObject guiCamera = GameObject.Find("GuiCamera");
            MapInterfaceController mapInterface = guiCamera.GetComponent<MapInterfaceController>();
			mapInterface.ShowLevelInfo(nextLevel);
			
			// Map control is turned back on above, but LevelInfoWindowController.Start turns it
			// off again when the info window starts.
			Object.Destroy(this.gameObject);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
