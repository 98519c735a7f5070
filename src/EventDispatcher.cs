using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on a window; SendEvent calls OnEvent_&lt;name&gt;(sender) at once on every listener object,
/// so senders may destroy themselves right after. Listeners without that method are passed over.
/// </summary>
public class EventDispatcher : MonoBehaviour
{
    private List<GameObject> listeners = new List<GameObject>();

    public void AddListener(GameObject listener)
    {
        listeners.Add(listener);
    }

    public void SendEvent(string name, GameObject sender)
    {
        foreach (GameObject listener in listeners.ToArray())
        {
            // Destroyed listeners compare equal to null and are skipped.
            if (listener != null)
            {
                listener.SendMessage("OnEvent_" + name, sender, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
