/*
 * Drives one store row. SetData reads an item dictionary, settles its price, locks the row behind
 * a level and shows the flag labels. Start then fills the name and price text and hooks up the buy
 * button. A press starts a StorePurchase, sends its status to the store window's tab controller
 * and buys the stored item. SetData needs to run before Start so the text reflects the item.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreItemController : MonoBehaviour {

public string ItemName;
public float ItemPrice;
private string ItemType = string.Empty;
private Dictionary<string, object> Item;

private Transform Store;

	// Use this for initialization
	void Start () {
		transform.Find("BuyButton").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
		transform.Find("Text").GetComponent<tk2dTextMesh>().text = ItemName;
		transform.Find("Text").GetComponent<tk2dTextMesh>().Commit();
		// Only "gems" items show as money, e.g. "$5"; every other type, including the empty
		// default before SetData, shows "5 gems".
		transform.Find("Price").GetComponent<tk2dTextMesh>().text = ItemType == "gems" ? "$" + ItemPrice : ItemPrice + " gems";
		transform.Find("Price").GetComponent<tk2dTextMesh>().Commit();

		// Kept so the buy handler can pass purchase status to this window's StoreTabsController.
		Store = Camera.main.transform.Find("GuiCamera/storeWindow");
	}

	public void SetData(Dictionary<string, object> item) {
		if (item == null) return;
		
		Item = item;
		ItemName = item["name"].ToString();
		ItemPrice = 0;
		// Price stays 0 when price_id is not in the lookup table.
		if (ProfileData.price_items_names.ContainsKey(item["price_id"].ToString())) {
			ItemPrice = ProfileData.price_items_names[item["price_id"].ToString()];
		}
		// "coins" (lives) rows cost price_id gems, "deals" rows their map price in gems.
		if (item["type"].ToString() == "coins") ItemPrice = float.Parse(item["price_id"].ToString());
		if (item["type"].ToString() == "deals") ItemPrice = float.Parse(item["price_map"].ToString());

		// Converts to a zero-based index: a raw 0 becomes -1 and leaves the row unlocked; a raw 3
		// checks levels[2] and locks if that entry is missing or its third value is 0.
		int unlock_level = int.Parse(item["unlock_level"].ToString()) - 1;
		if (unlock_level != -1) {
			if ((Data.Instance.levelsData.levels.Count <= unlock_level) || (Data.Instance.levelsData.levels[unlock_level][2] == 0)) {		
				// item must be locked
				if ((transform.Find("BuyButton").renderer != null)) transform.Find("BuyButton").renderer.enabled = false;
				transform.Find("BuyButton").GetComponent<tk2dButton>().enabled = false;
				transform.Find("BuyButton").GetComponent<BoxCollider>().enabled = false;
				transform.Find("Text").renderer.enabled = false;
				transform.Find("Price").renderer.enabled = false;
				transform.Find("locked_text").GetComponent<tk2dTextMesh>().text = "Unlocked in " + (unlock_level + 1).ToString() + " level";
				transform.Find("locked_text").GetComponent<tk2dTextMesh>().ForceBuild();
			} else {
				transform.Find("locked_text").renderer.enabled = false;
			}
		} else {
			transform.Find("locked_text").renderer.enabled = false;
		}

		bool most_popular = item["flag_most_popular"].ToString() == "1"; 
		bool best_value = item["flag_best_value"].ToString() == "1"; 
		
		transform.FindChild("most_popular_text").renderer.enabled = most_popular;
		transform.FindChild("best_value_text").renderer.enabled = best_value;
	
		ItemType = item["type"].ToString();
		// Compared in lower case, so "Free" also hides the price.
		if (ItemType.ToLower() == "free") transform.Find("Price").renderer.enabled = false;
	}

	void HandleButtonPressedEvent (tk2dButton source)
	{
		Debug.Log("Buy " + ItemName + " for " + ItemPrice);
		StorePurchase purchase = THHelper.StartNetworkInteraction(typeof(StorePurchase).Name) as StorePurchase;
		// Store is set in Start, so this handler relies on Start having run.
		purchase.Status += Store.GetComponent<StoreTabsController>().HandlePurchaseEvent;
		purchase.Buy(Item);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
