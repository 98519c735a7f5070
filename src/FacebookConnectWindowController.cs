/*
 * Runs the Facebook sign-in popup as a small state machine: state 0 shows the offer, state 1 waits
 * for the connector, and state 2 shows the result until the player closes the window. Signing in
 * starts a FacebookConnect interaction whose Status callback reaches FacebookStatus, either from
 * the connector or from the 30-second timeout in Update. A successful sign-in then fetches the
 * server profile through the static LoadDataPlayer and OnProfile pair. That pair keeps its
 * callbacks in static fields, so one request is tracked at a time.
 */
using UnityEngine;
using System;
using Core.Helpers;
using System.Collections.Generic;

public class FacebookConnectWindowController : MonoBehaviour {
	
	private string logString=string.Empty;
	/// <summary>
	/// 0 = offer shown, 1 = connecting (button presses are ignored), 2 = result shown.
	/// </summary>
	private int state;
	private float timerWaitConnect;					// таймер ожидания подключения
	private float timerPauseStart;
	private float timerPauseTotal = 0;
	private MonoBehaviour fbConnector;
	
	static System.Action<bool> _dataPlayerStatusAction;
	static bool MapLoaded = false;
	
	void Start(){					
			
		Data.Instance.enterToGameCounter++;
		Data.Instance.Save();
		
		GameAudio.Play("popup");
		
		THHelper.EnableMapControl(false);
		
		// Parents the window to the GUI camera and centres it, keeping its own depth.
		transform.parent=GameObject.Find("GuiCamera").transform;
		transform.localPosition=new Vector3(0, 0, transform.localPosition.z); 
		
		transform.FindChild("button_exit").GetComponent<tk2dButton>().ButtonPressedEvent+=HandleButtonPressedEvent;
		transform.FindChild("button_sign").GetComponent<tk2dButton>().ButtonPressedEvent+=HandleButtonPressedEvent;
		transform.FindChild("button_back").GetComponent<tk2dButton>().ButtonPressedEvent+=HandleButtonPressedEvent;
		
		ProfileData.FacebookRegisterStuff stuff=Data.Instance.profileData.facebookRegisterStuff;
		string desc="Get "+stuff.gems+" Gems!";
		GameObjectHelper.SetText(transform.FindChild("text_get40gems"), desc);
		
		FacebookUnityPlugin.EnableLog();
		FacebookUnityPlugin.Init(FacebookConnect.appID, FacebookConnect.permissions);
		// Logs out right after Init, so every attempt starts from a signed-out plugin.
		FacebookUnityPlugin.Logout();
	}
	
	/// <summary>
	/// Static, so a later LoadDataPlayer call replaces the completion callback of a request still
	/// pending.
	/// </summary>
	private static System.Action<bool,string> compledLoadProfileAction=null;
	
	void HandleButtonPressedEvent (tk2dButton source)
	{
		GameAudio.Play("SmallButtonClick");
		
		if(state==0){
			
			if(source.name=="button_exit"){
			
				// не вводит учетные данные facebook
				THHelper.EnableMapControl(true);
				GetComponent<EventDispatcher>().SendEvent("FacebookConnectOk", gameObject);
				Destroy(gameObject);
				
			}else if(source.name=="button_sign"){
				
				// вводит учетные данные facebook
				transform.FindChild("button_sign").renderer.enabled=false;
				transform.FindChild("button_exit").renderer.enabled=false;
				
				transform.FindChild("image").renderer.enabled=false;
				transform.FindChild("title").renderer.enabled=false;
				transform.FindChild("text_get40gems").renderer.enabled=false;
				
				
				transform.FindChild("image_connecting").renderer.enabled=true;
				transform.FindChild("title_connecting").renderer.enabled=true;
				
				// Swaps the backdrop to the short dialog while the connecting view is shown.
				transform.FindChild("back").GetComponent<tk2dSprite>().SetSprite("dialog_back_short");
				
				// Entering state 1 and stamping the start time arms the timeout check in Update.
				state=1;
				timerWaitConnect=Time.time;
				
				// The connector may not start; then no Status callback arrives and only the Update
				// timeout ends the wait.
				fbConnector=THHelper.StartNetworkInteraction("FacebookConnect");
				if(fbConnector!=null){
					((FacebookConnect)fbConnector).Status+=FacebookStatus;
					UnityGameObjectReceiverIAB2.facebookConnectWindowController=this;
				}
			}						
			
		}else if(state==2){
			
			// In the result view the exit button closes the window just as the back button does.
			if(source.name=="button_back" || source.name=="button_exit"){
			
				THHelper.EnableMapControl(true);
				GetComponent<EventDispatcher>().SendEvent("FacebookConnectOk", gameObject);
				Destroy(gameObject);
				
			}
			
		}
	}

	/// <summary>
	/// A zero timer means no wait is running. Example: the wait starts at 10 s, so at 40.5 s 40.5 -
	/// 0 - 10 = 30.5 &gt; 30 and the attempt is reported as failed with id "-1".
	/// </summary>
	void Update(){
		
		// контроль за подключением - если идет больше 30 секунд
		if(timerWaitConnect!=0 && Time.time - timerPauseTotal-timerWaitConnect>30){
			FacebookStatus(false, "-1");
			timerWaitConnect=0;
		}
		
	}
	
	void OnDestroy(){
		
		// Destroys the connector this window started, so a late Status callback cannot reach a
		// destroyed window.
		if(fbConnector!=null){
			Destroy(fbConnector);
			fbConnector=null;
		}
		
		UnityGameObjectReceiverIAB2.facebookConnectWindowController=null;
	}
	
