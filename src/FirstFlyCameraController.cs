/*
 * When the level's field is taller than the visible height, moves this object along Y over three
 * seconds, or half that when the overflow is under 5 rows, and then hands control on with
 * NextState. Shorter fields skip straight to that hand-off. The flight state lives in statics so
 * GetCurY can be read elsewhere, and ResetParameters restores them. A full-screen BoxCollider
 * added for the flight lets a click speed it up 2.5 times. The tutorial object stays hidden until
 * the flight ends.
 */
using UnityEngine;

public class FirstFlyCameraController : MonoBehaviour {
	
	GameProcessController gpc;
	
	public static float offsetY = 0;
	public static float scaleY = LevelsData.OFFSET_Y;
	public static float diffHeight = 0;
	public static float curHeight = 0;
	public static bool flyNow = false;

	public static float moveTo = 0;
	public static float curCameraY = 0;
	
	public static float GetCurY() {
		// Example: with offsetY 0 and curHeight 2 the result is -(2 * scaleY), so the position
		// moves further negative as the height grows.
		return -(offsetY + curHeight * scaleY);
	}

    public static void ResetParameters()
    {
        curHeight = 0;
        offsetY = 0;
        scaleY = LevelsData.OFFSET_Y;
        diffHeight = 0;
        flyNow = false;
    }
	
	public static GameObject tutorialController;
	
	void Awake() {
		tutorialController = GameObject.Find("TutorialController");
		if (tutorialController != null) {
			tutorialController.SetActive(false);
		}
	}
	
	float flyTimer = 0;
	BoxCollider bc;
	
	float flyTime = 3;
	float additionalSpeed = 1;
	// Use this for initialization
	void Start () {
		moveTo = 0;
		diffHeight = 0;
		gpc = GetComponent<GameProcessController>();
		if (gpc.lvlSettings.field_height > LevelsData.GAME_FIELD_VISIBLE_HEIGHT) {
			flyNow = true;
			flyTime = 3;
			diffHeight = gpc.lvlSettings.field_height - LevelsData.GAME_FIELD_VISIBLE_HEIGHT;
			if (diffHeight < 5) {
				flyTime *= 0.5f;
			}
			curHeight = 0;
			flyTimer = 0;
			
			additionalSpeed = 1;
			
			bc = gameObject.AddComponent("BoxCollider") as BoxCollider;
			if (bc != null) {
				bc.size = new Vector3(2000,2000,0);
				bc.center = new Vector3(0, 0, -50);
			}
		} else {
			FlyOver();
		}
	}
	
	
	// Update is called once per frame
	void Update () {
		if (flyNow) {
			flyTimer += Time.deltaTime * additionalSpeed;
			// percent is clamped to 1 on the last step, so curHeight lands exactly on diffHeight
			// before FlyOver runs.
			float percent = flyTimer / flyTime;
			bool partOver = false;
			if (percent > 1) {
				percent = 1;
				partOver = true;
			}
			
			curHeight = percent * diffHeight;
			
			transform.position = new Vector3(0, GetCurY(), 0);
			
			if (partOver) {
				FlyOver();
			}
		}
	}
	
	void OnMouseDown() {
		additionalSpeed = 2.5f;
	}
	
	void FlyOver() {
		flyNow = false;
		flyTimer = 0;
		if (bc != null) {
			Destroy(bc);
			bc = null;
		}
		
		if (tutorialController != null) {
			tutorialController.SetActive(true);
			tutorialController.GetComponent<TutorialController>().enabled = true;
		}

		SendMessage("NextState");
	}
}
