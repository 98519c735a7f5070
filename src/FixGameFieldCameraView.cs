/*
 * Fits the game field camera's viewport to the screen aspect at Start and subscribes to
 * "ChangeStatusActive" to turn that camera on or off. When a banner that is not full screen
 * appears or hides, OnShowBanner scales and moves the field, the level field, the boost manager,
 * the tutorial and the "GameFieldCamera" to make room. The camera's first ortho size and rect are
 * cached, so later calls scale from the originals instead of compounding. Each frame Update pins
 * GameField's y to FirstFlyCameraController.GetCurY(), and after a short delay it calls FixForiAd
 * once.
 */
using UnityEngine;
using SyveTor.FMWP.Core;

public class FixGameFieldCameraView : MonoBehaviour {
	
	private float orthoSize = 0f;
	private Rect camRect;
	private float moveTo = 0f;
	private bool fixedForAd = false;
	private float fixedTimer = 0f;
	
	private GameObject gameFieldObj;

	void Start () {
		gameFieldObj = GameObject.Find("GameField");
		
		Camera cam = GetComponent<Camera>();
		if(cam != null){
			float minRectTopY = 0.129f;
			float maxRectTopY = 0.735f;
			float minRectBottomY = 0.2278f;
			float maxRectBottomY = 0.538f;
			float minAspectRatio = 0.203125f;
			float curAspectRatio = (float)Screen.width/(float)Screen.height;
			// Aspect 0.546875 gives rate 0, so rect.y = 0.2278 and height = 0.538. Aspect 0.75
			// gives rate (0.75 - 0.546875) / 0.203125 = 1, so rect.y = 0.129 and height = 0.735.
			// Rate is not clamped, so aspects outside this range extrapolate.
			float rate = (curAspectRatio - 0.546875f) / minAspectRatio;
			Rect rect = cam.rect;
			rect.y = minRectBottomY - (minRectBottomY - minRectTopY) * rate;
			rect.height = maxRectBottomY + (maxRectTopY - maxRectBottomY) * rate;
			cam.rect = rect;
			
			EventManager.ListenEvent("ChangeStatusActive", ChangeCamActive);
			
		}
	}
	
	void Update(){
		// The first frame stamps the time, and once more than 0.05 s has passed the fix runs a
		// single time. If Time.time is still 0 on that frame, the stamp stays 0 and is retaken on
		// the next frame.
		if(fixedTimer == 0f && !fixedForAd){
			fixedTimer = Time.time;
		} else if(fixedTimer != 0f && Time.time - fixedTimer > 0.05f){
			fixedTimer = 0f;
			fixedForAd = true;
			FixForiAd();
		}
		
		if(gameFieldObj != null){
			gameFieldObj.transform.position = new Vector3(0f, FirstFlyCameraController.GetCurY(), 0f);
		}
	}
	
	private void ChangeCamActive(object obj){
		camera.enabled = (bool)obj;
	}
	
	private void FixForiAd(){
	}
	
	private void OnShowBanner(bool fullScreen, bool show, float width, float height) {
		if(fullScreen == true){
			return;
		}
		
		// Long side over short side, so portrait and landscape give the same ratio. Ratios of 1.70
		// or more leave the layout unchanged.
		float aspectRatio = (Screen.height > Screen.width) ? (float)Screen.height/(float)Screen.width : (float)Screen.width/(float)Screen.height;
		Debug.Log("aspectRatio : " + aspectRatio);
		if(aspectRatio >= 1.70f){ // banner Ipad does not makes sence - full screen FIX scale of field is enough
			return;
		}
		
		bool useIpadBanner = aspectRatio < 1.48f; // 480/320 = 1.5, 1500/1000 = 1.5
		bool use720Fix_05 = aspectRatio < 1.65f;
				
		bool use720_4as3 = useIpadBanner && (Screen.width == 2048 || Screen.height == 2048);
		
		
		// This overrides the 2048 check above, so use720_4as3 simply equals useIpadBanner.
		use720_4as3 = useIpadBanner; // force for use all Banners in LANDSCAPE Level map on Ipad
		
		// When shown, the scale is 0.8 in the iPad band and 0.9 otherwise, and it is 1 when
		// hidden. The override below forces the shown layout even on hide: aspect 1.33 always gets
		// scale 0.9, offset 40 and star offset 70.
		float moveToScale = show ? useIpadBanner ? 0.8f : 0.9f : 1f;
		float moveToScaleComplementary = show ? 50 : 0;
		float starOffset = show ? 115 : 0;
		
		if(use720_4as3){
			show = true;
			moveToScale = 0.9f;
			moveToScaleComplementary = 40f;
			starOffset = 70f;
		}
		GameObject go = null;
		if(gameFieldObj != null){
			FirstFlyCameraController.offsetY = 0f;
			FirstFlyCameraController.scaleY = moveToScale * LevelsData.OFFSET_Y;
			
			gameFieldObj.transform.localScale = new Vector3(moveToScale, moveToScale, 1f);
		}
		
		go = GameObject.Find("level_field");
		if(go != null){
			go.transform.localScale = new Vector3(moveToScale, moveToScale, 1f);
			go.transform.position = new Vector3(0f, moveToScaleComplementary, 0f);
		}
		
		go = GameObject.Find("BoostManager");
		if(go != null){
			go.transform.localScale = new Vector3(moveToScale, moveToScale, 1f);
			// Example: aspect 1.6 with a banner shown gives starOffset 115 and the -30 band, so
			// moveY = -380 + 115 - 30 = -295.
			float moveY = -380 + starOffset + (useIpadBanner ? 10 : use720Fix_05 ? -30 : 0);
			float moveX = go.transform.position.x + (useIpadBanner ? use720_4as3 ? 0 : 50 : 0);
			go.transform.position = new Vector3(moveX, moveY, go.transform.position.z);
		}
		
		if(FirstFlyCameraController.tutorialController != null){
			FirstFlyCameraController.tutorialController.transform.localScale = new Vector3(moveToScale, moveToScale, 1f);
		}
		
		go = GameObject.Find("GameFieldCamera");
		if(go != null){
			// Zero means nothing has been cached yet. The first call captures the unscaled values
			// that every later call scales from.
			if(orthoSize == 0f){
				orthoSize = go.camera.orthographicSize;
			}
			go.camera.orthographicSize = orthoSize * moveToScale;
			
			if(camRect.width == 0f){
				camRect = go.camera.rect;
			}
			
			Rect r = new Rect();
			r.x = camRect.x;
			r.y = camRect.y;
			r.height = camRect.height * moveToScale;
			r.width = camRect.width;
			
			// These bottoms follow the same aspect bands as above. When the banner hides, the
			// cached y is kept.
			if(show){
				if(useIpadBanner){
					if(use720_4as3){
						r.y = 0.218f;
					} else {
					r.y = 0.265f;
					}
				} else if(use720Fix_05){
					r.y = 0.258f;
				} else {
					r.y = 0.24f;
				}
			}
			
			go.camera.rect = r;
		}
		
		// Effects use the same scale, and they get a fixed y offset only while a banner is shown.
		ManagerEffect.additionalScale = moveToScale;
		ManagerEffect.additionalYOffset = show ? 2.133919f : 0f;
	}
	
	private void OnDestroy(){
		if(GameObject.Find("iAd")){
			iPhone iAd = GameObject.Find("iAd").GetComponent<iPhone>();
			if(iAd != null){
				iAd.OnShowBanner = null;
			}
		}
	}
}
