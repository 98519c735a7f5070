/*
 * Logs the current scene name and the profile's lives count every frame.
 */
using UnityEngine;

public class LivesScanner : MonoBehaviour
{
	void Start () 
	{	
	}
	
	void Update () 
	{
	    Debug.Log(  "Scene: " + Application.loadedLevelName +
                    ", lives: " + Data.Instance.profileData.lives);	
	}
}
