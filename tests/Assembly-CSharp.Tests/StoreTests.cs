using UnityEngine;
using Xunit;

public class StoreTests
{
	[Fact]
	public void ShopRowsFillTabsLockedByStarsSwitchAndScroll()
	{
		GameWorld.Fresh();
		foreach (int[] level in Data.Instance.levelsData.levels)
		{
			level[2] = 0;
		}
		Data.Instance.levelsData.levels[6][2] = 3;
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

		Assert.True(EngineHost.RunUntil(delegate { return items.transform.Find("Gems").childCount == 4; }, 10));
		EngineHost.Frame();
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
}
