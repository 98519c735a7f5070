/*
 * Buys lives for gems from the window on the map, then follows the refilled notice to the next
 * level's info window. The shop prefabs, the refilled and level-info windows, and a minimal map
 * scene are registered first. The test then instantiates GetMoreLiveWindow itself and presses its
 * buy button. With 30 gems and 2 lives, the purchase costs the 15 gems the window shows and fills
 * lives to 5.
 */
using UnityEngine;
using Xunit;

public class LivesForGemsTests
{
	[Fact]
	public void LivesBoughtForGemsOnTheMapThenRefilledNoticeOpensTheNextLevel()
	{
		GameWorld.Fresh();
		ShopScene.LoadShop();
		Data.Instance.profileData.gems = 30;
		Data.Instance.profileData.lives = 2;
		for (int i = 0; i < Data.Instance.levelsData.levels.Count; i++)
		{
			// Opens the first four levels (flag 1 at index 0) and locks the rest, so the next
			// level is fixed at index 4.
			Data.Instance.levelsData.levels[i][0] = i < 4 ? 1 : 0;
		}
		ShopScene.GetMoreLivePrefab();
		GameObject refilled = EngineHost.CreatePrefab("Prefabs/interface_elements/LivesRefilledWindow");
		refilled.AddComponent<LivesRefilledWindowController>();
		ShopScene.Button(refilled, "button_exit");
		ShopScene.Button(refilled, "button_play");
		GameObject info = EngineHost.CreatePrefab("Prefabs/interface_elements/LevelInfoWindow");
		info.AddComponent<LevelInfoWindowController>();
		info.AddComponent<BoostInitializer>();
		EngineHost.RegisterScene("map", delegate
		{
			GameObject gui = ShopScene.Gui();
			GameObject group = GameWorld.Child(gui, "interfaceButtons");
			GameWorld.Child(group, "up_group");
			GameWorld.Child(group, "down_group");
			gui.AddComponent<MapInterfaceController>();
		});
		EngineHost.LoadScene("map");
		GameObject window = Object.Instantiate(Resources.Load("Prefabs/interface_elements/GetMoreLiveWindow")) as GameObject;
		// One frame lets the window's scripts fill in its price and lives texts.
		EngineHost.Frame();
		Assert.Equal("15", ShopScene.TextOf(window, "count_gems"));
		Assert.Equal("2 Lives left!", ShopScene.TextOf(window, "last_lives_text"));

		ShopScene.Press(window, "buy_button");
		EngineHost.Frame();
		Assert.Equal(5, Data.Instance.profileData.lives);
		Assert.Equal(15, Data.Instance.profileData.gems);
		// A destroyed Unity object compares equal to null, so this checks that the purchase closed
		// the window.
		Assert.True(window == null);

		LivesRefilledWindowController notice = Object.FindObjectOfType(typeof(LivesRefilledWindowController)) as LivesRefilledWindowController;
		ShopScene.Press(notice.gameObject, "button_play");
		LevelInfoWindowController next = Object.FindObjectOfType(typeof(LevelInfoWindowController)) as LevelInfoWindowController;
		// The play button opens the level window for level 4, the last of the four entries the
		// loop opened.
		Assert.Equal(4, next.level_index);
	}
}
