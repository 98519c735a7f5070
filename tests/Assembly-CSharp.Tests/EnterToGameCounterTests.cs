/*
 * Starts the enter-to-game counter at 3; one pause and resume, a scene load and a quit raise it to
 * 5, and the saved PlayerPrefsDict string holds that value.
 */
using UnityEngine;
using Xunit;

public class EnterToGameCounterTests
{
	[Fact]
	public void PausesAndTheQuitAreCountedAndSaved()
	{
		GameWorld.Fresh();
		Data.Instance.enterToGameCounter = 3;
		new GameObject("counter").AddComponent<EnterToGameCounter>();
		EngineHost.Frame();

		EngineHost.ApplicationPause(true);
		EngineHost.ApplicationPause(false);
		EngineHost.LoadScene("map");
		EngineHost.ApplicationQuit();

		Assert.Equal(5, Data.Instance.enterToGameCounter);
		EngineHost.PersistentDataPath = EngineHost.PersistentDataPath;
		Assert.Contains("common/enter_to_game_counter=5", PlayerPrefs.GetString("PlayerPrefsDict"));
	}
}
