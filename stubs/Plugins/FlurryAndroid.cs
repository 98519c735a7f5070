// Stand-in for the Flurry analytics plug-in: writes what it receives to the log.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAndroid
{
	public static void onStartSession(string apiKey, bool firstFlag, bool secondFlag)
	{
		// This stub only logs; the real plug-in starts a Flurry session.
		Debug.Log("Flurry onStartSession: " + apiKey + " " + firstFlag + " " + secondFlag);
	}

	public static void onEndSession()
	{
		Debug.Log("Flurry onEndSession");
	}

	public static void logEvent(string eventName, bool timed)
	{
		Debug.Log("Flurry logEvent: " + eventName + " " + timed);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool timed)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> p in parameters)
			pairs.Add(p.Key + "=" + p.Value);
		Debug.Log("Flurry logEvent: " + eventName + " {" + string.Join(", ", pairs.ToArray()) + "} " + timed);
	}
}
