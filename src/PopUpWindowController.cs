/*
 * Generic popup that plays a sound and wires whichever of its closeObj and buy_button children
 * exist. closeObj destroys the window, while buy_button only plays the AddLife sound and leaves
 * the window open.
 */
using UnityEngine;
using Core.Helpers;

public class PopUpWindowController : MonoBehaviour 
{	
	void Start()
	{
        GameAudio.Play("popup");

		Transform closeBtn = transform.Find("closeObj");
		
		if (closeBtn != null)
		{
			closeBtn.GetComponent<tk2dButton>().ButtonPressedEvent += OnEventButtonPressed;			
		}
		
		Transform buyBtn = transform.Find("buy_button");
		
		if (buyBtn != null)
		{
			buyBtn.GetComponent<tk2dButton>().ButtonPressedEvent += OnEventButtonPressed;			
		}
	}
	
	// Update is called once per frame
	void Update () 
	{	
	}
		
	private void OnEventButtonPressed(tk2dButton btn)
	{
        GameAudio.Play("SmallButtonClick");
		if (btn.name == "closeObj")
		{			
			Destroy(gameObject);			
		}
		else if (btn.name == "buy_button")
		{
            GameAudio.Play("AddLife");
		}
	}
	

}
