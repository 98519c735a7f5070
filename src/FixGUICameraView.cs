/*
 * Sets the GUI camera, and a "camForGems" camera if one exists, to an orthographic size scaled by
 * Data.Instance.aspect_ratio_diff. Start stretches the world y of the up and down button groups by
 * the same factor and records the down group's corrected local position. OnShowBanner uses that
 * recorded position as its base when it lifts the down group for a banner or returns it. OnDestroy
 * clears the banner callback on iAdObj and unparents it when the field is set.
 */
using UnityEngine;
using SyveTor.FMWP.Core;

public class FixGUICameraView : MonoBehaviour {
	
	private Vector3 downGroupLocalPos;
	private GameObject iAdObj;
	
	private void Start () {
		if(GetComponent<Camera>() != null){
			// The size is rounded to a whole number: with aspect_ratio_diff 1.2, 477 * 1.2 = 572.4
			// becomes 572.
			GetComponent<Camera>().orthographicSize = Mathf.RoundToInt(477f * Data.Instance.aspect_ratio_diff);
		}
		
		if(GameObject.Find("camForGems") != null){
			GameObject.Find("camForGems").GetComponent<Camera>().orthographicSize = Mathf.RoundToInt(477f * Data.Instance.aspect_ratio_diff);
		}
		
		Transform downGroup = transform.FindChild("interfaceButtons/down_group");
		if(downGroup != null){
			Vector3 fix_pos = downGroup.position;
			fix_pos.y = fix_pos.y * Data.Instance.aspect_ratio_diff;
			downGroup.position = fix_pos;
			// Stored after the y correction, so each banner call starts from the corrected spot
			// and repeated shows never stack their lifts.
			downGroupLocalPos = downGroup.localPosition;
		}
		
		Transform upGroup = transform.FindChild("interfaceButtons/up_group");
		if(upGroup != null){
			Vector3 fix_pos = upGroup.position;
			fix_pos.y = fix_pos.y * Data.Instance.aspect_ratio_diff;
			upGroup.position = fix_pos;
		}
	}
	
	private void OnDestroy(){
		if(iAdObj != null){
			iAdObj.GetComponent<iPhone>().OnShowBanner = null;
			iAdObj.transform.parent = null;
		}
		iAdObj = null;
	}
	
	private void OnShowBanner(bool fullScreen, bool show, float width, float height) {
		Debug.Log("\nOnShowBanner (fullScreen: " + fullScreen + ", show: " + show + ", width: " + width + ", height: " + height);
		if(fullScreen == true){
			return;
		}
		
		Transform downGroup = transform.FindChild("interfaceButtons/down_group");
		if(downGroup != null){
			Vector3 localPos = downGroupLocalPos;
			float local_z = localPos.z;
			// The stored local position goes through the main camera to screen space, rises by 1.5
			// times the banner height when shown, and comes back. For example, a 50 pixel banner
			// lifts the group 75 pixels. The Vector2 drops z, so the original z is put back.
			Vector2 screenPoint = Camera.main.WorldToScreenPoint(localPos);
			screenPoint.y += show ? height * 1.5f : 0f;
			localPos = Camera.main.ScreenToWorldPoint(screenPoint);
			localPos.z = local_z;
			downGroup.localPosition = localPos;
		}
	}
		
}
