/*
 * Checks the life timer: one life comes back per 45-minute period, up to five, while a
 * RestoreLiveTimer panel shows the lives left and the countdown. It also checks that lives above
 * five are kept when the timer falls due. The first test rewinds lastDecLiveTime by whole periods
 * and runs engine frames instead of waiting.
 */
using UnityEngine;
using Xunit;

public class LifeTimerTests
{
	/// <summary>
	/// Seconds per restored life, 45 * 60 = 2700, in the same unit as lastDecLiveTime.
	/// </summary>
	const int Period = 45 * 60;

	[Fact]
	public void ALifeComesBackEachPeriodUpToFiveWithTheCountdownShown()
	{
		GameWorld.Fresh();
		ProfileData profile = Data.Instance.profileData;
		profile.lives = 5;
		profile.lastDecLiveTime = 0;
		profile.DecLive();
		int started = profile.lastDecLiveTime;
		profile.DecLive();
		profile.DecLive();
		Assert.Equal(2, profile.lives);
		Assert.Equal(started, profile.lastDecLiveTime);
		// Two periods and 100 seconds have passed, so two lives return (2 to 4) and 2700 - 100 =
		// 2600 seconds, 43:20, remain, or 43:19 if a second ticks over.
		profile.lastDecLiveTime -= 2 * Period + 100;
		Data.Instance.saveNowToServer = false;
		GameObject panel = new GameObject("lives");
		tk2dTextMesh time = GameWorld.Child(panel, "time_restore_lives").AddComponent<tk2dTextMesh>();
		tk2dTextMesh left = GameWorld.Child(panel, "last_lives_text").AddComponent<tk2dTextMesh>();
		panel.AddComponent<RestoreLiveTimer>();

		Assert.True(EngineHost.RunUntil(delegate { return left.text != string.Empty; }, 100));

		Assert.Equal(4, profile.lives);
		Assert.Equal("4 Lives left!", left.text);
		Assert.Matches("^i 43:(20|19)$", time.text);
		Assert.Equal("4", PlayerPrefsDict.GetValue("profile", "lives"));
		Assert.True(Data.Instance.saveNowToServer);

		// Two more periods would make six, but the count stops at five, the timer resets to 0 and
		// the countdown is hidden.
		profile.lastDecLiveTime -= 2 * Period;
		EngineHost.RunFrames(35);

		Assert.Equal(5, profile.lives);
		Assert.Equal(0, profile.lastDecLiveTime);
		Assert.False(time.GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void LivesAboveFiveAreKeptWhenTheTimerRunsOut()
	{
		GameWorld.Fresh();
		ProfileData profile = Data.Instance.profileData;
		profile.lives = 3;
		profile.lastDecLiveTime = THHelper.GetNowSeconds() - 2 * Period;
		ProfileData.SlotMachineWinCombo win = new ProfileData.SlotMachineWinCombo();
		win.lives = 4;
		// 3 + 4 = 7 lives with two periods overdue; the restore must leave them at 7, not cut them
		// to five.
		profile.IncWinComboResources(win);

		Assert.Equal(0, profile.TestIncreaseLives());

		Assert.Equal(7, profile.lives);
		Assert.Equal(0, profile.lastDecLiveTime);
	}
}