	// колбэк на результат регистрации через facebook
	private void FacebookStatus(bool connected_, string id){
		
		// Clears the timer first so that Update cannot report a second, timed-out result.
		timerWaitConnect=0;
		
		Debug.Log("FacebookStatus connected: "+connected_+", id = "+id);
		
		Data.Instance.profileData.isFacebookConnected=connected_;
		Data.Instance.profileData.FacebookId=id;
		Data.Instance.Save();
		
		if(connected_){
			
			
			        // On success the result view is only reached through OnProfile's fallback
			        // paths; a profile that loads reloads the map scene instead.
			        LoadDataPlayer(id,OnFacebookConnect, gameObject, true, null);
		}else{
			
			OnFacebookConnect(connected_, id);
		}
		
	}
	
	/// <summary>
	/// Stores both callbacks and the map flag in static fields for OnProfile, then posts the saved
	/// FacebookId as "uid" to "getProfile".
	/// </summary>
	public static void LoadDataPlayer(string id, System.Action<bool,string> compleadEventer,GameObject root,bool mapLoad,System.Action<bool> dataPlayerStatuAction) {
		_dataPlayerStatusAction=dataPlayerStatuAction;
		MapLoaded=mapLoad;
		
		compledLoadProfileAction=compleadEventer;
		
        // грузим профиль с сервера
        Dictionary <string, string> post = new Dictionary<string, string>();
        post.Add("uid", Data.Instance.profileData.FacebookId);
        // Reuses one HTTPRequest component on the root and adds it only when it is missing.
        if (!root.GetComponent(typeof(HTTPRequest))) {
            root.AddComponent<HTTPRequest>();            
        }
        root.GetComponent<HTTPRequest>().Request ("getProfile", post, OnProfile);
    }
	private static void OnProfile(string profileJSON){
		List<System.Collections.Generic.Dictionary<string,object>> res=THHelper.HttpAnswerToArray(profileJSON, true);
		
		// No profile on the server counts as a new account: the status callback gets false, but
		// completion still gets true with the stored id.
		if(res.Count==0){
			if (_dataPlayerStatusAction!=null)
				_dataPlayerStatusAction(false);
			if (compledLoadProfileAction!=null)
				compledLoadProfileAction(true,Data.Instance.profileData.FacebookId);
			return;
		}
		
		// грузим все данные в профиль
		Dictionary <string, object> answer=res[0];
		
		// An answer without "level_progress" is handled like an empty answer, and the local
		// profile stays as it is.
		if(!answer.ContainsKey("level_progress")){
			if (_dataPlayerStatusAction!=null)
				_dataPlayerStatusAction(false);
			if (compledLoadProfileAction!=null)
				compledLoadProfileAction(true,Data.Instance.profileData.FacebookId);
			return;
		}
		
		// The server profile overwrites the local data, is saved, and is marked to be sent back to
		// the server.
		Data.Instance.saveNowToServer=true;
		
		Data.Instance.profileData.Setup(answer);
		Data.Instance.Save();
		
		if (_dataPlayerStatusAction!=null)
			_dataPlayerStatusAction(true);
		
		// When a map reload was asked for, the scene change takes the place of the completion
		// callback.
		if (MapLoaded)
			Application.LoadLevel("map");

	}
	
	/// <summary>
	/// Grants the Facebook bonus, saves locally, and asks the dialog controller to push the profile
	/// to the server.
	/// </summary>
	void TotalSave(){
		
		Data.Instance.profileData.IncFacebookStuff();
		Data.Instance.Save();
		Data.Instance.saveProgressToServer=true;
		GameObject.Find("GuiCamera").GetComponent<InitDialogsController>().SaveProfileToServer();
		
	}
	
	/// <summary>
	/// Switches from the connecting view to the success or problem view. On success it hides and
	/// disables the map's Facebook button, then refreshes the top panel and the interface buttons.
	/// </summary>
	public void ShowFacebookState(bool success){
		
		transform.FindChild("image_problem").renderer.enabled=false;
		transform.FindChild("title_problem").renderer.enabled=false;
		transform.FindChild("image_connecting").renderer.enabled=false;
		transform.FindChild("title_connecting").renderer.enabled=false;
		
		if(!success){
			
			transform.FindChild("image_problem").renderer.enabled=true;
			transform.FindChild("title_problem").renderer.enabled=true;

		}else{
			
			transform.FindChild("image_success").renderer.enabled=true;
			transform.FindChild("title_success").renderer.enabled=true;
		}
		transform.FindChild("button_back").renderer.enabled=true;
		
		// The button's input follows its visibility, so it only stays clickable while sign-in has
		// not succeeded.
		GameObject go=GameObject.Find("buttonFacebook");
		if(go!=null){
			go.renderer.enabled=!success;
			go.GetComponent<tk2dButton>().enabled=go.renderer.enabled;
		}
		
		if(GameObject.Find("topPanel")!=null){
			GameObject.Find("topPanel").GetComponent<TopPanelController>().UpdateInfo();
		}
		
		if(Camera.main.transform.Find("GuiCamera/interfaceButtons")!=null)
		   	Camera.main.transform.Find("GuiCamera/interfaceButtons").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Entering state 2 first makes later button presses close the window.
	/// </summary>
	void OnFacebookConnect(bool success, string id){
		
		state=2;
		
		if (success) {
			TotalSave();
		}
		
		ShowFacebookState(success);
	}
}
