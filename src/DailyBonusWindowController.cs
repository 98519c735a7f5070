/*
 * Opens the daily bonus popup: it blocks map control, hooks every child of "buttons", and creates
 * one day line per entry in the daily bonus list, each placed by its day. SetDailyBonusData moves
 * the cursor onto a given day's row. The close and collect buttons both restore map control, send
 * "DailyBonusWindowOk" and destroy the window.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyBonusWindowController : MonoBehaviour 
{
	/// <summary>
	/// Only this array's length is read; it limits valid days to 1 through 7.
	/// </summary>
	private float[] day_arrow_offsets_y = new float[] { -250f, -110f, -77f, -36f, -3f, 34f, 72f }; // must be the same as in prefab file

	void Start ()
	{
		GameAudio.Play("popup");
		
		THHelper.EnableMapControl(false);

		// crutch, for fixing left-side bullshit
		transform.localPosition = new Vector3(0, 0, 90);
		
		foreach(Transform child in transform.Find("buttons") )
			child.GetComponent<tk2dButton>().ButtonPressedEvent += OnEventButtonPressed;

		if(Data.Instance.dailyBonusesList != null && Data.Instance.dailyBonusesList.Count > 0)
		{
			foreach (KeyValuePair<int, Data.DailyBonusData> entry in Data.Instance.dailyBonusesList) 
			{
				GameObject daily_bonus_day = Instantiate(Resources.Load("Prefabs/interface_elements/DailyBonusDayLine")) as GameObject;
				if (daily_bonus_day != null)
				{	
					daily_bonus_day.transform.parent = transform;
					// Day 1 maps to index 0, so its row sits at y = -240, which matches the cursor
					// formula.
					daily_bonus_day.GetComponent<DailyBonusDayLineController>().index = entry.Value.day - 1;
					daily_bonus_day.GetComponent<DailyBonusDayLineController>().dbd = entry.Value;
				}
			}
		}


	}

	void Update ()
	{
	}
	
	public void SetDailyBonusData(Data.DailyBonusData dbd)
	{
		if(dbd.day > 0 && dbd.day <= day_arrow_offsets_y.Length)
		{
			Vector3 pos = transform.FindChild("cursor").transform.localPosition;
			// Uses the same spacing as the day rows so the cursor lines up with them; day 3 gives
			// y = -106.
			pos.y = -240f + 67 * (dbd.day - 1);
			transform.FindChild("cursor").transform.localPosition = pos;
		}
	}

	// Event Listening Functions
	
	private void OnEventButtonPressed(tk2dButton btn)
	{
		if (btn.name == "close_button" || btn.name == "collect_button") 
		{
			GameAudio.Play("SmallButtonClick");
			
			THHelper.EnableMapControl(true);
			
			GetComponent<EventDispatcher>().SendEvent("DailyBonusWindowOk", gameObject);
			
			Destroy(gameObject);
		}
	}
}
