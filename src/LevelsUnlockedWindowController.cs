/*
 * Map popup announcing newly unlocked levels. It blocks map control while open; OK restores it,
 * scrolls the map to firstUnlockedLevelIndex when that was set, and sends LevelsUnlockedWindowOk.
 */
using UnityEngine;

public class LevelsUnlockedWindowController : MonoBehaviour
{
	public int firstUnlockedLevelIndex = -1;
	
	// Use this for initialization
	void Start ()
	{
        GameAudio.Play("popup");
		THHelper.EnableMapControl(false);
		
		transform.parent = GameObject.Find("GuiCamera").transform;
		transform.localPosition = new Vector3(0,0,
			transform.localPosition.z);
		
		transform.FindChild("button_ok").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
	}
	
	void HandleButtonPressedEvent (tk2dButton source)
	{
        GameAudio.Play("SmallButtonClick");
		if (source.name == "button_ok")
		{
			THHelper.EnableMapControl(true);
			Object.Destroy(this.gameObject);
			
			// -1 means no level was given, so the map camera is left where it is.
			if (firstUnlockedLevelIndex != -1)
			{
				Camera.main.GetComponent<MapMoveController>().GoToLevel(firstUnlockedLevelIndex);
			}
			// Unity destroys the object only at the end of the frame, so GetComponent and the
			// event still work after the Destroy call.
			GetComponent<EventDispatcher>().SendEvent("LevelsUnlockedWindowOk", gameObject);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
