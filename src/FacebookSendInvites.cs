using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sends the invites as one app request through the plug-in and reports its reply to Status subscribers.
/// </summary>
public class FacebookSendInvites : MonoBehaviour
{
    public delegate void FacebookSendInvitesStatus(bool success);

    public event FacebookSendInvitesStatus Status;

    void Start()
    {
    }

    public void SendInvites(List<string> ids)
    {
        UnityGameObjectReceiverIAB2.facebookSendInvites = this;
        FacebookUnityPlugin.GenericRequest("me/apprequests", "to=" + string.Join(",", ids.ToArray()), "POST", string.Empty);
    }

    // Called by the plug-in receiver with the request's reply.
    public void StatusNow(bool success)
    {
        // Throws if nobody subscribed to Status.
        Status(success);

        DestroyObject(gameObject);
    }
}
