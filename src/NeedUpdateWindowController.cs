/*
 * Modal prompt that an update is needed. Start reparents the window under GuiCamera at x and y 0,
 * keeping its z, turns map control off and routes both buttons to one handler. SetCriticalMode
 * stores the update URL and, when critical, hides the close button. Close turns map control back
 * on, sends NeedUpdateWindowOk and destroys the window. Ok turns map control back on, opens the
 * stored URL and quits the application.
 */
using UnityEngine;

public class NeedUpdateWindowController : MonoBehaviour {
	
	string url_update = string.Empty;
    bool critical;
	// Use this for initialization
	void
	Start () {
        GameAudio.Play("popup");

		transform.parent = GameObject.Find ("GuiCamera").transform;
		transform.localPosition = new Vector3 (0,0,transform.localPosition.z);
		THHelper.EnableMapControl(false);
		
		Debug.Log ("url_update: " + url_update);

		transform.Find ( "button_ok" ).GetComponent<tk2dButton>().viewCamera = GameObject.Find ( "GuiCamera" ).camera;
		transform.Find ( "button_ok" ).GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;

		transform.Find ( "button_close" ).GetComponent<tk2dButton>().viewCamera = GameObject.Find ( "GuiCamera" ).camera;
		transform.Find ( "button_close" ).GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
	}

    public void SetCriticalMode(bool _critical, string url_update_)
    {
        url_update = url_update_;
        critical = _critical;

        if(critical)
        {
            Transform closeButton = transform.FindChild("button_close");

            if(closeButton != null)
            {
                closeButton.gameObject.SetActive(false);
            }

            Transform okButton = transform.FindChild("button_ok");

            if(okButton != null)
            {
                // Moves the button by minus its world x along its own axes. For an unrotated
                // button at x 1.2 that is a shift of -1.2, which centres it at world x 0 once the
                // close button is hidden.
                okButton.Translate(-okButton.position.x, 0, 0);
            }
        }
    }
	
	void HandleButtonPressedEvent ( tk2dButton source )
	{
        GameAudio.Play("SmallButtonClick");

        switch(source.name)
        {	
            case "button_close":
			Debug.Log ("Ok, closing");
                THHelper.EnableMapControl ( true );
                GetComponent<EventDispatcher>().SendEvent("NeedUpdateWindowOk", gameObject);
				DestroyObject ( gameObject );
			break;
			case "button_ok":
			Debug.Log ("Ok, starting update");
			THHelper.EnableMapControl ( true );
			Application.OpenURL ( url_update );
			Application.Quit ();
			break;
		}
	}
	

	
	// Update is called once per frame
	void Update () {
		
	}
}
