/*
 * Tracks gnome blocks that are currently moving forward. GnomStartForward adds the payload block
 * and GnomStartForwardEnd removes one matching entry, so ISForwardGnome stays true while any start
 * still lacks its end. GetController finds the instance by the GnomeCollect object name and
 * returns null when that object is absent.
 */
using UnityEngine;
using System.Collections.Generic;

public class HelperMissionCollectGnome : MonoBehaviour {

    List<BaseBlock> forward_gnoms = new List<BaseBlock>();

    public static HelperMissionCollectGnome GetController
    {
        get
        {
            GameObject go_gnomeCollect = GameObject.Find("GnomeCollect");
            if (go_gnomeCollect == null)
            {
                return null;
            }
            return go_gnomeCollect.GetComponent<HelperMissionCollectGnome>();
        }
    }
	// Use this for initialization
	void Start () {
        EventManager.ListenEvent("GnomStartForward",OnGnomForward);
        EventManager.ListenEvent("GnomStartForwardEnd", OnGnomeForwardEnd);
	}

    void OnGnomForward(object obj)
    {
        forward_gnoms.Add(obj as BaseBlock);
    }

    void OnGnomeForwardEnd(object obj)
    {
        BaseBlock gnome = (obj as BaseBlock);
        forward_gnoms.Remove(gnome);
    }

    public bool ISForwardGnome {get{return forward_gnoms.Count != 0;}}

    
    
}
