/*
 * Checks that what Data.Save writes is restored by a later Data.Load, and that an edited
 * PlayerPrefs.txt loads as defaults instead of its values. It also checks that THHelper's
 * level-state string round-trips lists of different lengths. Reassigning
 * EngineHost.PersistentDataPath to itself stands for a new run between the save and each load.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SavedDataTests
{
	[Fact]
	public void WhatOneRunSavesTheNextLoadsAndATamperedStoreLoadsAsDefaults()
	{
		GameWorld.Fresh();
		Data data = Data.Instance;
		data.notFirstRun = true;
		data.music_enabled = false;
		data.enterToGameCounter = 7;
		data.profileData.gems = 123;
		data.profileData.lives = 5;
		data.profileData.lastDecLiveTime = 0;
		data.levelsData.levels[0] = new int[] { 1, 900, 2, 0, 1 };
		data.levelsData.levels[1][0] = 1;
		data.levelsData.lastMaxCompletedLevel = 0;
		data.levelsData.boost.Clear();
		data.levelsData.boost.Add(new LevelsData.Boost_Data(BoostType.Magic_Hammer, 3));
		data.Save();

		// The next run: the store is read again from the save folder.
		EngineHost.PersistentDataPath = EngineHost.PersistentDataPath;
		// Every saved field is reset before Load, so each assertion shows a value read from the
		// file, not one left in memory.
		data.notFirstRun = false;
		data.music_enabled = true;
		data.enterToGameCounter = 0;
		data.profileData.gems = 0;
		data.levelsData.levels[0] = new int[5];
		data.levelsData.levels[1][0] = 0;
		data.levelsData.lastMaxCompletedLevel = -1;
		data.levelsData.boost.Clear();
		data.Load();

		Assert.True(data.notFirstRun);
		Assert.False(data.music_enabled);
		Assert.Equal(7, data.enterToGameCounter);
		Assert.Equal(123, data.profileData.gems);
		Assert.Equal(new int[] { 1, 900, 2, 0, 1 }, data.levelsData.levels[0]);
		Assert.Equal(1, data.levelsData.levels[1][0]);
		Assert.Equal(0, data.levelsData.lastMaxCompletedLevel);
		Assert.Equal(3, data.levelsData.boost[0].Count);

		string file = Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.txt");
		// Only the encoded gems entry is changed, from gems%3D123 to gems%3D9999; the whole store
		// then loads as defaults: gems empty, notFirstRun false and music enabled.
		File.WriteAllText(file, File.ReadAllText(file).Replace("gems%3D123", "gems%3D9999"));
		EngineHost.PersistentDataPath = EngineHost.PersistentDataPath;
		data.Load();
		// A new LevelsData shows the level defaults after the edited load: first level
		// {1,0,0,0,0}, lastMaxCompletedLevel -1 and no boosts.
		LevelsData levels = new LevelsData();
		levels.Load();

		Assert.Equal(string.Empty, PlayerPrefsDict.GetValue("profile", "gems"));
		Assert.False(data.notFirstRun);
		Assert.True(data.music_enabled);
		Assert.Equal(new int[] { 1, 0, 0, 0, 0 }, levels.levels[0]);
		Assert.Equal(-1, levels.lastMaxCompletedLevel);
		Assert.Empty(levels.boost);
	}

	[Fact]
	public void LevelStatesOfAnyCountComeBack()
	{
		foreach (int count in new int[] { 2, 4 })
		{
			List<int[]> saved = new List<int[]>();
			List<int[]> loaded = new List<int[]>();
			for (int i = 0; i < count; i++)
			{
				saved.Add(new int[] { 1, 100 * i, 3, 0, 1 });
				loaded.Add(new int[5]);
			}
			// Writes count states of five ints into a string and reads them back into the same
			// number of empty arrays; both 2 and 4 levels come back equal.
			THHelper.SetLevelStates(THHelper.GetLevelStatesInString(saved), loaded);
			Assert.Equal(saved, loaded);
		}
	}
}
