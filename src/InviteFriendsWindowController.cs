/*
 * Builds the rows, tracks drag scrolling, and sends the invites. The ScrollArea press toggles
 * FingerPressed, touch-up clears it, and touch-move shifts the list only while it is set. Pressing
 * invite collects the selected ids, starts a FacebookSendInvites interaction and closes the window
 * without waiting for the result.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Controls;
using UnityEngine;

/// <summary>
/// Invite list of a row per friend read at sign-in (FacebookConnect.friends); rows scroll by
/// dragging and hide any row outside the visible area.
/// </summary>
public class InviteFriendsWindowController : MonoBehaviour {

	private ControlsController cc;
	private Transform friendsList;

	void Start(){					
		
		GameAudio.Play("popup");
		
		THHelper.EnableMapControl(false);
		
		foreach(Transform t in transform.Find("Buttons")) {
			t.GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
		}
		transform.Find("ScrollArea").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
		
		// Touch events from this controller reach the OnControlMessage_ methods once the window is
		// added as a listener; Update drives it each frame.
		cc = new ControlsController(Control.CONTROL_TOUCH);
		
		friendsList = transform.Find("FriendsList");
		
		LoadFriends();
		
		foreach (Transform friend in Friends) {
			Crop(friend);
		}
		
		cc.AddListener(gameObject);
	}
	
	private List<Transform> Friends = new List<Transform>();
	private void LoadFriends() {
		// Rows start at (-80, 70) and step 70 units down. Example: the third friend sits at y =
		// -70.
		Vector3 v = new Vector3(-80, 70, 0);
		foreach (Dictionary<string, object> friend in FacebookConnect.friends) {
			GameObject fr = (GameObject)Instantiate(Resources.Load("Prefabs/interface_elements/InviteFriendsWindowFriend"));
			fr.GetComponent<InviteFriendsWindowFriendController>().Set(friend["name"].ToString(), friend["id"].ToString());
			// The photo is the icon loader's, where it has one for this friend.
			Texture2D photo = FacebookIconLoader.thisLink.GetIconTex(friend["id"].ToString());
			if (photo != null) {
				GameObject sprite = tk2dSprite.CreateFromTexture(photo, tk2dSpriteCollectionSize.Explicit(480, 960), new Rect(0, 0, photo.width, photo.height), new Vector2(photo.width / 2, photo.height / 2));
				sprite.transform.parent = fr.transform.Find("Photo");
				sprite.transform.localPosition = Vector3.zero;
			}
			fr.transform.parent = transform.Find("FriendsList");
			// Each row is named by the friend's name followed by the id.
			fr.transform.name = fr.GetComponent<InviteFriendsWindowFriendController>().Name + fr.GetComponent<InviteFriendsWindowFriendController>().id;
			Friends.Add(fr.transform);
			fr.transform.localPosition = v;
			v.y -= 70;
		}
	}
	
	void HandleButtonPressedEvent (tk2dButton source)
	{
		GameAudio.Play("SmallButtonClick");
		switch(source.name) {
		case "inviteButton":
			THHelper.EnableMapControl(true);
			List<string> ids = GetSelectedIds();
			foreach (string id in ids) {
				Debug.Log ("Sending invite to: " + id);
			}
			FacebookSendInvites fsi = (FacebookSendInvites)THHelper.StartNetworkInteraction("FacebookSendInvites");
			fsi.Status += HandleInvatesSent;
			fsi.SendInvites(ids);
			// The window is destroyed at once; HandleInvatesSent only logs the result.
			DestroyObject(gameObject);
			break;
		case "ScrollArea":
			FingerPressed = !FingerPressed;
			break;
		}
	}
	
	bool FingerPressed = false;
	
	void OnControlMessage_Up (Core.Controls.ControlInfo ci)
	{
		if (FingerPressed) {
			FingerPressed = false;
		}
	}
	
	void HandleInvatesSent (bool success)
	{
		if (success) {
			Debug.Log ("Invites sent successfuly");
		} else {
			Debug.Log ("Invites sending failed");
		}
	}
	
	private List<string> GetSelectedIds() {
		List<string> ids = new List<string>();
		foreach (Transform fr in Friends) {
			if (fr.GetComponent<InviteFriendsWindowFriendController>().Selected) {
				ids.Add(fr.GetComponent<InviteFriendsWindowFriendController>().id);
			}
		}
		return ids;
	}
	
	/// <summary>
	/// Visible band from y = -237.5 to 217.5.
	/// </summary>
	private Rect CropArea = new Rect(-202.5f, -237.5f, 405, 455);
	
	void OnControlMessage_Move (ControlInfo ci)
	{
		if (FingerPressed) {
			// Only the vertical drag moves the list, and it is clamped by AdjustPos; every row is
			// then re-cropped.
			friendsList.localPosition = new Vector3(friendsList.localPosition.x, friendsList.localPosition.y + AdjustPos(ci.deltaPos.y), friendsList.localPosition.z);
			foreach (Transform friend in Friends) {
				Crop(friend);
			}
		}
	}
	
	void Update(){
		if (cc != null) {
			cc.Update();
		}
	}
	
	private void Crop (Transform friend) {
		// A row counts as 63 units tall, ±31.5 around its centre. It is hidden once it is fully
		// outside the band, and its photo's clip rect is reset to the full image.
		if ((friend.position.y - 31.5f > CropArea.yMax) || (friend.position.y + 31.5f < CropArea.yMin)) {
				foreach (Renderer r in friend.GetComponentsInChildren<Renderer>()) {
					r.enabled = false;
				}
				friend.Find("Photo").GetComponent<tk2dClippedSprite>().ClipRect = new Rect(0, 0, 1, 1);
			} else {
				foreach (Renderer r in friend.GetComponentsInChildren<Renderer>()) {
					r.enabled = true;
				}
			}
	}
	
	/// <summary>
	/// Needs at least one row, since First and Last throw on an empty list. Clamps the shift so the
	/// first row stays at or above 152.5 and the last row at or below -172.5; the last-row limit
	/// wins when both apply. Example: first row at 160 and a drag of -20 gives -7.5.
	/// </summary>
	private float AdjustPos(float pos) {
		float returnPos = pos;
		if (Friends.First().position.y + pos < CropArea.yMax - 65f) { returnPos = CropArea.yMax - 65f - Friends.First().position.y; }
		if (Friends.Last().position.y + pos > CropArea.yMin + 65f) { returnPos = CropArea.yMin + 65f - Friends.Last().position.y; }
		return returnPos;
	}
}
