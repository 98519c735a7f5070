/*
 * Map popup saying a level is locked: it blocks map control, centres itself under GuiCamera, and
 * its OK button restores map control and destroys the popup.
 */
using UnityEngine;

public class LevelLockedWindowController : MonoBehaviour
{
	void Start ()
	{
        GameAudio.Play("popup");
		THHelper.EnableMapControl(false);
		
		transform.parent = GameObject.Find("GuiCamera").transform;
		// Centres on x and y but keeps the local z from the prefab.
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
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
