// Stand-in for the Facebook sign-in plug-in: sign-in fails unless a test set NextLoginSucceedsWithId. Replies reach UnityGameObjectReceiverIAB2 on a later frame.
public static class FacebookUnityPlugin
{
	public static string response;

	// Test-only: the next Login succeeds as this id (then reset); null means it fails.
	public static string NextLoginSucceedsWithId;

	// The id that the "me" request after a successful Login answers with, once.
	static string meId;

	public static void EnableLog()
	{
	}

	public static void Init(string appId, string[] permissions)
	{
	}

	public static void Login()
	{
		meId = NextLoginSucceedsWithId;
		NextLoginSucceedsWithId = null;
		if (meId != null)
			Reply("OnLoginSuccess", "logged in");
		else
			Reply("OnLoginError", "sign-in is not available");
	}

	public static void Logout()
	{
		meId = null;
	}

	public static void GenericRequest(string graphPath, string parameters, string httpMethod, string data)
	{
		if (graphPath == "me" && meId != null)
		{
			JSONObject me = new JSONObject();
			me.AddField("id", meId);
			me.AddField("name", "Player");
			meId = null;
			Reply("OnRequestResponse", me.ToString());
		}
		else
			Reply("OnRequestError", "request is not available");
	}

	static void Reply(string method, string message)
	{
		PluginCallbacks.SendToReceiver("UnityGameObjectReceiverIAB2", method, message);
	}
}
