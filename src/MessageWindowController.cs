/*
 * Generic message popup whose title and body are set through SetText. While open it blocks map
 * control and disables the map's interfaceButtons set. OK sends MessageWindowOk and close sends
 * MessageWindowClose through the EventDispatcher, and both then destroy the popup. Only close
 * re-enables the interfaceButtons and levels sets.
 */
using UnityEngine;

public class MessageWindowController : MonoBehaviour
{
	
	void Start ()
	{
        GameAudio.Play("popup");
		THHelper.EnableMapControl(false);
		
		Transform okButton = transform.Find("okButton");
		if (okButton != null)
		{
			okButton.GetComponent<tk2dButton>().ButtonPressedEvent += OnEventButtonPressed;
		}
		Transform closeButton = transform.Find("closeButton");
		if (closeButton != null)
		{
			closeButton.GetComponent<tk2dButton>().ButtonPressedEvent += OnEventButtonPressed;
		}

        // Both buttons are optional; a popup without them cannot be closed from here.
        EnableButtons("interfaceButtons", false);// disable buttons for push
	}
	
	void Update ()
	{
	
	}
	
	void OnEventButtonPressed(tk2dButton btn)
	{
        GameAudio.Play("SmallButtonClick");
		// Both names are checked in turn, but a button has only one name, so at most one branch
		// runs.
		if (btn.name == "okButton")
		{
			THHelper.EnableMapControl(true);
			GetComponent<EventDispatcher>().SendEvent("MessageWindowOk", gameObject);
			Object.Destroy(this.gameObject);
		}
		if (btn.name == "closeButton")
		{
			THHelper.EnableMapControl(true);
			GetComponent<EventDispatcher>().SendEvent("MessageWindowClose", gameObject);
            // OK does not restore these button sets; only close turns them back on.
            EnableButtons("interfaceButtons", true);
            EnableButtons("levels", true);
			Object.Destroy(this.gameObject);
		}
	}
	
	/// <summary>
	/// The map's button sets; scenes without them (a level) are passed over.
	/// </summary>
	static void EnableButtons(string name, bool enable)
	{
		GameObject buttons = GameObject.Find(name);
		if (buttons != null)
		{
			THHelper.SetEnableButtonSet(buttons, enable);
		}
	}
	
	/// <summary>
	/// Either child may be missing and is then skipped; ForceBuild applies the new text to the mesh
	/// at once.
	/// </summary>
	public void SetText(string title, string text)
	{
		Transform titleObject = transform.FindChild("title");
		if (titleObject != null)
		{
			titleObject.GetComponent<tk2dTextMesh>().text = title;
            titleObject.GetComponent<tk2dTextMesh>().ForceBuild();
		}
		
		Transform textObject = transform.FindChild("text");
		if (textObject != null)
		{
			textObject.GetComponent<tk2dTextMesh>().text = text;
            textObject.GetComponent<tk2dTextMesh>().ForceBuild();
		}
	}
}
