/*
 * Scrolls the map by dragging. Drag deltas move currentPosition and set a glide speed; each Update
 * decays that glide, and CorrectPosition clamps the position to the map's move region and writes
 * it to the transform. Start picks the first position from the last clicked level, else the last
 * uncompleted level, else level 1, then applies an optional saved y. GoToLevel starts a scripted
 * glide toward a level icon, during which drags are ignored. MoveToNextLevel also writes
 * currentPosition directly.
 */
using UnityEngine;

using Core.Controls;
using Core.Render;
using Core.Helpers;

public class MapMoveController : MonoBehaviour {
	
	private ControlsController cc;
	public Vector2 currentPosition = new Vector2();
	private Rect map_move_range = new Rect(0,0,0,0);
	private Vector2 move_start_point = new Vector2();
	private int count_pressed_fingers = 0;
	private bool move_mode_now = false;

	private Vector2 inertion_speed = new Vector2();
	private float inertion_k = 0;
	private bool skipFirstMove = false;
	
	private int moveToLevel = -1;
	private Vector2 levelPos = new Vector2();
	
	private bool moveEnabled = true;
	void Start () {
		if(Data.Instance.levelsData.map_data != null)
		{
			// With aspect_ratio_diff 1.25, k is 0.25, so the region's bottom rises by 120 and its
			// height shrinks by 240, moving both vertical edges 120 units in; without map_data the
			// range stays all zeros and the position clamps to the origin.
			float k = Data.Instance.aspect_ratio_diff - 1;
			map_move_range = new Rect();
			map_move_range.x = Data.Instance.levelsData.map_data.move_region.x;
			map_move_range.y = Data.Instance.levelsData.map_data.move_region.y + (480)*k;
			map_move_range.width = Data.Instance.levelsData.map_data.move_region.width;
			map_move_range.height = Data.Instance.levelsData.map_data.move_region.height - (480)*k*2;
		}
		int active_level = Data.Instance.levelsData.lastClickedLevel;
		if(active_level == -1)
		{
            active_level = THHelper.GetLastUncompletedLevel ();
            if (active_level == -1)
            {
                active_level = 0;
            }
		}
		// active_level is zero-based while icon names are one-based, so 0 looks up "level001".
		string levelName = "level"+string.Format("{0:000}", active_level + 1);
		
		GameObject go = GameObject.Find(levelName);
		if(go != null)
	   	 	currentPosition = go.transform.position;
		
		if(Data.Instance.levelsData.lastMapPosYActive)
		{
			currentPosition.y = Data.Instance.levelsData.lastMapPosY;
			Data.Instance.levelsData.lastMapPosYActive = false;
		}
		CorrectPosition();
		cc = new ControlsController(Control.CONTROL_MOUSE);
		cc.AddListener(gameObject);
	}
	
	void Update () {
	
		if(cc != null)
			cc.Update();
		
		// Glide is applied only while no finger is down, or during a GoToLevel move.
		if(!move_mode_now || moveToLevel != -1)
		{
			if(moveToLevel != -1)
			{
				// Beyond 500 units the speed is divided by 0.9, cancelling the multiply by 0.9
				// below, so it stays constant; within 500 the target is dropped and normal decay
				// takes over.
				if(Vector2.Distance(currentPosition, levelPos) > 500)
				{
					inertion_speed /= 0.9f;
				}
				else
				{
					moveToLevel = -1;
				}
			}
			
			if(inertion_k != -1 && moveToLevel == -1)
			{
                // k falls by a quarter per second, so a glide from 1 ends after at most 4 s, while
                // the speed also shrinks by 0.9 each frame.
                inertion_k -= Time.deltaTime / 4;
				if(inertion_k < 0)
				{
					inertion_k = 0;	
					if(moveToLevel != -1)
					{
						moveToLevel = -1;
					}
				}
			}	
			// inertion_speed holds distance per frame, not per second, so the glide length depends
			// on frame rate.
			currentPosition += inertion_speed * inertion_k;
		}
		inertion_speed *= 0.9f;
		
		CorrectPosition();
	}
	
	void CorrectPosition()
	{
		if(currentPosition.x < map_move_range.x)
		{
			currentPosition.x = map_move_range.x;
		}
		if(currentPosition.x > map_move_range.x + map_move_range.width)
		{
			currentPosition.x = map_move_range.x + map_move_range.width;
		}
		if(currentPosition.y < map_move_range.y)
		{
			currentPosition.y = map_move_range.y;
		}
		if(currentPosition.y > (map_move_range.y + map_move_range.height))
		{
			currentPosition.y = map_move_range.y + map_move_range.height;
		}
		transform.position = new Vector3(currentPosition.x, currentPosition.y, transform.position.z);
	}
	
	void OnControlMessage_Down( ControlInfo ci ) 
	{
		count_pressed_fingers++;
		move_mode_now = count_pressed_fingers > 0;
		if(count_pressed_fingers == 1)
		{
			move_start_point = new Vector2(ci.buttonPos.x, ci.buttonPos.y);
			// The first move after a press is dropped so the map does not jump by a delta from the
			// pointer's earlier position.
			skipFirstMove = true;
		}
	}
	
	void OnControlMessage_Move( ControlInfo ci ) 
	{
		if(!moveEnabled) return;
		if(move_mode_now && moveToLevel == -1)
		{
			if(skipFirstMove)
			{
				skipFirstMove = false;
				return;
			}
			// Deltas are scaled to a 960-unit tall layout: on a 1920-pixel screen k is 2, so a
			// 100-pixel drag moves the map 50 units, opposite the finger.
			float k = Screen.height / 960f;
			Vector2 delta = ci.deltaPos/k;
			
			currentPosition.x += -delta.x;
			currentPosition.y += -delta.y;
			inertion_speed = new Vector2(-delta.x, -delta.y);
			inertion_k = 1;
		}
	}
	
	void OnControlMessage_Up( ControlInfo ci ) 
	{
		count_pressed_fingers--;
		move_mode_now = count_pressed_fingers > 0;
	}
	
	public void GoToLevel(int lvl)
	{
		moveToLevel = lvl;
		GameObject go = GameObject.Find("level"+string.Format("{0:000}", moveToLevel + 1));
		if(go != null)
		{
			levelPos = go.transform.position;
			// Held to the move region like the camera, so the glide can come within 500 units of it.
			levelPos.x = Mathf.Clamp(levelPos.x, map_move_range.x, map_move_range.x + map_move_range.width);
			levelPos.y = Mathf.Clamp(levelPos.y, map_move_range.y, map_move_range.y + map_move_range.height);
			// Initial speed is 5% of the camera-to-icon offset per frame; moveToLevel stays set
			// until the glide comes within 500 units.
			inertion_speed = (go.transform.position - Camera.main.transform.position)*0.05f;
			inertion_k = 1;
		}
		else
		{
			moveToLevel = -1;
		}
	}
	
	public void SetEnable(bool enable_)
	{
		if(moveEnabled == enable_) return;
		moveEnabled = enable_;
	}
}
