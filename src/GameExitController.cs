/*
 * Shows the confirmation popup for leaving or restarting a level. On restart it spends a life and
 * reloads the scene. Without lives it opens the lives shop and keeps its own buttons disabled
 * until that shop, or the gems window it may open, is closed. When the popup is not restarting,
 * its close button returns to the map.
 */
using UnityEngine;

public class GameExitController : MonoBehaviour {
	
	public bool restartLevel;
	private GameObject goAddLives;
	
	void Start(){					
		
		// Raises the gnome status for as long as the popup exists; OnDestroy lowers it again.
		EventManager.CreateEvent("SetStatusGnome", true);
		
		GameAudio.Play("popup");
		
		foreach (Transform t in transform.Find("buttons")) {
			t.GetComponent<tk2dButton>().ButtonPressedEvent+=OnEventButtonPressed;		
		}
		
		if(restartLevel){
			// When restarting, the close button shows the play sprite and starts the restart.
			transform.FindChild("buttons/close_button").GetComponent<tk2dSprite>().SetSprite("button_play");
		}
		
		EventManager.CreateEvent("ChangeStatusActive", false);
		
		
	}
	
	void OnDestroy(){
		EventManager.CreateEvent("SetStatusGnome", false);
	}
	
	private void EnableButtons(bool enable) {
		foreach (Transform t in transform.Find("buttons")) {
			t.GetComponent<tk2dButton>().enabled = enable;		
		}
	
	}
	private void OnEventButtonPressed(tk2dButton btn){
		
		GameAudio.Play("SmallButtonClick");
		
		// Resumes the paused game and timer, since this popup is reached from the pause menu with
		// the timer still paused.
		if(btn.name == "exit_button"){
			EventManager.CreateEvent("ChangeStatusActive", true);
			EventManager.CreateEvent("ResumeTimer", null);
			if(GameplayController.Instance != null) GameplayController.Instance.Resume();
			Destroy(gameObject);
		} else
		if(btn.name == "close_button"){
			if(restartLevel) {
				// DecLive returning true means a life was spent and the level can reload.
				if(Data.Instance.profileData.DecLive()) {
					Application.LoadLevel(Application.loadedLevelName);
				} else {
					// Buttons are disabled so that no second action starts while the lives window
					// is open.
					EnableButtons(false);
							goAddLives = (GameObject)Instantiate(Resources.Load("Prefabs/interface_elements/GetMoreLiveWindow")); 
							if (goAddLives != null){
								Vector3 vector = goAddLives.transform.position;
								vector.z = -70;
								vector.y = 45;
								goAddLives.transform.position = vector;
								
								goAddLives.GetComponent<GetMoreLiveWindowController>().OnCloseWindow = OnCloseWindowGetMoreLiveWindow;
								goAddLives.GetComponent<GetMoreLiveWindowController>().OnOpenNotEnoughGemsWindow = OnOpenNotEnoughGemsWindow;
								
							}
				}
			} else {
				Data.Instance.levelsData.toNextLevelNow=false;
				Application.LoadLevel("map");
			}
		}	
	}	
	
	/// <summary>
	/// After the lives window closes, the restart is tried again; with still no life the popup just
	/// stays open.
	/// </summary>
	private void OnCloseWindowGetMoreLiveWindow(GameObject go){
		EnableButtons(true);
		if (restartLevel) { 
			if (Data.Instance.profileData.DecLive()) { 
				Application.LoadLevel(Application.loadedLevelName);
			} 
		}
	}
	
	/// <summary>
	/// The lives window passes the gems window it opened; hooking its close lets this popup
	/// re-enable its buttons.
	/// </summary>
	private void OnOpenNotEnoughGemsWindow(GameObject go){
		if(go){
			if(go.GetComponent<NotEnoughGemsWindowController>()!=null){
				go.GetComponent<NotEnoughGemsWindowController>().OnClose = OnCloseNotEnoughGemsWindow;	
			}
		}
	}
	
	private void OnCloseNotEnoughGemsWindow(string result, NotEnoughGemsWindowController t){
		if(goAddLives!=null) {
			DestroyObject(goAddLives);
			goAddLives = null;
		}
		EnableButtons(true);
	}
}
