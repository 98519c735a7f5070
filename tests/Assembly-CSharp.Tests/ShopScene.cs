using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The few scene objects and window prefabs the store, gem, lives and boost windows look up.
/// </summary>
static class ShopScene
{
	/// <summary>The map's start-up naming the shop's deals rows by boost type (InitBoostTypes.Init).</summary>
	public static void NameDeals()
	{
		// names and kinds are parallel arrays, so entry i of one pairs with entry i of the other;
		// index 1, for example, pairs "Big Bomb" with BoostType.Bomb, and both arrays must keep
		// the same length and order.
		string[] names = { "Magic Hammer", "Big Bomb", "Color Dynamite", "Master Key", "Vine Clipper", "Magic Magnet" };
		BoostType[] kinds = { BoostType.Magic_Hammer, BoostType.Bomb, BoostType.Color_Dynamite, BoostType.Master_key, BoostType.Vine_Clipper, BoostType.Magic_Magnet };
		InitBoostTypes types = new GameObject("InitBoostTypes").AddComponent<InitBoostTypes>();
		types.boostTypes = new InitBoostTypes.BoostNameAndType[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			types.boostTypes[i] = new InitBoostTypes.BoostNameAndType();
			types.boostTypes[i].type = kinds[i];
			types.boostTypes[i].name = names[i];
			// The sprite name is the enum name in lower case, so Magic_Hammer gives
			// "magic_hammer".
			types.boostTypes[i].sprite = kinds[i].ToString().ToLower();
		}
		types.Init(Data.Instance.profileData.shopData);
	}

	/// <summary>Camera.main with its GuiCamera child; the start-up dialogs on it (job 7) stay off, only its setProfile is used.</summary>
	public static GameObject Gui()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		GameObject gui = GameWorld.Child(cam, "GuiCamera");
		gui.AddComponent<HTTPRequest>();
		gui.AddComponent<InitDialogsController>().enabled = false;
		new GameObject("UnityGameObjectReceiverIAB2").AddComponent<UnityGameObjectReceiverIAB2>();
		return gui;
	}

	public static tk2dButton Button(GameObject parent, string name)
	{
		GameObject go = GameWorld.Child(parent, name);
		go.AddComponent<Renderer>();
		go.AddComponent<BoxCollider>();
		go.AddComponent<tk2dSprite>();
		return go.AddComponent<tk2dButton>();
	}

	public static tk2dTextMesh Text(GameObject parent, string name)
	{
		return GameWorld.Child(parent, name).AddComponent<tk2dTextMesh>();
	}

	public static Renderer Image(GameObject parent, string name, bool shown)
	{
		Renderer r = GameWorld.Child(parent, name).AddComponent<Renderer>();
		r.enabled = shown;
		return r;
	}

	public static string TextOf(GameObject root, string path)
	{
		// path is relative to root, with '/' between levels as in Transform.Find;
		// "buttons/back_button" under the AddGemsWindow prefab is an example.
		return root.transform.Find(path).GetComponent<tk2dTextMesh>().text;
	}

	public static void Press(GameObject root, string path)
	{
		root.transform.Find(path).GetComponent<tk2dButton>().Press();
	}

	/// <summary>A method answered by the server stand-in, read as the game reads it.</summary>
	public static List<Dictionary<string, object>> Ask(string method, string uid)
	{
		// answer stays null until the HTTPRequest callback sets it, and that is the condition
		// RunUntil waits on, with 10 as its limit.
		string answer = null;
		Dictionary<string, string> fields = new Dictionary<string, string>();
		if (uid != null)
		{
			fields.Add("uid", uid);
		}
		new GameObject("ask").AddComponent<HTTPRequest>().Request(method, fields, delegate(string text) { answer = text; });
		EngineHost.RunUntil(delegate { return answer != null; }, 10);
		// The flag passed here is true only when a uid was sent with the request.
		return THHelper.HttpAnswerToArray(answer, uid != null);
	}

	/// <summary>The shop rows as the start-up dialogs load them; call before building the scene.</summary>
	public static void LoadShop()
	{
		Data.Instance.profileData.shopData = Ask("getShop", null);
		// "-1" is the same player id that ServerGems sends as the uid for getProfile.
		Data.Instance.profileData.FacebookId = "-1";
	}

	/// <summary>The gems the server stand-in holds from the last setProfile of this player.</summary>
	public static string ServerGems()
	{
		// Reads the gems field of the first row of the answer.
		return Ask("getProfile", "-1")[0]["gems"].ToString();
	}

	public static Dictionary<string, object> Row(string id)
	{
		// Ids are compared as strings, so a numeric id 3 matches "3". List.Find gives null when no
		// row matches.
		return Data.Instance.profileData.shopData.Find(delegate(Dictionary<string, object> r) { return r["id"].ToString() == id; });
	}

	public static void NotEnoughGemsPrefab()
	{
		GameObject w = EngineHost.CreatePrefab("Prefabs/interface_elements/NotEnoughGemsWindow");
		w.AddComponent<NotEnoughGemsWindowController>();
		Button(w, "button_exit");
		Button(w, "button_buy");
		Text(w, "text_gems");
		Text(w, "text_price");
	}

	public static void GetMoreLivePrefab()
	{
		GameObject w = EngineHost.CreatePrefab("Prefabs/interface_elements/GetMoreLiveWindow");
		w.AddComponent<GetMoreLiveWindowController>();
		Button(w, "closeButton");
		Button(w, "buy_button");
		Text(w, "count_gems");
		Text(w, "last_lives_text");
	}

	public static void AddGemsPrefabs()
	{
		GameObject w = EngineHost.CreatePrefab("Prefabs/interface_elements/AddGemsWindow");
		w.AddComponent<AddGemsWindowController>();
		Button(GameWorld.Child(w, "buttons"), "back_button");
		foreach (string name in new string[] { "gems_images", "image_processing", "image_problem", "image_success" })
		{
			// Only gems_images starts shown; the processing, problem and success images start
			// hidden.
			Image(w, name, name == "gems_images");
		}
		Text(w, "saleTimer");
		GameObject line = EngineHost.CreatePrefab("Prefabs/interface_elements/AddGemsLine");
		// The tag is what GemLines uses to find every line made from this prefab.
		line.tag = "AddGemsLine";
		line.AddComponent<AddGemsLineController>();
		Text(line, "countGems");
		Text(line, "price");
		// save_comment gets a hidden Renderer on the same object as its text mesh.
		Text(line, "save_comment").gameObject.AddComponent<Renderer>().enabled = false;
		Image(line, "best_deal", false);
		Image(line, "saleIcon", false);
		Button(line, "button_buy");
	}

	/// <summary>The gem lines of the open AddGemsWindow, top (smallest pack) first.</summary>
	public static List<AddGemsLineController> GemLines()
	{
		List<AddGemsLineController> lines = new List<AddGemsLineController>();
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("AddGemsLine"))
		{
			lines.Add(go.GetComponent<AddGemsLineController>());
		}
		// Sorting by index makes the result independent of the order in which
		// FindGameObjectsWithTag returns objects.
		lines.Sort(delegate(AddGemsLineController a, AddGemsLineController b) { return a.index.CompareTo(b.index); });
		return lines;
	}
}
