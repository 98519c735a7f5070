// Stand-in for the Unity engine (UnityEngine): Coroutine, a running IEnumerator stepped by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();

		readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		readonly string methodName;
		internal bool done;
		int yieldFrame;
		double resumeAt;
		Coroutine waitFor;

		Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				return null;
			}
			if (!owner.gameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine, methodName);
			running.Add(co);
			co.Step();
			return co;
		}

		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in running)
			{
				if (ReferenceEquals(co.owner, owner) && (methodName == null || co.methodName == methodName))
				{
					co.done = true;
				}
			}
		}

		internal static void StopAllOn(GameObject go)
		{
			foreach (Coroutine co in running)
			{
				if (ReferenceEquals(co.owner.owner, go))
				{
					co.done = true;
				}
			}
		}

		/// <summary>Resumes every coroutine whose wait is over; none resumes in the frame it yielded.</summary>
		internal static void ResumeAll()
		{
			foreach (Coroutine co in running.ToArray())
			{
				if (!co.done && (co.owner.destroyed || !co.owner.gameObject.IsLive))
				{
					co.done = true;
				}
				if (co.done || co.yieldFrame >= Time.frameCount)
				{
					continue;
				}
				if (co.waitFor != null && !co.waitFor.done)
				{
					continue;
				}
				if (Time.exactTime + 1e-6 < co.resumeAt)
				{
					continue;
				}
				co.Step();
			}
			running.RemoveAll(delegate(Coroutine co) { return co.done; });
		}

		/// <summary>Ends this coroutine; one waiting for it goes on at once, as in the engine.</summary>
		void Finish()
		{
			done = true;
			foreach (Coroutine co in running.ToArray())
			{
				if (ReferenceEquals(co.waitFor, this) && !co.done && co.yieldFrame < Time.frameCount && co.owner.gameObject.IsLive)
				{
					co.Step();
				}
			}
		}

		void Step()
		{
			waitFor = null;
			resumeAt = 0f;
			try
			{
				if (!routine.MoveNext())
				{
					Finish();
					return;
				}
			}
			catch (Exception e)
			{
				Engine.LogException(e);
				Finish();
				return;
			}
			yieldFrame = Time.frameCount;
			object current = routine.Current;
			// Only WaitForSeconds, Coroutine and IEnumerator values make this stub wait; any other
			// yielded value resumes on the next frame, while Unity makes instructions such as
			// WaitForEndOfFrame wait for their own point.
			if (current is WaitForSeconds)
			{
				resumeAt = Time.exactTime + ((WaitForSeconds)current).seconds;
			}
			else if (current is Coroutine)
			{
				waitFor = (Coroutine)current;
			}
			else if (current is IEnumerator)
			{
				waitFor = Start(owner, (IEnumerator)current, null);
			}
		}
	}
}
