/*
 * Runs the map screen's GUI. Every tk2dButton child of the up and down button groups goes to one
 * handler, which plays a click sound and switches on the button's object name. Most buttons toggle
 * a window by name: ToggleWindow instantiates the prefab from "Prefabs/interface_elements/" when
 * no child of that name exists, and destroys it otherwise. Closing a window also re-enables the
 * level icons and the camera controller. ShowLevelInfo, called by level icons and MoveToNextLevel,
 * opens the level info window for an open level and the locked window for any other.
 */
using UnityEngine;

using Core.Render;

public class MapInterfaceController : MonoBehaviour {
	
	void Start () {
		foreach(Transform down_button in transform.Find("interfaceButtons/down_group"))
		{
			if(down_button.GetComponent<tk2dButton>()!=null)
			{
				down_button.GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
			}
		}
		
		foreach(Transform up_button in transform.Find("interfaceButtons/up_group"))
		{
			if(up_button.GetComponent<tk2dButton>()!=null)
			{
				up_button.GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
			}
		}
	}
	
	public void ToggleWindow(string window)
	{
		ToggleWindow(window, -1);
	}
	
	public void ToggleWindow(string window, int default_sheet)
	{
		// An existing child with the window's name means it is open; the new instance is renamed
		// to the plain window name so this lookup finds it on the next toggle.
		Transform t = transform.FindChild(window);
		if(t == null)
		{
			t = (GameObject.Instantiate(Resources.Load("Prefabs/interface_elements/" + window)) as GameObject).transform;
			t.parent = this.transform;
			t.transform.position = transform.parent.position + new Vector3(0, 0, 80);
			t.name = window;
			t.gameObject.SetActive(true);
			
			// default_sheet 2 only matters for storeWindow, where it opens the "Store" tab; -1
			// keeps the prefab's own default.
			if(window == "storeWindow" && default_sheet == 2)
				t.GetComponent<StoreTabsController>().DefaultTab = "Store";
			
			Debug.Log( t.name + " opened");
		}
		else
		{
			GameObject.DestroyObject(t.gameObject);
			
			// Closing any window turns back on every icon's button under "map/levels" and the main
			// camera's CameraController.
			foreach(Transform icon in GameObject.Find("map").transform.Find("levels"))
			{
				icon.transform.GetComponent<tk2dButton>().enabled = true;
			}
			
			Camera.main.GetComponent<CameraController>().enabled = true;
		}
	}
	
	void HandleButtonPressedEvent(tk2dButton source)
	{
		GameAudio.Play("BigButtonClick");
		print("HandleButtonPressedEvent "+source.name);
		// Cases must match the button objects' names exactly; any other name only plays the sound
		// and logs.
		switch(source.name)
		{
			case "buttonConfig": 
				ToggleWindow("SettingsWindow");
				break;
			case "buttonFacebook": 
				// This window is created anew on every press rather than toggled.
				GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/interface_elements/FacebookConnectWindow")) as GameObject;
				break;
			case "buttonHint": 
				ToggleWindow("HelpWindow");
				break;
			case "buttonMenu": 
				print("Run GameCenter");
				break;
			case "buttonMoney": 
				ToggleWindow("storeWindow", 2);
				break;
			case "buttonTref": 
				Application.LoadLevel("slot_machine");
				break;
			case "buttonLives": 
				ToggleWindow("GetMoreLiveWindow");
				break;
			case "buttonGems":
				ToggleWindow("storeWindow");
				break;
			case "buttonCoins":
				ToggleWindow("storeWindow");
				break;
		}
	}

	void Update () {
	}
	
	public void ShowLevelInfo(int level_index)
	{
		if(THHelper.LevelOpened(level_index))
		{
			
			GameObject window = GameObject.Instantiate(Resources.Load("Prefabs/interface_elements/LevelInfoWindow")) as GameObject;
			if(window != null)
			{
				// Both the info window and its boost component receive the same one-based level
				// index.
				window.GetComponent<LevelInfoWindowController>().level_index = level_index;
				window.GetComponent<BoostInitializer>().level = level_index;
			}
		}
		else
		{
			
			GameObject window = GameObject.Instantiate(Resources.Load("Prefabs/interface_elements/LevelLockedWindow")) as GameObject;
			if(window != null)
			{		
			}
		}
	}
}
