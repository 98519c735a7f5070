/*
 * Shows the sale countdown on its saleTime child from each OnChangeTimerSale value. While the time
 * is zero or less it hides every child renderer and disables the colliders; otherwise it shows and
 * enables them.
 */
using System;
using UnityEngine;

public class SaleTimerViewer : MonoBehaviour
{
	private tk2dTextMesh tk2DTextMesh = null;
	private int oldTime = 0;
	private bool status = false;
	private bool colliderStatus = false;

	// Use this for initialization
	void Start ()
	{
		tk2DTextMesh = GetComponent<tk2dTextMesh>();

		EventManager.ListenEvent("OnChangeTimerSale", OnChangeTimer);
	}
	
	void OnDestroy()
	{
		EventManager.UnlistenEvent("OnChangeTimerSale", OnChangeTimer);
	}
	
	private void OnChangeTimer(object obj)
	{
		if (obj == null) return;
		float time = (float)obj;
		if (time <= 0)
		{
			HideGraphics();
			SetStatusAllCollider(false);
		}
		else
		{
			ShowGraphics();
			SetStatusAllCollider(true);
		}
		// The text is rewritten only when the whole-second value changes; 3725 seconds shows
		// 01:02:05. TimeSpan.Hours omits whole days.
		if (oldTime != (int)time)
		{
			TimeSpan t = TimeSpan.FromSeconds(time);
			string timeText = string.Format("{0:00}", t.Hours) + ":" + string.Format("{0:00}", t.Minutes) + ":" + string.Format("{0:00}", t.Seconds);
			Core.Helpers.GameObjectHelper.SetText(transform.FindChild("saleTime"), timeText);
			// At zero the saleTime child is destroyed, so later updates find no text to set.
			if ((int)time <= 0 && transform.FindChild("saleTime") != null) DestroyObject(transform.FindChild("saleTime").gameObject);
		}
		
		oldTime = (int)time;
	}
	
	private void SetStatusAllCollider(bool newStatus)
	{
		if (colliderStatus == newStatus) return;
		colliderStatus = status;
		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach (BoxCollider boxCollider in colliders)
		{
			boxCollider.enabled = newStatus;
		}
	}
	
	private void HideGraphics()
	{
		// Starts false, so the first positive time shows every renderer; repeated calls in the
		// same state do nothing.
		if (status == false) return;
		status = false;
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach (Renderer childRenderer in renderers)
		{
			childRenderer.enabled = false;
		}
	}
	
	private void ShowGraphics()
	{
		if (status == true) return;
		status = true;
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach (Renderer childRenderer in renderers)
		{
			childRenderer.enabled = true;
		}
	}
}
