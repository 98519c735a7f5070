/*
 * Pause menu: opening it pauses the timer and deactivates gameplay status, and resuming undoes
 * both. Restart, menu and settings hand control to another window instead. For those, sendPacket
 * is cleared so that OnDestroy does not lower the gnome status the next window relies on.
 */
using UnityEngine;

public class GamePauseController : MonoBehaviour {
	
	public GameplayController game;
	
	/// <summary>
	/// Stays true unless the menu hands over to another window.
	/// </summary>
	private bool sendPacket = true;
	
	void Start(){					
		
		EventManager.CreateEvent("SetStatusGnome", true);
		
		GameAudio.Play("popup");
		
		foreach (Transform t in transform.Find("buttons")) {
			t.GetComponent<tk2dButton>().ButtonPressedEvent+=OnEventButtonPressed;		
		}
		EventManager.CreateEvent("ChangeStatusActive", false);
		EventManager.CreateEvent("PauseTimer", null);
	}
	
	
	void Update(){
		
		
				
	}
	
	void OnDestroy(){
		if(!sendPacket) return;
		EventManager.CreateEvent("SetStatusGnome", false);
	}
	
	
	private void OnEventButtonPressed(tk2dButton btn){
		
		GameAudio.Play("SmallButtonClick");
				
		if(btn.name == "resume_button" || btn.name == "exit_button"){
			EventManager.CreateEvent("ChangeStatusActive", true);
			EventManager.CreateEvent("ResumeTimer", null);
			if(game != null) game.Resume();
			Destroy(gameObject);
		} else
		if( (btn.name == "restart_button" ) ||
		    (btn.name == "menu_button")){
			// The timer is not resumed here; the exit window resumes it if the player cancels.
			EventManager.CreateEvent("ChangeStatusActive", true);
			
			sendPacket = false;
			
			Destroy(gameObject);
			Transform go=((GameObject)Instantiate(Resources.Load("Prefabs/interface_elements/GameExitWindow"))).transform;
			Vector3 v=go.position;
			v.z=-50;											// изменяем расположение окна
			go.transform.position=v;
			go.name = "GameExitWindow";	
			// The restart button opens the exit window in restart mode; the menu button opens it
			// in return-to-map mode.
			go.GetComponent<GameExitController>().restartLevel = btn.name == "restart_button";
		} else
		if(btn.name == "settings_button"){
			sendPacket = false;
			EventManager.CreateEvent("ChangeStatusActive", true);
			Destroy(gameObject);
			Transform go=((GameObject)Instantiate(Resources.Load("Prefabs/interface_elements/SettingsWindow"))).transform;
			Vector3 v=go.position;
			v.z=-50;											// изменяем расположение окна
			go.transform.position=v;
			go.name = "SettingsWindow";				
		}
	}
	
}
