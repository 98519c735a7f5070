/*
 * Help popup that raises the gnome status and blocks map control while open. It closes on "Close",
 * and opens a support mail draft or the game's Facebook page for the other two buttons.
 */
using UnityEngine;


public class HelpWindowController : MonoBehaviour {
	
	void Start(){					
		
		EventManager.CreateEvent("SetStatusGnome", true);
		
		GameAudio.Play("popup");
		
		THHelper.EnableMapControl(false);
		
		foreach(Transform t in transform.Find("Buttons")) {
			t.GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
		}
	}
	
	/// <summary>
	/// Paired with the status raised in Start.
	/// </summary>
	void OnDestroy(){
		EventManager.CreateEvent("SetStatusGnome", false);
	}
	
	void HandleButtonPressedEvent (tk2dButton source)
	{
		GameAudio.Play("SmallButtonClick");
		switch(source.name) {
			case "Close":
				THHelper.EnableMapControl(true);
				DestroyObject(gameObject);
				break;
			case "support":
				// The window stays open while the external mail or browser app is used.
				Application.OpenURL("mailto:support@studio.example?subject=Treasure Trail issue&body=Write here you text");
				break;
			case "follow_us":
				Application.OpenURL("http://www.facebook.com/ExampleGamePage");
				break;
		}
	}
	
	void Update(){
		
		
	}
}
