/*
 * Checks gem purchases through the store's gems window and through the not-enough-gems offer that
 * the lives window opens. A purchase is unpaid unless AndroidPurchases2.NextPurchasePaid is set
 * just before the buy press. An unpaid buy leaves the gems as they were; a paid one adds the
 * pack's gems, saves them under profile/gems and sends them to the server. Results are read after
 * a few frames.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PurchaseTests
{
	/// <summary>
	/// Starts a fresh shop with the given gem count, a GUI holding buttonConfig and the gems window
	/// prefabs, then instantiates the window and runs two frames so it builds its lines.
	/// </summary>
	static GameObject OpenGemsWindow(int gems)
	{
		GameWorld.Fresh();
		ShopScene.LoadShop();
		Data.Instance.profileData.gems = gems;
		ShopScene.Button(ShopScene.Gui(), "buttonConfig");
		ShopScene.AddGemsPrefabs();
		GameObject window = Object.Instantiate(Resources.Load("Prefabs/interface_elements/AddGemsWindow")) as GameObject;
		EngineHost.RunFrames(2);
		return window;
	}

	[Fact]
	public void UnpaidGemPackCreditsNothingAndShowsTheProblem()
	{
		GameObject window = OpenGemsWindow(7);
		List<AddGemsLineController> lines = ShopScene.GemLines();
		// The four lines follow the pack rows in order; the second line's price name is looked up
		// in price_items_names by row 2's price_id.
		Assert.Equal(new string[] { "40", "110", "240", "1300" }, lines.ConvertAll(delegate(AddGemsLineController l) { return ShopScene.TextOf(l.gameObject, "countGems"); }).ToArray());
		Assert.Equal("$" + ProfileData.price_items_names[ShopScene.Row("2")["price_id"].ToString()], ShopScene.TextOf(lines[1].gameObject, "price"));
		Assert.Equal(0, lines[0].offer_value);
		Assert.Equal(8, lines[1].offer_value);
		Assert.True(lines[1].transform.Find("save_comment").renderer.enabled);
		Assert.True(lines[3].transform.Find("best_deal").renderer.enabled);

		ShopScene.Press(lines[1].gameObject, "button_buy");
		EngineHost.RunFrames(3);

		Assert.Equal(7, Data.Instance.profileData.gems);
		Assert.True(window.transform.Find("image_problem").renderer.enabled);
		Assert.False(window.transform.Find("image_success").renderer.enabled);
		// After the failed buy the lines are gone and the problem image is shown instead of the
		// success image.
		Assert.Empty(ShopScene.GemLines());
	}

	[Fact]
	public void PaidGemPackCreditsItsGemsSavesAndSendsTheProfile()
	{
		GameObject window = OpenGemsWindow(7);

		AndroidPurchases2.NextPurchasePaid = true;
		ShopScene.Press(ShopScene.GemLines()[1].gameObject, "button_buy");
		EngineHost.RunFrames(3);

		// Pack 2 holds 110 gems, so 7 + 110 = 117 shows in the profile, in its saved value and in
		// the server copy.
		Assert.Equal(117, Data.Instance.profileData.gems);
		Assert.Equal("117", PlayerPrefsDict.GetValue("profile", "gems"));
		Assert.Equal("117", ShopScene.ServerGems());
		Assert.True(window.transform.Find("image_success").renderer.enabled);
		Assert.True(GameObject.Find("buttonConfig").GetComponent<tk2dButton>().enabled);
	}

	static NotEnoughGemsWindowController AskLivesForGems()
	{
		GameObject lives = (Object.FindObjectOfType(typeof(GetMoreLiveWindowController)) as GetMoreLiveWindowController).gameObject;
		EngineHost.Frame();
		ShopScene.Press(lives, "buy_button");
		EngineHost.Frame();
		return Object.FindObjectOfType(typeof(NotEnoughGemsWindowController)) as NotEnoughGemsWindowController;
	}

	[Fact]
	public void NotEnoughGemsForLivesOffersThePickedPackAndBuysIt()
	{
		GameWorld.Fresh();
		ShopScene.LoadShop();
		Data.Instance.profileData.gems = 10;
		Data.Instance.profileData.lives = 2;
		ShopScene.Gui();
		ShopScene.NotEnoughGemsPrefab();
		ShopScene.GetMoreLivePrefab();
		Object.Instantiate(Resources.Load("Prefabs/interface_elements/GetMoreLiveWindow"));

		NotEnoughGemsWindowController offer = AskLivesForGems();
		// With 10 gems the offer is the first pack, 40 gems, priced by row 1's price_id.
		Assert.Equal("40", ShopScene.TextOf(offer.gameObject, "text_gems"));
		Assert.Equal(ShopScene.Row("1")["price_id"].ToString(), offer.gems_price_id);
		ShopScene.Press(offer.gameObject, "button_buy");
		EngineHost.RunFrames(3);
		// The offer window is destroyed even though the purchase failed, and the gems stay at 10.
		Assert.True(offer == null);
		Assert.Equal(10, Data.Instance.profileData.gems);

		offer = AskLivesForGems();
		AndroidPurchases2.NextPurchasePaid = true;
		ShopScene.Press(offer.gameObject, "button_buy");
		EngineHost.RunFrames(3);

		// The paid second attempt adds 40 to 10, giving 50, and the lives window stays open.
		Assert.Equal(50, Data.Instance.profileData.gems);
		Assert.Equal("50", ShopScene.ServerGems());
		Assert.True(offer == null);
		Assert.NotNull(Object.FindObjectOfType(typeof(GetMoreLiveWindowController)));
	}
}
