// Stand-in for iTween: MoveTo moves a transform over the frames its speed or time gives (every ease as linear), then sends oncomplete on a later frame.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	Vector3 from;
	Vector3 to;
	bool moveX;
	bool moveY;
	bool moveZ;
	bool isLocal;
	bool paused;
	bool done;
	float duration;
	float elapsed;
	int startFrame;
	string oncomplete;
	object oncompleteparams;
	GameObject oncompletetarget;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
		// An odd trailing argument is dropped here, unlike iTween, which logs an error and returns
		// null when the count is odd.
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.isLocal = args.Contains("isLocal") && Convert.ToBoolean(args["isLocal"]);
		tween.from = tween.isLocal ? target.transform.localPosition : target.transform.position;
		tween.to = tween.from;
		if (args.Contains("position"))
		{
			tween.to = (Vector3)args["position"];
			tween.moveX = tween.moveY = tween.moveZ = true;
		}
		if (args.Contains("x"))
		{
			tween.to.x = Convert.ToSingle(args["x"]);
			tween.moveX = true;
		}
		if (args.Contains("y"))
		{
			tween.to.y = Convert.ToSingle(args["y"]);
			tween.moveY = true;
		}
		// Only position, x and y set the target, so a z key moves nothing here, unlike iTween;
		// delay and other keys are ignored too.
		Vector3 d = tween.to - tween.from;
		float distance = (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
		if (args.Contains("time"))
			tween.duration = Convert.ToSingle(args["time"]);
		else if (args.Contains("speed"))
		{
			float speed = Convert.ToSingle(args["speed"]);
			tween.duration = speed > 0f ? distance / speed : 0f;
		}
		else
			tween.duration = 1f;
		tween.oncomplete = args["oncomplete"] as string;
		tween.oncompleteparams = args["oncompleteparams"];
		tween.oncompletetarget = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : target;
		tween.startFrame = Time.frameCount;
	}

	public static void Pause(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
			tween.paused = true;
	}

	public static void Resume(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
			tween.paused = false;
	}

	void Update()
	{
		if (done || paused || Time.frameCount == startFrame)
			return;
		elapsed += Time.deltaTime;
		float t = duration > 0f ? Math.Min(elapsed / duration, 1f) : 1f;
		Vector3 step = t < 1f ? from + (to - from) * t : to;
		Vector3 p = isLocal ? transform.localPosition : transform.position;
		if (moveX)
			p.x = step.x;
		if (moveY)
			p.y = step.y;
		if (moveZ)
			p.z = step.z;
		if (isLocal)
			transform.localPosition = p;
		else
			transform.position = p;
		if (t < 1f)
			return;
		done = true;
		Destroy(this);
		if (oncomplete == null || oncompletetarget == null)
			return;
		if (oncompleteparams != null)
			oncompletetarget.SendMessage(oncomplete, oncompleteparams);
		else
			oncompletetarget.SendMessage(oncomplete);
	}
}
