/*
 * Holds a map button transform and a map size, with empty handlers for map button presses and for
 * closing news.
 */
using UnityEngine;

public class MapScreenController : MonoBehaviour
{
    Transform mapBtn;

    Vector2 mapSize = new Vector2(2048f, 1900f);

    void Start()
    {
        
    }

    void OnEvent_CloseNews(GameObject sender)
    {
        
    }

	void Update () 
	{	
	}

    void OnMapDown(tk2dButton btn)
    {        
    }

    void OnMapUp(tk2dButton btn)
    {
    }
}
