using UnityEngine;
using Xunit;

public class StoreTests
{
	/// <summary>The Item prefab and the map's storeWindow under GuiCamera with its tabs, levels up to 7 with stars.</summary>
	static GameObject Store()
	{
		GameWorld.Fresh();
		foreach (int[] level in Data.Instance.levelsData.levels)
		{
			level[2] = 0;
		}
		Data.Instance.levelsData.levels[6][2] = 3;
		ShopScene.NameDeals();
		GameObject item = EngineHost.CreatePrefab("Prefabs/interface_elements/Item");
		item.AddComponent<StoreItemController>();
		item.AddComponent<tk2dClippedSprite>();
		ShopScene.Button(item, "BuyButton");
		foreach (string name in new string[] { "Text", "Price", "locked_text", "most_popular_text", "best_value_text" })
		{
			ShopScene.Text(item, name).gameObject.AddComponent<Renderer>();
		}
		GameWorld.Child(item, "Icon").AddComponent<tk2dClippedSprite>();
		GameObject store = GameWorld.Child(ShopScene.Gui(), "storeWindow");
		store.AddComponent<HTTPRequest>();
		store.AddComponent<StoreTabsController>();
		GameObject buttons = GameWorld.Child(store, "Buttons");
		GameObject items = GameWorld.Child(store, "Items");
		foreach (string tab in new string[] { "Gems", "Coins", "Deals" })
		{
			ShopScene.Button(buttons, tab);
			GameWorld.Child(items, tab);
		}
		ShopScene.Button(store, "ScrollArea");
		Assert.True(EngineHost.RunUntil(delegate { return store.transform.Find("Items/Gems").childCount == 4; }, 10));
		EngineHost.Frame();
		return store;
	}

	[Fact]
	public void ShopRowsFillTabsLockedByStarsSwitchAndScroll()
	{
		GameObject store = Store();
		GameObject items = store.transform.Find("Items").gameObject;
		Assert.Equal("40 gems", ShopScene.TextOf(items, "Gems/Item(Clone)/Text"));
		Assert.Equal("gems_act", store.transform.Find("Buttons/Gems").GetComponent<tk2dSprite>().spriteName);
		Assert.False(items.transform.Find("Deals").gameObject.activeSelf);

		ShopScene.Press(store, "Buttons/Deals");
		EngineHost.Frame();
		Transform deals = items.transform.Find("Deals");
		Assert.Equal(0, items.transform.Find("Gems").childCount);
		Assert.False(items.transform.Find("Gems").gameObject.activeSelf);
		Assert.Equal(6, deals.childCount);
		Assert.True(deals.GetChild(0).Find("BuyButton").GetComponent<tk2dButton>().enabled);
		Assert.False(deals.GetChild(0).Find("locked_text").renderer.enabled);
		Assert.False(deals.GetChild(1).Find("BuyButton").GetComponent<tk2dButton>().enabled);
		Assert.Equal("Unlocked in 12 level", deals.GetChild(1).Find("locked_text").GetComponent<tk2dTextMesh>().text);

		ShopScene.Press(store, "ScrollArea");
		EngineHost.SetTouches(new Touch(0, new Vector2(300, 300), TouchPhase.Began));
		EngineHost.Frame();
		EngineHost.SetTouches(new Touch(0, new Vector2(300, 400), TouchPhase.Moved));
		EngineHost.Frame();

		Assert.Equal(415f, deals.localPosition.y);
		Assert.True(deals.GetChild(0).Find("Text").renderer.enabled);
		Assert.False(deals.GetChild(5).Find("Text").renderer.enabled);
	}

	[Fact]
	public void BuyTakesGemsForABoostOrLivesOffersAPackWhenShortAndCreditsAPaidGemPack()
	{
		GameObject store = Store();
		ShopScene.LoadShop();
		ShopScene.NotEnoughGemsPrefab();
		EngineHost.CreatePrefab("Prefabs/interface_elements/NetworkInteraction");
		Data.Instance.profileData.gems = 0;
		Data.Instance.levelsData.boost.Clear();
		ShopScene.Press(store, "Buttons/Deals");
		EngineHost.Frame();
		Assert.Equal("15 gems", ShopScene.TextOf(store, "Items/Deals/Item(Clone)/Price"));
		ShopScene.Press(store, "Items/Deals/Item(Clone)/BuyButton");
		Assert.NotNull(Object.FindObjectOfType(typeof(NotEnoughGemsWindowController)));

		ShopScene.Press(store, "Buttons/Gems");
		EngineHost.Frame();
		AndroidPurchases2.NextPurchasePaid = true;
		ShopScene.Press(store, "Items/Gems/Item(Clone)/BuyButton");
		EngineHost.RunFrames(2);
		Assert.Equal(40, Data.Instance.profileData.gems);

		ShopScene.Press(store, "Buttons/Deals");
		EngineHost.Frame();
		ShopScene.Press(store, "Items/Deals/Item(Clone)/BuyButton");
		Assert.Equal(25, Data.Instance.profileData.gems);
		Assert.Equal("{" + (int)BoostType.Magic_Hammer + "_1}", PlayerPrefsDict.GetValue("levels", "boosts"));
		Assert.Equal("25", ShopScene.ServerGems());

		ShopScene.Press(store, "Buttons/Coins");
		EngineHost.Frame();
		Data.Instance.profileData.lives = 1;
		Assert.Equal("6 gems", ShopScene.TextOf(store, "Items/Coins/Item(Clone)/Price"));
		ShopScene.Press(store, "Items/Coins/Item(Clone)/BuyButton");
		Assert.Equal(19, Data.Instance.profileData.gems);
		Assert.Equal(2, Data.Instance.profileData.lives);
	}
}
