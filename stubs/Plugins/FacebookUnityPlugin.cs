// Stand-in for the Facebook sign-in plug-in: sign-in fails unless a test set NextLoginSucceedsWithId, the friends request unless it set Friends, an app request unless it set NextRequestSucceeds. Replies reach UnityGameObjectReceiverIAB2 on a later frame.
using System.Collections.Generic;

public static class FacebookUnityPlugin
{
	public static string response;

	// Test-only: the next Login succeeds as this id (then reset); null means it fails.
	public static string NextLoginSucceedsWithId;

	// Test-only: the friends (id to name) the "me/friends" request answers with; null means it fails.
	public static Dictionary<string, string> Friends;

	// Test-only: the next app request succeeds (then reset).
	public static bool NextRequestSucceeds;

	// The parameters of each app request that succeeded, for a test to read.
	public static List<string> Invites = new List<string>();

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
		else if (graphPath == "me/friends" && Friends != null)
		{
			JSONObject list = new JSONObject(JSONObject.Type.ARRAY);
			foreach (KeyValuePair<string, string> friend in Friends)
			{
				JSONObject f = new JSONObject();
				f.AddField("id", friend.Key);
				f.AddField("name", friend.Value);
				list.Add(f);
			}
			Reply("OnRequestResponse", "{\"data\":" + list + "}");
		}
		else if (graphPath == "me/apprequests" && NextRequestSucceeds)
		{
			Invites.Add(parameters);
			NextRequestSucceeds = false;
			Reply("OnRequestResponse", "{\"request\":\"1\"}");
		}
		else
			Reply("OnRequestError", "request is not available");
	}

	static void Reply(string method, string message)
	{
		PluginCallbacks.SendToReceiver("UnityGameObjectReceiverIAB2", method, message);
	}
}
