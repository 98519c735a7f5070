/*
 * Builds a small scene for the settings, help, invite and network window prefabs. It has a main
 * camera with an Interface child that windows open under, and the plug-in receiver object. The
 * tests then check the settings switches, the sign-in button and the help links. Open instantiates
 * a prefab by name under Interface and runs a frame so the window starts; Press presses the button
 * at a path below the window. FacebookUnityPlugin.NextLoginSucceedsWithId steers the sign-in
 * result, and opened URLs are read back from EngineHost.OpenedUrls.
 */
using UnityEngine;
using Xunit;

public class SettingsTests
{
	/// <summary>
	/// switches and keys line up by index: the switch at i stores its state under keys[i] in the
	/// common section.
	/// </summary>
	static readonly string[] switches = { "Sounds", "Music", "Notifications", "Hints", "Tutorial" };
	static readonly string[] keys = { "sounds_enabled", "music_enabled", "notifications_enabled", "hints_enabled", "tutorial_enabled" };

	/// <summary>A camera with the interface the windows open under, the plug-in receiver, and the window prefabs.</summary>
	static void Scene()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		GameWorld.Child(cam, "Interface");
		new GameObject("receiver").AddComponent<UnityGameObjectReceiverIAB2>();

		GameObject settings = MapScene.Window("SettingsWindow");
		settings.AddComponent<SettingsWindowController>();
		GameObject buttons = GameWorld.Child(settings, "buttons");
		foreach (string name in new string[] { "close_button", "invite_button", "rest_p_button", "facebook_in_button", "help_button" })
		{
			// Each of these buttons also gets a tk2dSprite, so the sign-in button's sprite name
			// can be checked.
			GameWorld.Child(buttons, name).AddComponent<tk2dSprite>().gameObject.AddComponent<tk2dButton>();
		}
		GameObject group = GameWorld.Child(settings, "switches");
		foreach (string name in switches)
		{
			GameObject button = GameWorld.Child(group, name);
			button.AddComponent<tk2dButton>();
			GameWorld.Child(button, "switch_pict").AddComponent<tk2dSprite>();
		}
		GameObject help = MapScene.Window("HelpWindow");
		help.AddComponent<HelpWindowController>();
		GameObject links = GameWorld.Child(help, "Buttons");
		foreach (string name in new string[] { "Close", "support", "follow_us" })
		{
			GameWorld.Child(links, name).AddComponent<tk2dButton>();
		}
		// The invite and network windows are bare prefabs with no controller.
		MapScene.Window("InviteFriendsWindow");
		MapScene.Window("NetworkInteraction");
	}

	/// <summary>Opens a window prefab under the interface, as the map or level interface does.</summary>
	static Transform Open(string name)
	{
		GameObject window = Object.Instantiate(Resources.Load("Prefabs/interface_elements/" + name)) as GameObject;
		window.transform.parent = GameObject.Find("Interface").transform;
		EngineHost.Frame();
		return window.transform;
	}

	static void Press(Transform window, string path)
	{
		window.Find(path).GetComponent<tk2dButton>().Press();
	}

	[Fact]
	public void EachSwitchFlipsAndIsSavedAndHelpReplacesTheWindow()
	{
		GameWorld.Fresh();
		// All switches start on, so one press each must turn it off.
		Data.Instance.sounds_enabled = Data.Instance.music_enabled = Data.Instance.notifications_enabled = true;
		Data.Instance.hints_enabled = Data.Instance.tutorial_enabled = true;
		Scene();
		Transform window = Open("SettingsWindow");
		Assert.Equal("checkbox_enable", window.Find("switches/Music/switch_pict").GetComponent<tk2dSprite>().spriteName);

		for (int i = 0; i < switches.Length; i++)
		{
			Press(window, "switches/" + switches[i]);
			Assert.Equal("checkbox_disable", window.Find("switches/" + switches[i] + "/switch_pict").GetComponent<tk2dSprite>().spriteName);
		}
		// Each press is saved right away as "False" under its key.
		foreach (string key in keys)
		{
			Assert.Equal("False", PlayerPrefsDict.GetValue("common", key));
		}

		// Help closes the settings window and opens HelpWindow under Interface.
		Press(window, "buttons/help_button");
		EngineHost.Frame();
		Assert.Null(Object.FindObjectOfType(typeof(SettingsWindowController)));
		Assert.Equal("Interface", GameObject.Find("HelpWindow(Clone)").transform.parent.name);
	}

	[Fact]
	public void SignInGoesThroughThePluginAndTheBonusComesOnlyWithAConnection()
	{
		GameWorld.Fresh();
		ProfileData profile = Data.Instance.profileData;
		profile.isFacebookConnected = false;
		profile.FacebookId = "-1";
		profile.useFacebookRegisterStuff = false;
		profile.facebookRegisterStuff.gems = 40;
		profile.gems = 10;
		Scene();
		Transform window = Open("SettingsWindow");

		// The plug-in refuses by itself: nothing changes, no bonus.
		Press(window, "buttons/facebook_in_button");
		// Five frames give the plug-in's refusal time to arrive; the profile stays disconnected
		// with 10 gems.
		EngineHost.RunFrames(5);
		Assert.False(profile.isFacebookConnected);
		Assert.Equal(10, profile.gems);

		// The next login returns this id, so the profile connects, stores the id and gains
		// facebookRegisterStuff's 40 gems (10 + 40 = 50), and the button sprite changes to
		// button_login_out.
		FacebookUnityPlugin.NextLoginSucceedsWithId = "settings-test-player";
		Press(window, "buttons/facebook_in_button");
		EngineHost.RunFrames(5);
		Assert.True(profile.isFacebookConnected);
		Assert.Equal("settings-test-player", profile.FacebookId);
		Assert.Equal(50, profile.gems);
		Assert.Equal("button_login_out", window.Find("buttons/facebook_in_button").GetComponent<tk2dSprite>().spriteName);

		// Invite replaces the settings window with the invite window under Interface.
		Press(window, "buttons/invite_button");
		EngineHost.Frame();
		Assert.NotNull(GameObject.Find("Interface/InviteFriendsWindow(Clone)"));
		Assert.Null(Object.FindObjectOfType(typeof(SettingsWindowController)));

		// Pressing sign-in in a newly opened window while connected signs out: RunUntil waits up
		// to 60 frames, the id goes back to "-1", the 50 gems stay and the sprite returns to
		// button_login_in.
		window = Open("SettingsWindow");
		Press(window, "buttons/facebook_in_button");
		Assert.True(EngineHost.RunUntil(delegate { return !profile.isFacebookConnected; }, 60));
		Assert.Equal("-1", profile.FacebookId);
		Assert.Equal(50, profile.gems);
		Assert.Equal("button_login_in", window.Find("buttons/facebook_in_button").GetComponent<tk2dSprite>().spriteName);
		// The switches stay usable after signing out.
		Assert.True(window.Find("switches/Music").GetComponent<tk2dButton>().enabled);
	}

	[Fact]
	public void HelpLinksOpenTheirUrlsAndCloseShutsTheWindow()
	{
		GameWorld.Fresh();
		Scene();
		Transform window = Open("HelpWindow");

		// Each link opens one URL, read back from OpenedUrls in press order: a support mail
		// address first, then a page.
		Press(window, "Buttons/support");
		Press(window, "Buttons/follow_us");
		Assert.Equal(2, EngineHost.OpenedUrls.Count);
		Assert.StartsWith("mailto:support@", EngineHost.OpenedUrls[0]);
		Assert.Equal("http://www.facebook.com/ExampleGamePage", EngineHost.OpenedUrls[1]);
		// Close removes the window, which is gone after one frame.
		Press(window, "Buttons/Close");
		EngineHost.Frame();
		Assert.Null(Object.FindObjectOfType(typeof(HelpWindowController)));
	}
}
