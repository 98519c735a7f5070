// Stand-in for the plug-ins' native callbacks: a hidden runner that delivers their replies on a later frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

internal class PluginCallbacks : MonoBehaviour
{
	static PluginCallbacks runner;

	List<Action> actions = new List<Action>();
	List<int> frames = new List<int>();

	// Runs the action from this runner's Update on a frame after the current one.
	public static void Later(Action action)
	{
		if (runner == null)
		{
			GameObject go = new GameObject("PluginCallbacks");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<PluginCallbacks>();
		}
		runner.actions.Add(action);
		runner.frames.Add(Time.frameCount);
	}

	// Later, SendMessage(method, message) to the live object holding a component of the named game type.
	public static void SendToReceiver(string typeName, string method, string message)
	{
		Later(delegate
		{
			System.Type type = null;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (type == null)
					type = a.GetType(typeName);
			}
			Component receiver = type != null ? UnityEngine.Object.FindObjectOfType(type) as Component : null;
			if (receiver == null)
			{
				Debug.Log("No " + typeName + " for " + method + "(" + message + ")");
				return;
			}
			receiver.SendMessage(method, message);
		});
	}

	void Update()
	{
		int due = 0;
		while (due < frames.Count && frames[due] < Time.frameCount)
			due++;
		List<Action> now = actions.GetRange(0, due);
		actions.RemoveRange(0, due);
		frames.RemoveRange(0, due);
		foreach (Action action in now)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
		}
	}
}
