/*
 * Runs the top bar: Start shows the profile's gem and life counts, wires the add buttons to open
 * purchase windows, and shows the Facebook button only while the profile is not connected.
 */
using UnityEngine;

public class TopPanelController : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		UpdateInfo();
		
		Transform tr = transform.Find("gems/button_add");
		if(tr!=null) { tr.GetComponent<tk2dButton>().ButtonPressedEvent+=OnEventButtonPressed; }
		
		tr = transform.Find("Sale/buttonAndGraphics");
		if(tr!=null) { tr.GetComponent<tk2dButton>().ButtonPressedEvent+=OnEventButtonPressed; }
		
		tr = transform.Find("lives/button_add");
		if(tr!=null) { tr.GetComponent<tk2dButton>().ButtonPressedEvent+=OnEventButtonPressed; }
		
		// Button input follows the renderer, so a hidden Facebook button also ignores presses.
		GameObject btn = GameObject.Find("buttonFacebook");
		if(btn != null) {
			btn.renderer.enabled = !Data.Instance.profileData.isFacebookConnected;
			btn.GetComponent<tk2dButton>().enabled = btn.renderer.enabled;
		}
	}
	
	public void UpdateInfo() {
        string gems = THHelper.NumberToNumberAndZpt(Data.Instance.profileData.gems.ToString());
        string lives = THHelper.NumberToNumberAndZpt(Data.Instance.profileData.lives.ToString());
	    
        Core.Helpers.GameObjectHelper.SetText(this.transform.FindChild("gems/gems_text"), gems);
        Core.Helpers.GameObjectHelper.SetText(this.transform.FindChild("lives/lives_text"), lives);
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	private void OnEventButtonPressed(tk2dButton btn) {
		GameAudio.Play("BigButtonClick");
		
		// Chooses the window by the pressed button's parent name: gems and Sale open the gems
		// window, lives opens the lives window, and anything else only plays the click.
		if(btn.transform.parent.name == "gems" || btn.transform.parent.name == "Sale") {
			GameObject resourceObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/interface_elements/AddGemsWindow"));
		}
		else {
			if(btn.transform.parent.name == "lives") {
				GameObject resourceObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/interface_elements/GetMoreLiveWindow"));
			}
		}
	}
	
	/// <summary>
	/// Looks buttons up scene-wide by path; any that are not found are skipped.
	/// </summary>
	public void Enable(bool enable) {
		GameObject btn = GameObject.Find("gems/button_add");
		if(btn != null) { btn.GetComponent<tk2dButton>().enabled = enable; }
		
		btn = GameObject.Find("coins/button_add");
		if(btn != null) { btn.GetComponent<tk2dButton>().enabled = enable; }
		
		btn = GameObject.Find("lives/button_add");
		if(btn != null) { btn.GetComponent<tk2dButton>().enabled = enable; }
	}
}
