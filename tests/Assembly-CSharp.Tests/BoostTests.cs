/*
 * Drives the four boost slots of the level-info window through BoostInitializer. The tests check
 * what each slot shows, what buying through the pop-up costs and saves, and the free-boost and
 * in-level price paths. Slots builds the deals rows, the buy pop-up and the gems prefabs, then
 * four slot buttons, and runs one frame so the initializer starts. Popup runs a frame and finds
 * the pop-up by its tag. Each test sets gems, level and boost state after GameWorld.Fresh and
 * LoadShop, and before it builds the slots.
 */
using UnityEngine;
using Xunit;

public class BoostTests
{
	// The deals rows as the start-up dialogs leave them (InitBoostTypes), the buy pop-up prefab, and four slots.
	static tk2dButton[] Slots(GameObject parent, int level, BoostManager manager)
	{
		ShopScene.NameDeals();
		GameObject popup = EngineHost.CreatePrefab("Prefabs/boosts/levelInfoBoostInfo");
		popup.tag = "MapBoostInfoPopup";
		popup.AddComponent<BoxCollider>();
		popup.AddComponent<MapBoostInfo>();
		ShopScene.Text(ShopScene.Button(popup, "button_buy").gameObject, "price");
		ShopScene.Text(popup, "title");
		ShopScene.Text(EngineHost.CreatePrefab("Prefabs/boosts/gems_back"), "gems_text");

		BoostInitializer init = GameWorld.Child(parent, "LevelInfoWindow").AddComponent<BoostInitializer>();
		init.level = level;
		init.boostManager = manager;
		init.boosts = new tk2dButton[4];
		for (int i = 0; i < 4; i++)
		{
			init.boosts[i] = ShopScene.Button(init.gameObject, "boost" + (i + 1));
			GameWorld.Child(init.boosts[i].gameObject, "boostImg").AddComponent<tk2dSprite>();
			ShopScene.Text(init.boosts[i].gameObject, "count");
		}
		EngineHost.Frame();
		return init.boosts;
	}

	static GameObject Popup()
	{
		// One frame lets a press open the pop-up. The result is null when no object carries the
		// tag.
		EngineHost.Frame();
		return GameObject.FindGameObjectWithTag("MapBoostInfoPopup");
	}

	[Fact]
	public void MapSlotBuysABoostForGemsAndTooFewGemsOffersAPack()
	{
		GameWorld.Fresh();
		ShopScene.LoadShop();
		Data.Instance.profileData.gems = 20;
		Data.Instance.levelsData.boost.Clear();
		Data.Instance.levelsData.currentLevel = 3;
		ShopScene.NotEnoughGemsPrefab();
		tk2dButton[] slots = Slots(ShopScene.Gui(), 12, null);
		Assert.Equal("magic_hammer", slots[0].transform.Find("boostImg").GetComponent<tk2dSprite>().spriteName);
		Assert.Equal("add_boost_green", slots[1].GetComponent<tk2dSprite>().spriteName);
		Assert.False(slots[2].enabled);

		// With 20 gems and a price of 15 the buy leaves 5 gems, and both the count text and the
		// saved levels entry show one hammer.
		slots[0].Press();
		GameObject popup = Popup();
		Assert.Equal("15", ShopScene.TextOf(popup, "button_buy/price"));
		ShopScene.Press(popup, "button_buy");
		Assert.Equal(5, Data.Instance.profileData.gems);
		Assert.Equal("x1", ShopScene.TextOf(slots[0].gameObject, "count"));
		Assert.Equal("{" + (int)BoostType.Magic_Hammer + "_1}", PlayerPrefsDict.GetValue("levels", "boosts"));

		// Only 5 gems are left, so this buy opens the not-enough-gems offer instead. Leaving the
		// offer also closes the pop-up and spends nothing.
		slots[1].Press();
		popup = Popup();
		ShopScene.Press(popup, "button_buy");
		EngineHost.Frame();
		NotEnoughGemsWindowController offer = Object.FindObjectOfType(typeof(NotEnoughGemsWindowController)) as NotEnoughGemsWindowController;
		Assert.Equal("40", ShopScene.TextOf(offer.gameObject, "text_gems"));
		ShopScene.Press(offer.gameObject, "button_exit");
		EngineHost.Frame();
		Assert.True(popup == null);
		Assert.Equal(5, Data.Instance.profileData.gems);
		Assert.Equal("", ShopScene.TextOf(slots[1].gameObject, "count"));
	}

	[Fact]
	public void FreeBoostOnLevel16WithTutorialThenInLevelPrice()
	{
		GameWorld.Fresh();
		ShopScene.LoadShop();
		Data.Instance.profileData.gems = 20;
		Data.Instance.levelsData.boost.Clear();
		Data.Instance.levelsData.currentLevel = 16;
		Data.Instance.tutorial_enabled = true;
		Data.Instance.useFreeBoost = false;
		TutorialController.isActive = false;
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// Level -1 with a BoostManager sets up the in-level slots. Tutorial on and useFreeBoost
		// false make the first press free: no pop-up, no gems spent, and the flag is saved as
		// True.
		tk2dButton[] slots = Slots(cam, -1, new GameObject("BoostManager").AddComponent<BoostManager>());

		slots[0].Press();
		Assert.Null(Popup());
		Assert.Equal(20, Data.Instance.profileData.gems);
		Assert.Equal("x1", ShopScene.TextOf(slots[0].gameObject, "count"));
		Assert.Equal(1, slots[0].GetComponent<BaseBoost>().Count);
		Assert.Equal("True", PlayerPrefsDict.GetValue("common", "useFreeBoost"));

		slots[1].Press();
		Assert.Equal("17", ShopScene.TextOf(Popup(), "button_buy/price"));

		// Buying from the description adds a second hammer to the slot's BaseBoost and destroys
		// the description object.
		BoostDescription about = new GameObject("BoostDescription").AddComponent<BoostDescription>();
		about.boost = slots[0].GetComponent<BaseBoost>();
		about.Name_Boost = "Magic Hammer";
		ShopScene.Text(about.gameObject, "Text_name");
		ShopScene.Button(about.gameObject, "btn_buy");
		EngineHost.Frame();
		Assert.Equal("Magic Hammer", ShopScene.TextOf(about.gameObject, "Text_name"));
		ShopScene.Press(about.gameObject, "btn_buy");
		EngineHost.Frame();
		Assert.Equal(2, slots[0].GetComponent<BaseBoost>().Count);
		Assert.True(about == null);
	}
}
