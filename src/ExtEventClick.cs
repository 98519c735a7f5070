/*
 * Forwards mouse down and mouse up on this object to ReciverMessage through SendMessage, using the
 * configured method names. A missing receiver or an empty name skips the call.
 */
using System;
using UnityEngine;

public class ExtEventClick : MonoBehaviour
{
	public GameObject ReciverMessage;
	public string NameEventOnDown = String.Empty;
	public string NameEventOnUp = string.Empty;
	
	void OnMouseDown()
	{
		if(ReciverMessage != null && NameEventOnDown != String.Empty)
		{
			ReciverMessage.SendMessage(NameEventOnDown);
		}
	}
	
	void OnMouseUp()
	{
		if(ReciverMessage != null && NameEventOnUp != string.Empty)
		{
			ReciverMessage.SendMessage(NameEventOnUp);	
		}
	}
}
