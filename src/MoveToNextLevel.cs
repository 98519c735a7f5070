/*
 * After a level is won, slides the map over half a second from the icon named by lastClickedLevel
 * to the next one. It does this by writing MapMoveController.currentPosition, then clears
 * toNextLevelNow and opens that level's info window. The script turns itself off when no move is
 * flagged or the last saved level was the one clicked.
 */
using UnityEngine;

public class MoveToNextLevel : MonoBehaviour {
	
	float timer = 0;
	Vector3 startPos;
	Vector3 endPos;
	int moveToLevel = -1;
	
	void Start () {
		if(Data.Instance.levelsData.toNextLevelNow == false || Data.Instance.levelsData.lastClickedLevel+1 == Data.Instance.levelsData.levels.Count)
		{
			enabled = false;
			return;
		}
		
		int lastLevel = Data.Instance.levelsData.lastClickedLevel;
		
		GameObject go = GameObject.Find(string.Format("level{0:000}", lastLevel));
		// If that icon is missing, the slide starts from this object's own position.
		if(go != null)
			startPos = go.transform.position;
		else
			startPos = this.transform.position;

		moveToLevel = Data.Instance.levelsData.lastClickedLevel+1;
		go = GameObject.Find(string.Format("level{0:000}", moveToLevel));
		if(go == null)
		{
			// No target icon: the flag is cleared without a window, and with timer 0 Update does
			// nothing.
			FinishMove(-1);
			return;
		}

		endPos = go.transform.position;
		endPos.z = this.transform.position.z;
		
		timer = Time.time;
	}
	
	void FinishMove(int showedLevelInfo)
	{
		timer = 0;
		Data.Instance.levelsData.toNextLevelNow = false;
		
		if(showedLevelInfo == -1)
			return;
		
		if(GameObject.Find("GuiCamera"))
		{
			GameObject.Find("GuiCamera").GetComponent<MapInterfaceController>().ShowLevelInfo(showedLevelInfo);
		}
		enabled = false;
	}
	
	void Update () {
		
		if(timer != 0)
		{
			float diffTime = (Time.time - timer);
			// Doubling makes the fraction reach 1 after 0.5 s, e.g. 0.25 s in is halfway; the last
			// frame clamps to exactly endPos.
			diffTime *= 2;
			if(diffTime > 1)
			{
				diffTime = 1;
				FinishMove(moveToLevel);
			}
			Vector3 pos = startPos + (endPos - startPos)*diffTime;
			GetComponent<MapMoveController>().currentPosition = pos;
		}
	}
}
