/*
 * Exercises the Facebook connect window, the avatar cache and the invite list against the plug-in
 * and the local game server. FacebookScene builds each scene: OpenConnectWindow and SignedIn start
 * a fresh world, and then either open the connect window through the start-up dialogs or sign in
 * directly with a set of friends. OpenInviteWindow builds the row and window prefabs and starts
 * one window. Tests press buttons, run frames until a condition holds, then read profile data,
 * renderer states and server answers. Data is shared across tests, so several tests put back the
 * profile fields and level rows they changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class FacebookTests
{
	[Fact]
	public void ConnectOfANewPlayerGrantsTheBonusAndTellsTheListener()
	{
		FacebookConnectWindowController window = FacebookScene.OpenConnectWindow(true);
		ProfileData profile = Data.Instance.profileData;
		int gems = profile.gems;
		GameObject panel = new GameObject("topPanel");
		GameWorld.Child(GameWorld.Child(panel, "gems"), "gems_text").AddComponent<tk2dTextMesh>();
		panel.AddComponent<TopPanelController>();
		string uid = FacebookScene.NewUid();
		// The plug-in's next login returns this fresh id, so the server holds no profile for it.
		FacebookUnityPlugin.NextLoginSucceedsWithId = uid;
		EngineHost.Frame();

		FacebookScene.Press(window, "button_sign");
		// Waits, within RunUntil's limit of 30, for the register bonus to be granted. Three more
		// frames let the window and the top panel update.
		Assert.True(EngineHost.RunUntil(delegate { return profile.useFacebookRegisterStuff; }, 30));
		EngineHost.RunFrames(3);

		Assert.True(profile.isFacebookConnected);
		Assert.Equal(uid, profile.FacebookId);
		// The bonus adds facebookRegisterStuff.gems to the gems held before signing in.
		Assert.Equal(gems + profile.facebookRegisterStuff.gems, profile.gems);
		Assert.True(FacebookScene.Shown(window, "title_success"));
		Assert.Equal(THHelper.NumberToNumberAndZpt(profile.gems.ToString()), panel.transform.Find("gems/gems_text").GetComponent<tk2dTextMesh>().text);
		// The server's stored profile for the uid carries the same gem total.
		Assert.Contains("\"gems\":\"" + profile.gems + "\"", FacebookScene.Call("getProfile", "uid", uid));

		FacebookScene.Press(window, "button_back");
		EngineHost.Frame();
		// Closing after a successful connect sends one FacebookConnectOk event to the dispatcher's
		// listener.
		Assert.Equal(1, FacebookScene.Listener.received);
		Assert.True(window == null);
		// Data lives for the whole process, so the connected flag is put back for later tests.
		profile.isFacebookConnected = false;
	}

	[Fact]
	public void ConnectRestoresASavedProfileAndReloadsTheMap()
	{
		FacebookConnectWindowController window = FacebookScene.OpenConnectWindow(true);
		ProfileData profile = Data.Instance.profileData;
		List<int[]> levels = Data.Instance.levelsData.levels;
		// Row 59 is zeroed first so that the restored row differs from what the game holds.
		levels[59] = new int[] { 0, 0, 0, 0, 0 };
		// The copied list shares the row arrays, but replacing element 59 in the copy leaves
		// levels untouched.
		List<int[]> saved = new List<int[]>(levels);
		saved[59] = new int[] { 1, 4321, 2, 0, 0 };
		string uid = FacebookScene.NewUid();
		// The server gets a profile for the new uid with 100 more gems and the changed row, so the
		// sign-in finds a saved profile.
		FacebookScene.Call("setProfile", "uid", uid, "gems", (profile.gems + 100).ToString(), "coins", "0", "lives", "1", "spins", "0", "level_progress", THHelper.GetLevelStatesInString(saved));
		int restored = profile.gems + 100;
		FacebookUnityPlugin.NextLoginSucceedsWithId = uid;
		EngineHost.Frame();

		FacebookScene.Press(window, "button_sign");
		// A restore ends by loading the map scene, and the test waits for that scene name.
		Assert.True(EngineHost.RunUntil(delegate { return Application.loadedLevelName == "map"; }, 30));

		Assert.Equal(restored, profile.gems);
		Assert.Equal(new int[] { 1, 4321, 2, 0, 0 }, levels[59]);
		// The returning profile gets no register bonus, and the restored data is marked to be
		// saved to the server.
		Assert.False(profile.useFacebookRegisterStuff);
		Assert.True(Data.Instance.saveNowToServer);
		Assert.True(window == null);
		levels[59] = new int[] { 0, 0, 0, 0, 0 };
		Data.Instance.saveNowToServer = false;
		profile.isFacebookConnected = false;
	}

	[Fact]
	public void RefusedSignInShowsTheProblemAndGrantsNothing()
	{
		FacebookConnectWindowController window = FacebookScene.OpenConnectWindow(true);
		int gems = Data.Instance.profileData.gems;
		// A null id makes the plug-in's next login fail.
		FacebookUnityPlugin.NextLoginSucceedsWithId = null;
		EngineHost.Frame();

		FacebookScene.Press(window, "button_sign");
		Assert.True(EngineHost.RunUntil(delegate { return FacebookScene.Shown(window, "title_problem"); }, 30));
		EngineHost.RunFrames(3);

		Assert.False(FacebookScene.Shown(window, "title_success"));
		Assert.False(Data.Instance.profileData.isFacebookConnected);
		// The id stays at the -1 that OpenConnectWindow set.
		Assert.Equal("-1", Data.Instance.profileData.FacebookId);
		Assert.Equal(gems, Data.Instance.profileData.gems);
		Assert.False(Data.Instance.profileData.useFacebookRegisterStuff);
	}

	[Fact]
	public void SignInWithoutAnswerTimesOutAfterThirtySeconds()
	{
		// No receiver object is created, so no login answer reaches the window.
		FacebookConnectWindowController window = FacebookScene.OpenConnectWindow(false);
		// Each frame counts as one second. maximumDeltaTime is raised to 1 so Unity does not cap
		// the step below that.
		EngineHost.FrameTime = 1f;
		Time.maximumDeltaTime = 1f;
		EngineHost.Frame();

		FacebookScene.Press(window, "button_sign");
		// After 30 seconds the window still shows connecting; the next frame passes the limit and
		// switches it to the problem state.
		EngineHost.RunFrames(30);
		Assert.True(FacebookScene.Shown(window, "title_connecting"));
		EngineHost.Frame();

		Assert.True(FacebookScene.Shown(window, "title_problem"));
		Assert.False(FacebookScene.Shown(window, "title_connecting"));
		Assert.False(Data.Instance.profileData.isFacebookConnected);
	}

	[Fact]
	public void CachedAvatarIsHandedToTheCallerWithoutTheNetworkAndAFailedDownloadIsNotCached()
	{
		GameWorld.Fresh();
		string folder = Path.Combine(Application.persistentDataPath, "facebook_icons");
		Directory.CreateDirectory(folder);
		byte[] jpeg = new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0, 11, 8, 0, 50, 0, 40, 1, 1, 0x11, 0, 0xFF, 0xD9 };
		File.WriteAllBytes(Path.Combine(folder, "1234.jpg"), jpeg);
		Data.Instance.profileData.isFacebookConnected = false;
		// A new process: no loader yet.
		typeof(FacebookIconLoader).GetField("alreadyExist", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		// The loader gets an empty icon list and one frame to start before SetupIcon is called.
		new GameObject("FacebookIconLoader").AddComponent<FacebookIconLoader>().facebookIconsList = new List<FacebookIconLoader.FacebookIcon>();
		EngineHost.Frame();
		// Out of the stand-in's reach, so the download fails: nothing is cached.
		FacebookIconLoader.thisLink.SetupIcon("5678");
		EngineHost.Frame();

		Texture2D got = null;
		// The callback has already run when SetupIcon returns, before any frame, so the texture
		// came from the file rather than from a download.
		FacebookIconLoader.thisLink.SetupIcon("1234", delegate(string id, Texture2D icon) { got = icon; });

		Assert.NotNull(got);
		Assert.Same(got, FacebookIconLoader.thisLink.GetIconTex("1234"));
		// Only the cached file is in the folder, so the failed 5678 download left no file behind,
		// and 1234.jpg is unchanged.
		Assert.Equal(new string[] { Path.Combine(folder, "1234.jpg") }, Directory.GetFiles(folder));
		Assert.Equal(jpeg, File.ReadAllBytes(Path.Combine(folder, "1234.jpg")));
	}

	[Fact]
	public void InviteListTicksScrollsAndSendsToTheTickedFriends()
	{
		List<string> ids = FacebookScene.SignedIn(10);
		GameObject window = FacebookScene.OpenInviteWindow();
		Transform list = window.transform.Find("FriendsList");
		Assert.Equal(10, list.childCount);
		// With the list at y 100, the first seven of the ten rows are drawn.
		Assert.Equal(new bool[] { true, true, true, true, true, true, true, false, false, false }, FacebookScene.Visible(list));
		InviteFriendsWindowFriendController first = list.GetChild(0).GetComponent<InviteFriendsWindowFriendController>();
		// Row 3 is pressed twice, so it ends unticked and only rows 0 and 5 stay ticked.
		foreach (int i in new int[] { 0, 3, 5, 3 })
			list.GetChild(i).Find("Tick").GetComponent<tk2dButton>().Press();
		Assert.Equal("Tick", first.transform.Find("Tick").GetComponent<tk2dSprite>().spriteName);
		Assert.Equal("Untick", list.GetChild(3).Find("Tick").GetComponent<tk2dSprite>().spriteName);

		// Pressing the scroll area starts the drag; the finger then moves from 100 through 250 to
		// 900.
		window.transform.Find("ScrollArea").GetComponent<tk2dButton>().Press();
		FacebookScene.Drag(100f, 250f, 900f);
		Assert.Equal(387.5f, list.localPosition.y);
		Assert.Equal(new bool[] { false, false, false, true, true, true, true, true, true, true }, FacebookScene.Visible(list));
		// A second drag with no new press on the scroll area leaves the list where it was.
		FacebookScene.Drag(900f, 500f);
		Assert.Equal(387.5f, list.localPosition.y);

		// The expected log lines, in list order, for the two ticked friends.
		string ticked = "Sending invite to: " + ids[0] + Environment.NewLine + "Sending invite to: " + ids[5];
		FacebookUnityPlugin.NextRequestSucceeds = true;
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		// Console output is captured to check the invite log. It is put back in finally even if
		// the wait throws.
		Console.SetOut(log);
		try
		{
			window.transform.Find("Buttons/inviteButton").GetComponent<tk2dButton>().Press();
			// The send counts as done once no FacebookSendInvites object is left.
			Assert.True(EngineHost.RunUntil(delegate { return UnityEngine.Object.FindObjectOfType(typeof(FacebookSendInvites)) == null; }, 10));
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.True(window == null);
		Assert.Contains(ticked + Environment.NewLine, log.ToString());
		Assert.Contains("Invites sent successfuly", log.ToString());
		// The plug-in recorded one request addressed to both ticked ids, comma-separated.
		Assert.Contains("to=" + ids[0] + "," + ids[5], FacebookUnityPlugin.Invites);
	}

	[Fact]
	public void SignInReadsTheFriendsForTheInviteList()
	{
		List<string> ids = FacebookScene.SignedIn(2);

		Assert.Equal(2, FacebookConnect.friends.Count);
		// Each friend entry is a dictionary holding the id and the name the plug-in was given.
		Dictionary<string, object> second = (Dictionary<string, object>)FacebookConnect.friends[1];
		Assert.Equal(ids[1], second["id"]);
		Assert.Equal("Friend 2", second["name"]);
	}

	[Fact]
	public void InviteRowsAreTheFriendsWithThePictureTheLoaderHas()
	{
		List<string> ids = FacebookScene.SignedIn(2);
		string folder = Path.Combine(Application.persistentDataPath, "facebook_icons");
		Directory.CreateDirectory(folder);
		// Only the second friend has a cached picture, and SetupIcon loads it into the loader.
		File.WriteAllBytes(Path.Combine(folder, ids[1] + ".jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0, 11, 8, 0, 50, 0, 40, 1, 1, 0x11, 0, 0xFF, 0xD9 });
		FacebookIconLoader.thisLink.SetupIcon(ids[1]);

		Transform list = FacebookScene.OpenInviteWindow().transform.Find("FriendsList");
		Assert.Equal(2, list.childCount);
		Assert.Equal("Friend 2 " + ids[1], list.GetChild(1).Find("Name").GetComponent<tk2dTextMesh>().text);
		// The second row's Photo holds one child, the picture from the loader.
		Assert.Equal(1, list.GetChild(1).Find("Photo").childCount);
	}
}

/// <summary>Receives the window events a listener of an EventDispatcher gets.</summary>
class ConnectOkListener : MonoBehaviour
{
	/// <summary>
	/// The number of FacebookConnectOk events, read by the first connect test.
	/// </summary>
	public int received;

	/// <summary>
	/// The window's EventDispatcher reaches this method by its name.
	/// </summary>
	void OnEvent_FacebookConnectOk(GameObject sender)
	{
		received++;
	}
}

/// <summary>
/// The map's GUI camera with the start-up dialogs and the Facebook prefabs, built as the engine
/// would hold them: only the objects, children and components the code looks up.
/// </summary>
static class FacebookScene
{
	public static ConnectOkListener Listener;

	/// <summary>
	/// Fresh world; the start-up dialogs (held before their own first state) open the connect window
	/// at their Facebook step, with a test listener beside them. With receiver false no plug-in
	/// answer arrives.
	/// </summary>
	public static FacebookConnectWindowController OpenConnectWindow(bool receiver)
	{
		GameObject gui = Camera();
		gui.AddComponent<HTTPRequest>();
		InitDialogsController dialogs = gui.AddComponent<InitDialogsController>();
		// Disabled so that Unity runs neither its Start nor its Update; ShowNextWindow(2) below
		// opens the Facebook step directly.
		dialogs.enabled = false;
		GameWorld.Child(gui, "interfaceButtons");
		if (receiver)
			new GameObject("UnityGameObjectReceiverIAB2").AddComponent<UnityGameObjectReceiverIAB2>();
		EngineHost.CreatePrefab("Prefabs/interface_elements/NetworkInteraction");
		GameObject prefab = EngineHost.CreatePrefab("Prefabs/interface_elements/FacebookConnectWindow");
		prefab.AddComponent<FacebookConnectWindowController>();
		prefab.AddComponent<EventDispatcher>();
		GameWorld.Child(prefab, "back").AddComponent<tk2dSprite>();
		// The parts shown at first keep enabled renderers, while the connecting, problem and
		// success parts start hidden. Shown reads these renderers.
		foreach (string name in new string[] { "button_exit", "button_sign", "text_get40gems", "image", "title" })
			GameWorld.Child(prefab, name).AddComponent<Renderer>();
		foreach (string name in new string[] { "button_back", "image_connecting", "title_connecting", "image_problem", "title_problem", "image_success", "title_success" })
			GameWorld.Child(prefab, name).AddComponent<Renderer>().enabled = false;
		foreach (string name in new string[] { "button_exit", "button_sign", "button_back" })
			prefab.transform.Find(name).gameObject.AddComponent<tk2dButton>();
		// These profile fields are reset because Data is one instance for the whole process.
		ProfileData profile = Data.Instance.profileData;
		profile.isFacebookConnected = false;
		profile.FacebookId = "-1";
		profile.facebookInviteCounter = 0;
		profile.useFacebookRegisterStuff = false;
		Data.Instance.saveNowToServer = false;
		Data.Instance.levelsData.lastMaxCompletedLevel = 5;

		dialogs.ShowNextWindow(2);
		FacebookConnectWindowController window = gui.GetComponentInChildren<FacebookConnectWindowController>();
		Listener = new GameObject("listener").AddComponent<ConnectOkListener>();
		// The listener is registered on the opened window's dispatcher so the tests can count its
		// events.
		window.GetComponent<EventDispatcher>().AddListener(Listener.gameObject);
		return window;
	}

	/// <summary>
	/// Fresh world with the plug-in receiver and the icon loader, signed in as the settings window
	/// does it, the plug-in knowing friends "Friend 1".."Friend n"; returns their new ids.
	/// </summary>
	public static List<string> SignedIn(int friends)
	{
		Camera();
		new GameObject("UnityGameObjectReceiverIAB2").AddComponent<UnityGameObjectReceiverIAB2>();
		new GameObject("FacebookIconLoader").AddComponent<FacebookIconLoader>().facebookIconsList = new List<FacebookIconLoader.FacebookIcon>();
		EngineHost.CreatePrefab("Prefabs/interface_elements/NetworkInteraction");
		List<string> ids = new List<string>();
		// Friends maps the new ids to Friend 1..n in order; for example, SignedIn(2) returns two
		// ids named Friend 1 and Friend 2.
		FacebookUnityPlugin.Friends = new Dictionary<string, string>();
		for (int i = 1; i <= friends; i++)
		{
			ids.Add(NewUid());
			FacebookUnityPlugin.Friends.Add(ids[i - 1], "Friend " + i);
		}
		FacebookUnityPlugin.NextLoginSucceedsWithId = NewUid();
		// Signs in the way the settings window does; five frames let the login and friends answers
		// arrive.
		THHelper.StartNetworkInteraction("FacebookConnect");
		EngineHost.RunFrames(5);
		FacebookUnityPlugin.Friends = null;
		return ids;
	}

	/// <summary>The invite window as the settings window opens it, started.</summary>
	public static GameObject OpenInviteWindow()
	{
		GameObject row = EngineHost.CreatePrefab("Prefabs/interface_elements/InviteFriendsWindowFriend");
		row.AddComponent<InviteFriendsWindowFriendController>();
		GameWorld.Child(row, "Name").AddComponent<tk2dTextMesh>();
		GameObject tick = GameWorld.Child(row, "Tick");
		tick.AddComponent<tk2dButton>();
		tick.AddComponent<tk2dSprite>();
		GameWorld.Child(row, "Photo").AddComponent<tk2dClippedSprite>();
		GameObject prefab = EngineHost.CreatePrefab("Prefabs/interface_elements/InviteFriendsWindow");
		prefab.AddComponent<InviteFriendsWindowController>();
		GameWorld.Child(GameWorld.Child(prefab, "Buttons"), "inviteButton").AddComponent<tk2dButton>();
		GameWorld.Child(prefab, "ScrollArea").AddComponent<tk2dButton>();
		// FriendsList starts at y 100, the position the visibility and scroll asserts start from.
		GameWorld.Child(prefab, "FriendsList").transform.localPosition = new Vector3(0f, 100f, 0f);
		// The window is instantiated from Resources, and one frame starts it so that its rows are
		// built.
		GameObject window = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/interface_elements/InviteFriendsWindow"));
		EngineHost.Frame();
		return window;
	}

	static GameObject Camera()
	{
		GameWorld.Fresh();
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		// The GUI objects hang under GuiCamera, below the tagged main camera.
		return GameWorld.Child(camera, "GuiCamera");
	}

	public static string NewUid()
	{
		// The N format gives 32 hex digits with no hyphens, and a new id on each call keeps tests
		// apart on the server.
		return Guid.NewGuid().ToString("N");
	}

	public static void Press(FacebookConnectWindowController window, string button)
	{
		window.transform.Find(button).GetComponent<tk2dButton>().Press();
	}

	public static bool Shown(FacebookConnectWindowController window, string part)
	{
		return window.transform.Find(part).renderer.enabled;
	}

	/// <summary>The answer of one server call made through the game's HTTPRequest.</summary>
	public static string Call(string method, params string[] fields)
	{
		Dictionary<string, string> post = new Dictionary<string, string>();
		// Fields come as name, value pairs, so Call("getProfile", "uid", id) posts uid=id. An odd
		// count would index past the end.
		for (int i = 0; i < fields.Length; i += 2)
			post.Add(fields[i], fields[i + 1]);
		string answer = null;
		new GameObject("request").AddComponent<HTTPRequest>().Request(method, post, delegate(string text) { answer = text; });
		// The answer stays null if nothing arrives within the wait.
		EngineHost.RunUntil(delegate { return answer != null; }, 10);
		return answer;
	}

	/// <summary>One finger down at the first height, moved through the others, then lifted.</summary>
	public static void Drag(params float[] heights)
	{
		// All touches are at x 320; Drag(100, 250, 900) gives Began at 100, Moved at 250 and 900,
		// then Ended at 900.
		EngineHost.SetTouches(new Touch(0, new Vector2(320f, heights[0]), TouchPhase.Began));
		EngineHost.Frame();
		for (int i = 1; i < heights.Length; i++)
		{
			EngineHost.SetTouches(new Touch(0, new Vector2(320f, heights[i]), TouchPhase.Moved));
			EngineHost.Frame();
		}
		EngineHost.SetTouches(new Touch(0, new Vector2(320f, heights[heights.Length - 1]), TouchPhase.Ended));
		EngineHost.Frame();
		// Touches are cleared so that later frames see no finger.
		EngineHost.SetTouches();
	}

	/// <summary>Whether each row of the list would be drawn.</summary>
	public static bool[] Visible(Transform list)
	{
		bool[] shown = new bool[list.childCount];
		for (int i = 0; i < shown.Length; i++)
			shown[i] = list.GetChild(i).Find("Name").renderer.enabled;
		return shown;
	}
}
