/*
 * Runs the loading scene end to end. On a first run it goes to "level_new" and sets up the
 * profile; when it is loaded again in the same process it goes to the map. On a later run with
 * updates enabled, a local server built by GameWorld.ServerWith lists a changed level and map. The
 * loading code downloads them, and their images, into the persistent data path before moving on to
 * the map. BuildLoading creates only the objects LoadingController looks up, and returns the
 * progress line so the test can read how far it was clipped.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class LoadingTests
{
	[Fact]
	public void LoadingGoesToLevelOneOnFirstRunAndToTheMapWhenLoadedAgain()
	{
		GameWorld.Fresh();
		Screen.height = 1136;
		float storedAspect = Data.Instance.aspect_ratio_diff;
		// (480 / 720) / (640 / 1136) ≈ 0.6667 / 0.5634 ≈ 1.1833, the value the layout asserts
		// below are worked from.
		Data.Instance.aspect_ratio_diff = (480f / 720f) / (640f / 1136f);
		Data.Instance.notFirstRun = false;
		Data.Instance.levelsData.currentLevel = 5;
		Data.Instance.profileData.isFacebookConnected = false;
		Data.Instance.profileData.defaultInitFromInternet = false;
		Data.Instance.profileData.gems = 10;
		tk2dSprite back = null;
		GameObject leftPlane = null;
		tk2dClippedSprite clip = null;
		EngineHost.RegisterScene("loading", delegate
		{
			clip = BuildLoading();
			back = new GameObject("back").AddComponent<tk2dSprite>();
			leftPlane = new GameObject("leftPlane");
		});

		// Restores the aspect value after the test even if an assert fails.
		try
		{
			EngineHost.LoadScene("loading");
			Assert.True(EngineHost.RunUntil(delegate { return Application.loadedLevelName == "level_new"; }, 300));

			Assert.Equal(0, Data.Instance.levelsData.currentLevel);
			Assert.True(Data.Instance.notFirstRun);
			Assert.Equal(7, Data.Instance.dailyBonusesList.Count);
			// The first run raises gems from 10 to 30 and loads the slot-machine combos.
			Assert.Equal(30, Data.Instance.profileData.gems);
			Assert.Equal(25, Data.Instance.profileData.winCombos[1].gems);
			// A clip width of 1 means the progress line was drawn in full before the scene
			// changed.
			Assert.Equal(1f, clip.ClipRect.width, 3);
			float fit = 1f / Data.Instance.aspect_ratio_diff;
			Assert.Equal("640x1136", back.spriteName);
			Assert.Equal(fit, back.transform.localScale.x, 3);
			// fit = 1 / 1.1833 ≈ 0.845, so the back is scaled to 0.845 and the left plane sits at
			// -320 * 0.845 ≈ -270.4.
			Assert.Equal(-320f * fit, leftPlane.transform.localPosition.x, 2);

			// The debug scene selector loads "loading" again in the same process.
			Application.LoadLevel("loading");
			Assert.True(EngineHost.RunUntil(delegate { return Application.loadedLevelName == "map"; }, 300));
			// A second load still leaves seven daily bonuses, so the list is not added to twice.
			Assert.Equal(7, Data.Instance.dailyBonusesList.Count);
		}
		finally
		{
			Data.Instance.aspect_ratio_diff = storedAspect;
		}
	}

	[Fact]
	public void LaterRunDownloadsUpdatedLevelMapAndImagesThenGoesToTheMap()
	{
		GameWorld.Fresh();
		string files = Path.Combine(EngineHost.PersistentDataPath, "server");
		Directory.CreateDirectory(Path.Combine(files, "levels"));
		Directory.CreateDirectory(Path.Combine(files, "maps"));
		// The served copy of level 3 has click_limit 25 instead of the bundled 30, so the saved
		// file can only match if it was downloaded.
		string level = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "levels", "level_003.xml")).Replace("click_limit=\"30\"", "click_limit=\"25\"");
		string map = "<map_data fog_img=\"fog.png\"><backs move_region=\"0,0,0,960\"><back image=\"back.png\" x=\"0\" y=\"0\"/></backs><levels></levels></map_data>";
		byte[] image = new byte[] { 137, 80, 78, 71, 0, 255 };
		File.WriteAllText(Path.Combine(files, "levels", "level_003.xml"), level);
		File.WriteAllText(Path.Combine(files, "maps", "map_002.xml"), map);
		File.WriteAllBytes(Path.Combine(files, "maps", "back.png"), image);
		File.WriteAllBytes(Path.Combine(files, "levels", "field_02.png"), image);
		// The update list gives version 2 for level 3 and for map 2; the server is stopped in the
		// finally block.
		GameServer.Server server = GameWorld.ServerWith(files, "level_updates", JsonNode.Parse(
			"[{\"level_version\":\"2\",\"level_list\":\"3\"},{\"level_version\":\"2\",\"level_list\":\"map:2\"}]"));
		LevelsData.MapData storedMap = Data.Instance.levelsData.map_data;
		Data.Instance.notFirstRun = true;
		Data.Instance.levelsData.levels_update_version = 0;
		Data.Instance.levelsData.maps_update_version = 0;
		Data.Instance.levelsData.updated_levels.Clear();
		Data.Instance.profileData.isFacebookConnected = false;
		Data.Instance.profileData.defaultInitFromInternet = true;
		EngineHost.RegisterScene("loading", delegate { BuildLoading(); });
		try
		{
			EngineHost.LoadScene("loading");
			Assert.True(EngineHost.RunUntil(delegate { return Application.loadedLevelName == "map"; }, 300));

			string saved = EngineHost.PersistentDataPath;
			Assert.Equal(level, File.ReadAllText(Path.Combine(saved, "levels", "level_003.xml")));
			// The map served as map_002.xml is saved under the fixed name maps/map.xml.
			Assert.Equal(map, File.ReadAllText(Path.Combine(saved, "maps", "map.xml")));
			Assert.Equal(image, File.ReadAllBytes(Path.Combine(saved, "maps", "back.png")));
			Assert.Equal(image, File.ReadAllBytes(Path.Combine(saved, "levels", "field_02.png")));
			// The fog image is not on the server: its 404 is skipped.
			Assert.False(File.Exists(Path.Combine(saved, "maps", "fog.png")));
			EngineHost.PersistentDataPath = saved;
			// Reloading from disk checks that the new update versions and the updated-level mark
			// were saved, not only held in memory.
			Data.Instance.Load();
			LevelsData levels = new LevelsData();
			levels.Load();
			Assert.Equal(2, levels.levels_update_version);
			Assert.Equal(2, levels.maps_update_version);
			Assert.Equal("true", levels.updated_levels[3]);
		}
		finally
		{
			server.Stop();
			// Puts back the map data the download replaced in the shared Data.Instance.
			Data.Instance.levelsData.map_data = storedMap;
		}
	}

	/// <summary>The loading scene's objects that LoadingController looks up; gives the progress line.</summary>
	static tk2dClippedSprite BuildLoading()
	{
		GameObject loading = new GameObject("Loading");
		// HTTPRequest sits on the same object as LoadingController.
		loading.AddComponent<HTTPRequest>();
		loading.AddComponent<LoadingController>();
		GameObject progress = GameWorld.Child(loading, "Progress");
		GameWorld.Child(progress, "Back").AddComponent<tk2dSprite>();
		GameObject line = GameWorld.Child(progress, "Line");
		line.AddComponent<FakeLoading>();
		// FakeLoading and the clipped sprite share the "Line" object; the sprite is returned so a
		// test can read ClipRect.
		return line.AddComponent<tk2dClippedSprite>();
	}
}
