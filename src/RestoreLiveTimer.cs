/*
 * Shows a countdown to the next restored life and keeps lives topped up. Start shows the
 * "time_restore_lives" text only when lives are 4 or fewer. Update then refreshes the countdown
 * and the lives-left text once a second, hiding both once lastDecLiveTime is 0. Separately, once a
 * second, it asks profileData to add lives; when any were added, it refreshes the top panel and
 * saves locally and toward the server.
 */
using UnityEngine;

using Core.Render;
using Core.Helpers;

public class RestoreLiveTimer : MonoBehaviour {
	
	Transform liveRestoreTime = null;
	float timer = 0;
	float livesCheckTimer = 0;
	int cur_lives_value = 0;
	
	void Start () {
		int lives = Data.Instance.profileData.lives;
		cur_lives_value = lives;
		// With more than 4 lives liveRestoreTime stays null, so Update skips the countdown
		// entirely.
		if(lives > 4) return;
		liveRestoreTime = transform.FindChild("time_restore_lives");
		if(liveRestoreTime != null)
		{
			RenderHelper.EnableRenderer(liveRestoreTime, true, true);
			GameObjectHelper.SetText(liveRestoreTime, string.Empty);
		}
	}
	
	void Update () {
		if(liveRestoreTime != null && Data.Instance.profileData.lastDecLiveTime == 0)
		{
			RenderHelper.EnableRenderer(liveRestoreTime, false, true);
			RenderHelper.EnableRenderer(transform.FindChild("last_lives_text"), false, true);
			liveRestoreTime = null;
		}
		
		if(liveRestoreTime != null && Data.Instance.profileData.lastDecLiveTime != 0)
		{
			if(Time.time - timer > 1)
			{
				timer = Time.time;
				
				int nowTime = THHelper.GetNowSeconds();
				int lastDecTime = Data.Instance.profileData.lastDecLiveTime;
				int lifeTime = nowTime - lastDecTime;
				
				// Remaining seconds are the restore interval minus elapsed time: with a 30-minute
				// interval and 100 s gone, 1700 s remain, shown as "i 28:20".
				lifeTime = Data.INC_LIVE_TO_MINUTES*60 - lifeTime;
				
				int min = lifeTime/60;
				int sec = lifeTime%60;
	
				string sTime = "i "+string.Format("{0:00}", min) + ":" + string.Format("{0:00}", sec);
				GameObjectHelper.SetText(liveRestoreTime, sTime);
				// The lives text is rewritten only when the count has changed since the last
				// refresh.
				if(cur_lives_value != Data.Instance.profileData.lives)
				{
					cur_lives_value = Data.Instance.profileData.lives;
					GameObjectHelper.SetText(transform.FindChild("last_lives_text"), cur_lives_value.ToString() + " Lives left!");
				}
			}
		}
		
		if(Time.time - livesCheckTimer > 1)
		{
			livesCheckTimer = Time.time;
			// This check runs every second even when the countdown is hidden.
			if(Data.Instance.profileData.TestIncreaseLives() > 0)
			{
				if(GameObject.Find("topPanel") != null)
				{
					GameObject.Find("topPanel").GetComponent<TopPanelController>().UpdateInfo();
				}
				Data.Instance.Save();
				if(GameObject.Find("GuiCamera") != null)
				{
					GameObject.Find("GuiCamera").GetComponent<InitDialogsController>().SaveProfileToServer();
				}
				else
				{
					// Without a GuiCamera the server save is only flagged through saveNowToServer.
					Data.Instance.Save();
					Data.Instance.saveNowToServer = true;
				}
			}
		}
	}
}
