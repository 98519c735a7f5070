using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reports success after 0.3 seconds per id without sending anything.
/// </summary>
public class FacebookSendInvites : MonoBehaviour
{
    float TestTimerDelay;
    float TimerStart;

    public delegate void FacebookSendInvitesStatus(bool success);

    public event FacebookSendInvitesStatus Status;

    void Start()
    {
    }

    public void SendInvites(List<int> ids)
    {
        TestTimerDelay = 0.3f * ids.Count;
        TimerStart = Time.time;
    }

    void Update()
    {
        if (Time.time > TimerStart + TestTimerDelay)
        {
            // Throws if nobody subscribed to Status.
            Status(true);

            DestroyObject(gameObject);
        }
    }
}
