/*
 * News popup. Start turns map control off and wires the close button. SetNewsData spawns one
 * NewsLine prefab for each entry that is a non-empty dictionary and parents it under the news
 * child. Close turns map control back on, sends NewsWindowOk and destroys the window.
 */
using UnityEngine;
using Core.Helpers;
using System.Collections.Generic;

public class NewsWindowController : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
        GameAudio.Play("popup");

        THHelper.EnableMapControl(false);
        transform.Find ( "button_close" ).GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
        transform.Find ( "button_close" ).GetComponent<tk2dButton>().viewCamera = GameObject.Find ( "GuiCamera" ).camera;
	}

    public void SetNewsData(List<object> news_list)
    {
        if(news_list != null) for(int i = 0; i < news_list.Count; ++i)
        {
            Dictionary<string, object> newsEntry = news_list [i] as Dictionary<string, object>;
            
            if(newsEntry != null && newsEntry.Count > 0)
            {
                GameObject new_win_obj = (GameObject)Instantiate(Resources.Load("Prefabs/interface_elements/NewsLine"));
                if(new_win_obj != null)
                {
                    // Uses the list position, not a count of rows made, so a skipped entry leaves
                    // an empty 200-unit slot. The row's Start runs later, so its position is taken
                    // relative to the news parent set below.
                    new_win_obj.GetComponent<NewsLineController>().index = i;
                    new_win_obj.GetComponent<NewsLineController>().newLine = newsEntry;
                    new_win_obj.transform.parent = transform.FindChild("news");
                }
            }
        }
    }
	
	void HandleButtonPressedEvent ( tk2dButton source )
	{
        GameAudio.Play("SmallButtonClick");

        switch(source.name)
        {	
            case "button_close":
                THHelper.EnableMapControl ( true );
                Debug.Log ("Closing news");
                GetComponent<EventDispatcher>().SendEvent("NewsWindowOk", gameObject);
                DestroyObject ( gameObject );
			break;
		}
	}
}
