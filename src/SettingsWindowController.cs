/*
 * Settings window with sound, music, notification, hint and tutorial switches and Facebook login.
 * Start sends SetStatusGnome true and ChangeStatusActive false, disables map control and routes
 * every child of buttons and switches to one handler. It also loads the switch states from
 * Data.Instance and, when a Facebook id is stored, the avatar. Login subscribes FacebookStatus to
 * a FacebookConnect interaction; logout is applied by Update 1.5 seconds after the plugin call.
 * FacebookStatus writes the profile, saves, refreshes the UI and loads player data; a successful
 * load makes closing reload the map scene.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.Helpers;

public class SettingsWindowController : MonoBehaviour 
{
	private bool connected = false;
	private int bonus_value = 0;
    private string bonus_type = string.Empty;
	private Transform connBonusText = null;
    private Transform connBonusParent = null;

    GameObject topPanelObj = null;

    /// <summary>
    /// Pairs a checkbox sprite with a flag. Setting SetStatus swaps the sprite between
    /// checkbox_enable and checkbox_disable and rebuilds it before storing the value. The
    /// constructor goes through the setter, so the sprite and the flag start in step.
    /// </summary>
    class  InfoSwitch
    {
        private string _name;
        private bool _status;
        private tk2dSprite _sprite;

        public InfoSwitch(string name, bool start_status, tk2dSprite sprite)
        {
            _name = name;
            _sprite = sprite;
            SetStatus = start_status;
        }

        public bool SetStatus
        {
            set
            {
                if (_sprite != null)
                {
                    _sprite.SetSprite(value ? "checkbox_enable" : "checkbox_disable");
                    _sprite.ForceBuild();
                }

                _status = value;
            }

            get
            {
                return _status;
            }
        }

        public string GetName
        {
            get
            {
                return _name;
            }
        }

    }

    /// <summary>
    /// Keyed by the names of the children of switches. Start indexes Sounds, Music, Notifications,
    /// Hints and Tutorial, so each must exist or the indexer throws KeyNotFoundException. Two
    /// children with the same name make Add throw ArgumentException.
    /// </summary>
    SortedDictionary<string, InfoSwitch > Switches = new SortedDictionary<string, InfoSwitch>();

    /* this flag set false when open help window and off behaviour OnDesctroy*/
    bool sendPacket = true;

	void SetModeSwitch(string name, bool status) 
	{
	}
	
	// Use this for initialization
	void Start () 
	{
        EventManager.CreateEvent("SetStatusGnome", true);
        GameAudio.Play("popup");

		topPanelObj = GameObject.Find ( "topPanel" );
		
        THHelper.EnableMapControl(false);
        EventManager.CreateEvent("ChangeStatusActive", false);
        UpdateConnectionBonus();

		// Each child of buttons and switches needs a tk2dButton; if one is missing, GetComponent
		// returns null and the subscription throws.
		foreach ( Transform b in transform.Find ( "buttons" ) )
		{
			b.GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
        }

        foreach (Transform b in transform.Find("switches"))
        {
            b.GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
            // Created unchecked; the real states from Data.Instance are applied below.
            Switches.Add(b.name, new InfoSwitch(b.name, false, b.Find("switch_pict").GetComponent<tk2dSprite>()));
        }

		UpdateFacebookConnectButton ();

		Switches["Sounds"].SetStatus = Data.Instance.sounds_enabled;
		Switches["Music"].SetStatus = Data.Instance.music_enabled;
        Switches["Notifications"].SetStatus = Data.Instance.notifications_enabled;
        Switches["Hints"].SetStatus = Data.Instance.hints_enabled;
        Switches["Tutorial"].SetStatus = Data.Instance.tutorial_enabled;
		

        string facebookId = Data.Instance.profileData.FacebookId;
        // "-1" is the id the logout path stores, so both it and an empty string mean no linked
        // account.
        if(facebookId != "-1" && facebookId != string.Empty)
            {
                GameObject go = GameObject.Find("FacebookIconLoader");
                if (go != null)
                {
                    FacebookIconLoader fbIconLoader = go.GetComponent<FacebookIconLoader>();
                    if (fbIconLoader != null)
                    {
                        fbIconLoader.SetupIcon(facebookId, CreateAvatar);
                    }
                }
            }

		FacebookUnityPlugin.EnableLog ();
		FacebookUnityPlugin.Init ( FacebookConnect.appID, FacebookConnect.permissions );
        // If the profile says not connected, the plugin is logged out so its session matches the
        // profile.
        if(!Data.Instance.profileData.isFacebookConnected)
        {
            FacebookUnityPlugin.Logout();
        }
	}



    /// <summary>
    /// Callback for FacebookIconLoader that turns the downloaded texture into a sprite pivoted at
    /// its centre (a 50x50 texture gets origin (25, 25)). The sprite is parented at local (-150,
    /// 100, -1) at double scale on layer 8. FacebookStatus looks it up by the name avatar_img to
    /// remove it on logout.
    /// </summary>
    private void CreateAvatar(string fbID, Texture2D tex)
    {
        // Calculate the texture position
        tk2dSpriteCollectionSize coll = tk2dSpriteCollectionSize.Explicit(480, 960);
        Rect rect = new Rect(0, 0, tex.width, tex.height);
        Vector2 origin = new Vector2(rect.width / 2, rect.height / 2);
        GameObject go = tk2dSprite.CreateFromTexture(tex, coll, rect, origin);
        go.name = "avatar_img";
        go.transform.parent = transform;
        go.transform.localPosition = new Vector3(-150, 100, -1);
        go.transform.localScale = new Vector3(2, 2, 1);
        go.layer = 8;
    }

	void OnDestroy()
	{
        // Only the help button clears sendPacket, so opening the help window skips the
        // SetStatusGnome false event.
        if (!sendPacket) return;
		
    	EventManager.CreateEvent("SetStatusGnome", false);
	}

	/// <summary>
	/// Shows the logout sprite when connected and the login sprite otherwise. The connection bonus
	/// block is shown only while not connected; its Transform is looked up once and cached.
	/// </summary>
	void
	UpdateFacebookConnectButton()
	{
		if ( Data.Instance.profileData.isFacebookConnected == true )
		{
			transform.Find ( "buttons/facebook_in_button" ).GetComponent<tk2dSprite>().SetSprite("button_login_out");
		}
		else
		{
			transform.Find ( "buttons/facebook_in_button" ).GetComponent<tk2dSprite>().SetSprite("button_login_in");
			Debug.Log ( Data.Instance.profileData.FacebookId );
		}


		// Hide connection bonus info when already connected
		if ( connBonusParent == null )
		{
			connBonusParent = transform.FindChild ( "connection_bonus_info" );
		}
		if ( connBonusParent != null )
		{
			connBonusParent.gameObject.SetActive ( ! Data.Instance.profileData.isFacebookConnected );
		}
	}

	void
	HandleButtonPressedEvent ( tk2dButton source )
	{
        GameAudio.Play("SmallButtonClick");
        switch(source.name)
        {
            case "close_button":
                EventManager.CreateEvent("ChangeStatusActive", true);
                EventManager.CreateEvent("ResumeTimer", null);

                THHelper.EnableMapControl(true);
			// Reloads the map scene only when the window is on the map and CompleadLoadProfile
			// reported a successful load while this window was open.
			if ( Application.loadedLevelName == "map" && connectedFaceBook)
			{
				Application.LoadLevel ( "map" );
			}
                DestroyObject(gameObject);
                break;

            case "invite_button":
                if (Data.Instance.profileData.isFacebookConnected)
                {
                    THHelper.EnableMapControl(true);
                    GameObject new_win_obj = (GameObject)Instantiate(Resources.Load("Prefabs/interface_elements/InviteFriendsWindow"));

                    new_win_obj.transform.parent = transform.parent;
                    new_win_obj.transform.position = transform.parent.position + new Vector3(0, 0, 80);
                    DestroyObject(gameObject);
                }
                else
                {
                    Debug.LogWarning("Not logged in facebook");
                }
                break;

            case "rest_p_button":
                THHelper.EnableMapControl(true);
                DestroyObject(gameObject);
                break;
            case "facebook_in_button":
                // Connecting starts a FacebookConnect interaction whose Status event calls
                // FacebookStatus. Disconnecting logs the plugin out, starts logoutTimer and
                // disables every button and switch until Update finishes the logout.
                if (!Data.Instance.profileData.isFacebookConnected)
                {
                    (THHelper.StartNetworkInteraction("FacebookConnect") as FacebookConnect).Status += new FacebookConnect.FacebookConnectionUpdate(FacebookStatus);
                    THHelper.EnableMapControl(false);
                }
                else
                {
                    FacebookUnityPlugin.Logout();
                    logoutTimer = Time.time;
                    SetEnableButtons(false);
                }
                break;
            case "help_button":
                sendPacket = false;
                THHelper.EnableMapControl(true);
                DestroyObject(gameObject);
                // DestroyObject takes effect only at the end of the frame, so transform.parent is
                // still valid here for placing the help window.
                GameObject help_win_obj = (GameObject)Instantiate(Resources.Load("Prefabs/interface_elements/HelpWindow"));

                help_win_obj.transform.parent = transform.parent;
                help_win_obj.transform.position = transform.parent.position + new Vector3(0, 0, 80);
                break;
            case "Sounds":
                // Each switch flips its flag on Data.Instance, redraws the checkbox from the new
                // value and saves. For example, sounds on becomes off with the checkbox_disable
                // sprite.
                Data.Instance.sounds_enabled = !Data.Instance.sounds_enabled;
                Switches["Sounds"].SetStatus = Data.Instance.sounds_enabled;
                Data.Instance.Save();
                break;
            case "Music":
                Data.Instance.music_enabled = !Data.Instance.music_enabled;
                Switches["Music"].SetStatus = Data.Instance.music_enabled;
                Data.Instance.Save();
                break;
            case "Notifications":
                Data.Instance.notifications_enabled = !Data.Instance.notifications_enabled;
                Switches["Notifications"].SetStatus = Data.Instance.notifications_enabled;
                Data.Instance.Save();
                break;
            case "Hints":
                Data.Instance.hints_enabled = !Data.Instance.hints_enabled;
                Switches["Hints"].SetStatus = Data.Instance.hints_enabled;
                Data.Instance.Save();
                break;
            case "Tutorial":
                Data.Instance.tutorial_enabled = !Data.Instance.tutorial_enabled;
                Switches["Tutorial"].SetStatus = Data.Instance.tutorial_enabled;
                Data.Instance.Save();
                break;
        }
	}


    /// <summary>
    /// Applies a login result. It writes the connected state and id to the profile, grants the
    /// Facebook reward only on connect, saves locally, and flags and requests a server save. It
    /// then refreshes the top panel and this window, and loads or removes the avatar. On connect it
    /// also loads the player's data. It ends by re-enabling the buttons that the logout path
    /// disabled.
    /// </summary>
    private void FacebookStatus(bool connected_, string id)
    {
        Data.Instance.profileData.isFacebookConnected = connected_;
        Data.Instance.profileData.FacebookId = id;
        connected = connected_;
        if (connected_) Data.Instance.profileData.IncFacebookStuff();
        Data.Instance.Save();
        Data.Instance.saveProgressToServer = true;

		if ( GameObject.Find ( "GuiCamera" ) != null )
		{
			GameObject.Find ( "GuiCamera" ).GetComponent<InitDialogsController>().SaveProfileToServer();
		}
		if ( topPanelObj != null )
		{
			topPanelObj.GetComponent<TopPanelController>().UpdateInfo ();
		}

        UpdateFacebookConnectButton();

        if (Camera.main.transform.Find("GuiCamera/interfaceButtons"))
        {
            Camera.main.transform.Find("GuiCamera/interfaceButtons").gameObject.SetActive(true);
        }

        GameObject btnFacebook = GameObject.Find("buttonFacebook");

        if( btnFacebook != null)
        {
            // The standalone Facebook button is shown and clickable only while not connected.
            btnFacebook.renderer.enabled = !connected;
            btnFacebook.GetComponent<tk2dButton>().enabled = btnFacebook.renderer.enabled;
        }

        if (connected_)
        {
            GameObject go = GameObject.Find("FacebookIconLoader");
            if (go != null)
            {
                FacebookIconLoader fbIconLoader = go.GetComponent<FacebookIconLoader>();
                if (fbIconLoader != null)
                {
                    fbIconLoader.SetupIcon(id, CreateAvatar);
                }
            }
        }
        else
        {
            Transform avatar = transform.Find("avatar_img");
            if (avatar != null) DestroyObject(avatar.gameObject);
        }

        if (connected_)
        {
            // CompleadLoadProfile receives the load result and sets connectedFaceBook on success.
            FacebookConnectWindowController.LoadDataPlayer(id, null, gameObject, false, CompleadLoadProfile);
        }

        SetEnableButtons(true);
    }

    /// <summary>
    /// Turns every tk2d button under buttons and switches on or off together.
    /// </summary>
    void SetEnableButtons(bool enable)
    {
        // enable false and true: buttons connection and disconnection facebook
        foreach (Transform b in transform.Find("buttons"))
        {
            b.GetComponent<tk2dButton>().enabled = enable;
        }

        foreach (Transform b in transform.Find("switches"))
        {
            b.GetComponent<tk2dButton>().enabled = enable;            
        }
    }

    private void CompleadLoadProfile(bool status)
    {
        // A failed load leaves connectedFaceBook unchanged.
        if (status)
        {
            connectedFaceBook = true;
        }
    }

	private bool connectedFaceBook = false;
	
	/// <summary>
	/// Shows the first non-zero Facebook reward, checked in the order gems, coins, lives, spins, as
	/// "+value". With gems 0 and coins 500 the label reads "+500"; when all are zero, bonus_type
	/// stays empty and the label is blank. Commit applies the new text to the mesh.
	/// </summary>
	void
	UpdateConnectionBonus()
	{
		if ( connBonusText == null )
		{
			connBonusText = transform.FindChild ( "connection_bonus_info/connection_bonus_text" );
		}

		if ( connBonusText != null )
		{
			if ( Data.Instance.profileData.facebookRegisterStuff.gems != 0 )
			{
				bonus_type = "gems";
				bonus_value = Data.Instance.profileData.facebookRegisterStuff.gems;
			}
			else if ( Data.Instance.profileData.facebookRegisterStuff.coins != 0 )
			{
				bonus_type = "coins";
				bonus_value = Data.Instance.profileData.facebookRegisterStuff.coins;
			}
			else if ( Data.Instance.profileData.facebookRegisterStuff.lives != 0 )
			{
				bonus_type = "lives";
				bonus_value = Data.Instance.profileData.facebookRegisterStuff.lives;
			}
			else if ( Data.Instance.profileData.facebookRegisterStuff.spins != 0 )
			{
				bonus_type = "spins";
				bonus_value = Data.Instance.profileData.facebookRegisterStuff.spins;
			}

			// View
			connBonusText.GetComponent<tk2dTextMesh>().text = bonus_type == string.Empty ? string.Empty : "+" + bonus_value;
			// Apply changes
			connBonusText.GetComponent<tk2dTextMesh>().Commit ();
		}
	}

    /// <summary>
    /// Zero means no logout is pending; otherwise it holds the Time.time of the logout request.
    /// </summary>
    private float logoutTimer = 0f;

	// Update is called once per frame
	void Update () 
    {
        // Finishes a logout once more than 1.5 seconds have passed. If the timer was set at 10.0,
        // the frame at 11.6 gives 1.6 and calls FacebookStatus(false, "-1"). Clearing the timer
        // first stops a repeat.
        if(logoutTimer != 0 && Time.time - logoutTimer > 1.5f)
        {
            logoutTimer = 0;
            FacebookStatus(false, "-1");
        }
	}
}
