/*
 * One row in a friend invite list: Set shows the name and id together, and each press on the Tick
 * button flips Selected and swaps the tick sprite. Start also turns map control off.
 */
using System;
using UnityEngine;

public class InviteFriendsWindowFriendController : MonoBehaviour 
{
	public String 	Name;
	public String 	id;
	public bool 	Selected;
	// Use this for initialization
	void Start () 
	{
		THHelper.EnableMapControl(false);
		transform.Find("Tick").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;

	}
	public void Set( String newname, String newid)
	{
		Name 		= newname;
		id 			= newid;
		transform.Find("Name").GetComponent<tk2dTextMesh>().text = Name + " " + id;
		transform.Find("Name").GetComponent<tk2dTextMesh>().Commit();
	}
	
	private void HandleButtonPressedEvent(tk2dButton source)
	{
		// The sprite is updated only on a press, not when Selected is assigned directly.
		Selected = !Selected;
		if(Selected)
		{
			transform.Find("Tick").GetComponent<tk2dSprite>().SetSprite("Tick");
		}
		else{
			transform.Find("Tick").GetComponent<tk2dSprite>().SetSprite("Untick");
		}	
			
	}
	// Update is called once per frame
	void Update () 
	{
	
	}
}
