/*
 * Keeps a static gnome flag, which Awake resets to false. A SetStatusGnome event sets the flag
 * from a bool payload, and both that event and UpdateStatusGnome rebroadcast the current value as
 * ChangeStatusGnome.
 */
using UnityEngine;

public class GnomeLockerController : MonoBehaviour {

    static bool statusGnome = false;

    public static bool StatusGnome { get { return statusGnome; } }

    void Awake()
    {
        statusGnome = false;
        EventManager.ListenEvent("SetStatusGnome", OnSetStatusGnome);
        EventManager.ListenEvent("UpdateStatusGnome", UpdateStatusGnome);
    }

    void OnSetStatusGnome (object obj) {
        statusGnome = (bool)obj;
        UpdateStatusGnome(null);
    }

    void UpdateStatusGnome(object obj)
    {
        EventManager.CreateEvent("ChangeStatusGnome", StatusGnome);
    }
}
