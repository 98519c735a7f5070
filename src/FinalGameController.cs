using UnityEngine;

/// <summary>
/// Holds no state and handles no events.
/// </summary>
public class FinalGameController : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

}
