/*
 * Follows one sale from start to end. The shop's start-up dialogs fetch the offers, SaleController
 * exposes sale "3", the sale panel counts down, and the gems window shows the sale price and an
 * icon on that pack. When the timer runs out, the panel hides, the timer texts are removed, the
 * controller instance goes away and the pack shows its normal price again. Setting Timer directly
 * shortens the countdown so the test needs only tens of frames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SaleTests
{
	[Fact]
	public void OffersFromTheServerCountDownThroughALaterSaveShowSalePricesAndHideWhenOver()
	{
		GameWorld.Fresh();
		ShopScene.LoadShop();
		Data.Instance.saveNowToServer = false;
		Data.Instance.levelsData.firstNowUnlockedLevel = -1;
		// The last shop load day is set to today, counted as days since DateTime.MinValue.
		Data.Instance.lastDayLoadedShop = (DateTime.Today - DateTime.MinValue).Days;
		Data.Instance.firstShowNews = true;
		Data.Instance.profileData.facebookInviteCounter = 1;
		Data.Instance.profileData.shopOffersData = new List<Dictionary<string, object>>();
		GameObject gui = ShopScene.Gui();
		GameWorld.Child(gui, "interfaceButtons");
		gui.GetComponent<InitDialogsController>().enabled = true;
		new GameObject("SaleController").AddComponent<SaleController>();
		GameObject panel = new GameObject("salePanel");
		panel.AddComponent<Renderer>();
		panel.AddComponent<BoxCollider>();
		panel.AddComponent<SaleTimerViewer>();
		ShopScene.Text(panel, "saleTime");

		// RunUntil waits up to 30 frames for sale "3" to exist and returns whether it appeared;
		// the 40 frames after that let the panel show 23:59:59.
		Assert.True(EngineHost.RunUntil(delegate { return SaleController.Instance != null && SaleController.Instance.GetSale("3") != null; }, 30));
		EngineHost.RunFrames(40);
		Assert.Equal("23:59:59", ShopScene.TextOf(panel, "saleTime"));
		Assert.True(panel.renderer.enabled);

		// The scene loaded again brings a second controller, which goes and leaves the first one.
		SaleController sale = SaleController.Instance;
		new GameObject("SaleController").AddComponent<SaleController>();
		EngineHost.RunFrames(2);
		Assert.Same(sale, SaleController.Instance);

		// A later profile save (as after a purchase) ends the chain again and leaves the sale running.
		SaleController.Instance.GetSale("3").Timer = 70;
		// With the timer set to 70, a profile save and five frames leave it between 69 and 70, so
		// the save does not reset the countdown.
		gui.GetComponent<InitDialogsController>().SaveProfileToServer(false);
		EngineHost.RunFrames(5);
		Assert.InRange(SaleController.Instance.GetSale("3").Timer, 69f, 70f);

		ShopScene.AddGemsPrefabs();
		GameObject window = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/interface_elements/AddGemsWindow")) as GameObject;
		EngineHost.RunFrames(2);
		// The third line belongs to pack "3", the one on sale.
		AddGemsLineController line = ShopScene.GemLines()[2];
		Assert.Equal("$" + ProfileData.price_items_names[SaleController.Instance.GetSale("3").IDPrice], ShopScene.TextOf(line.gameObject, "price"));
		Assert.True(line.transform.Find("saleIcon").renderer.enabled);
		Assert.EndsWith(" left", ShopScene.TextOf(window, "saleTimer"));

		// With 1 second left, 40 frames are enough for the sale to end.
		SaleController.Instance.GetSale("3").Timer = 1;
		EngineHost.RunFrames(40);

		Assert.False(panel.renderer.enabled);
		Assert.False(panel.GetComponent<BoxCollider>().enabled);
		Assert.Null(panel.transform.Find("saleTime"));
		Assert.Null(window.transform.Find("saleTimer"));
		Assert.True(SaleController.Instance == null);
		line = ShopScene.GemLines()[2];
		// Once the sale is over, the price comes back from row 3's price_id.
		Assert.Equal("$" + ProfileData.price_items_names[ShopScene.Row("3")["price_id"].ToString()], ShopScene.TextOf(line.gameObject, "price"));
		Assert.False(line.transform.Find("saleIcon").renderer.enabled);
	}
}
