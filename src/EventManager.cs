/*
 * A string-keyed event bus. A static dictionary maps each event name to its list of listeners.
 * ListenEvent adds a listener, and CreateEvent calls that name's listeners, then raises
 * "OnPostEvent" with the event name as its parameter. EventController wipes every listener and
 * lock each time its object is enabled, so any listeners registered before that must register
 * again.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventController : MonoBehaviour
{
    void OnEnable()
    {
        EventManager.Clear();
    }
}

public static class EventManager
{
    private class EventInfo
    {
        private string name = null;
        private List<System.Action<object>> actions = new List<System.Action<object>>();

        public EventInfo(string _name, System.Action<object> act)
        {
            name = _name;
            AddListener(act);
        }

        /// <summary>
        /// The same delegate can be added twice and is then called twice. RemoveListener removes
        /// only one of the copies.
        /// </summary>
        public void AddListener(System.Action<object> act)
        {
            actions.Add(act);
        }

        public void RemoveListener(System.Action<object> act)
        {
            actions.Remove(act);
        }

        /// <summary>
        /// Iterates a copy, so a listener may add or remove itself for the same event during a
        /// call; the change holds from the next call.
        /// </summary>
        public void Call(object parametrs)
        {
            foreach (var action in actions.ToArray())
            {
                if (action == null)
                    continue;

                action(parametrs);
            }
        }

        public string GetName
        {
            get { return name; }
        }
    }

    private static object sync = new object();

    private static Dictionary<string, EventInfo> events_listener = new Dictionary<string, EventInfo>();
    private static List<string> LockedEvent = new List<string>();

    public static void CreateEvent(string name, object parametrs)
    {
        // The lock is re-entrant on the same thread, so a listener may raise further events from
        // inside a call.
        lock (sync)
        {
            // An exception from any listener is swallowed. It ends this call, skipping the later
            // listeners and the OnPostEvent.
            try
            {
                if (events_listener.ContainsKey(name))
                {
                    EventInfo ei = events_listener[name];
                    ei.Call(parametrs);
                }

                // OnPostEvent follows every other event, even one with no listeners. The name
                // check stops OnPostEvent from posting itself without end.
                if (name != "OnPostEvent")
                    CreateEvent("OnPostEvent", name);
            }
            catch { }
        }
    }

    public static void ListenEvent(string name, System.Action<object> action)
    {
        // The first listener for a name creates its EventInfo, and later listeners are appended to
        // it.
        if (!events_listener.ContainsKey(name))
        {
            EventInfo ei = new EventInfo(name, action);
            events_listener.Add(name, ei);
        }
        else
            events_listener[name].AddListener(action);
    }

    public static void UnlistenEvent(string name, System.Action<object> action)
    {
        if (events_listener.ContainsKey(name))
            events_listener[name].RemoveListener(action);
    }

    public static void LockEvent(string name)
    {
        // Each name is stored at most once.
        if (!LockedEvent.Contains(name))
            LockedEvent.Add(name);
    }

    public static void UnLockEvent(string name)
    {
        if (LockedEvent.Contains(name))
            LockedEvent.Remove(name);
    }

    public static void Clear()
    {
        events_listener.Clear();
        LockedEvent.Clear();
    }
}
