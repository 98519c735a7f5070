/*
 * Shows a gem shop window built from the profile's shop data and reports the result of a purchase
 * to listeners. On Start it blocks map control and the slot machine buttons, moves under the GUI
 * camera, builds one line per "gems" item sorted by amount, and hooks the exit and back buttons. A
 * line's buy button removes all lines, shows a processing image and hands the price id to
 * BuyController.Buy with OnBuy as callback. OnBuy shows a success or problem image; on success it
 * updates and saves the profile. Sale timer events drive a countdown label and, at zero, a rebuild
 * of the list without sale data.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts;
using System;

[RequireComponent(typeof(BuyController))]
public class AddGemsWindowController : MonoBehaviour
{
	public delegate void OnBuyEvent_(string id, int count, bool success);
	public delegate void OnCloseWindowEvent(GameObject go);

	private string item_id = string.Empty;
	/// <summary>
	/// Last whole-second value from the sale timer, so the label is only rewritten when the second
	/// changes.
	/// </summary>
	private int saleOldTime = 0;

	/// <summary>
	/// 0 while the list is shown, 1 once a buy button is pressed; the sale-timer handler rebuilds
	/// the list only in state 0, so lines do not reappear over the processing or result images.
	/// </summary>
	private int state = 0;
	private float timer = 0;
	private int amount = 0;

	/// <summary>
	/// Lines made by UpdatePriceList, which ClearPriceList unhooks and destroys.
	/// </summary>
	private List<AddGemsLineController> gemLines = new List<AddGemsLineController>();

	public OnCloseWindowEvent OnCloseWindow;

	public OnBuyEvent_ OnBuyEvent;

	void Start()
	{
		THHelper.EnableMapControl(false);

		GameAudio.Play("popup");

		GameObject guiCamera = GameObject.Find("GuiCamera");
		if (guiCamera != null)
		{
			transform.parent = guiCamera.transform;
			// Centres the window on the camera while keeping its own z, so its depth order is
			// unchanged.
			transform.localPosition = new Vector3(0, 0, transform.localPosition.z);
		}


		UpdatePriceList();

		Transform exitButton = transform.FindChild("buttons/exit_button");
		if (exitButton != null)
		{
			exitButton.GetComponent<tk2dButton>().ButtonPressedEvent += OnCloseButtonPressed;
		}

		Transform backButton = transform.FindChild("buttons/back_button");
		if (backButton != null)
		{
			backButton.GetComponent<tk2dButton>().ButtonPressedEvent += OnCloseButtonPressed;
		}
		// Slot machine buttons stay disabled while the window is open; they are re-enabled on
		// close or after a successful purchase.
		if (Camera.main.GetComponent<SlotMachineController>())
			Camera.main.GetComponent<SlotMachineController>().OnEnableButtons(false);

		// Removed in OnDestroy, so a destroyed window receives no more timer events.
		EventManager.ListenEvent("OnChangeTimerSale", OnChangeSaleTimer);
	}

	void OnChangeSaleTimer(object obj)
	{
		// The event carries a boxed float, which must be unboxed as float before truncating;
		// 3725.7 becomes 3725.
		int secondsLeft = (int)(float)obj;
		if (saleOldTime != secondsLeft)
		{
			Debug.Log("OnChangeSaleTimer :" + (float)obj);
			// At zero the timer label is removed and the list is rebuilt, unless a purchase has
			// removed it. The old lines are cleared, dropping their sale references, before the
			// SaleController object is destroyed.
			if (secondsLeft <= 0)
			{
				DestroyObject(transform.FindChild("saleTimer").gameObject);
				ClearPriceList();
				DestroyObject(SaleController.Instance.gameObject);
				if (state == 0) UpdatePriceList();
			}
			else
			{
				// Example: 3725 seconds gives "01:02:05 left".
				var time = TimeSpan.FromSeconds(secondsLeft);
				string timeText = string.Format("{0:00}", time.Hours) + ":" + string.Format("{0:00}", time.Minutes) + ":" +
					string.Format("{0:00}", time.Seconds) +  " left";
				Core.Helpers.GameObjectHelper.SetText(transform.FindChild("saleTimer"), timeText);
			}

		}
		saleOldTime = secondsLeft;
	}

	void OnDestroy()
	{
		EventManager.UnlistenEvent("OnChangeTimerSale", OnChangeSaleTimer);
	}

	private void OnCloseButtonPressed(tk2dButton source)
	{
		GameAudio.Play("SmallButtonClick");

		THHelper.EnableMapControl(true);

		if (Camera.main.GetComponent<SlotMachineController>())
			Camera.main.GetComponent<SlotMachineController>().OnEnableButtons(true);

		if (OnCloseWindow != null)
			OnCloseWindow(gameObject);

		// Listeners are notified before Destroy, so they still get a live object.
		Destroy(gameObject);
	}

	private void OnBuyButtonPressed(tk2dButton source)
	{
		GameAudio.Play("SmallButtonClick");

		// The line controller sits on the buy button's parent; id and amount are kept in fields
		// because OnBuy uses amount later.
		item_id = source.transform.parent.GetComponent<AddGemsLineController>().itemInfo["id"].ToString();
		amount = int.Parse(source.transform.parent.GetComponent<AddGemsLineController>().itemInfo["amount"].ToString());

		Debug.Log("AddGemsLineController HandleButtonPressedEvent id: " + item_id + ", amount: " + amount);

		// Blocks the sale-timer rebuild while the purchase is pending.
		state = 1;
		timer = Time.time;

		transform.FindChild("gems_images").renderer.enabled = false;
		transform.FindChild("image_processing").renderer.enabled = true;

		// Lines are found by tag rather than through gemLines; gemLines is emptied afterwards, so
		// a later ClearPriceList has nothing to unhook.
		GameObject[] gemLineObjects = GameObject.FindGameObjectsWithTag("AddGemsLine");
		for (int i = 0; i < gemLineObjects.Length; i++)
			Destroy(gemLineObjects[i]);
		gemLines.Clear();

		// Unity delays Destroy until the end of the frame, so the pressed line's components can
		// still be read here.
		var sale = source.transform.parent.GetComponent<AddGemsLineController>().currentSale;

		Dictionary<string, object> itemInfo = source.transform.parent.GetComponent<AddGemsLineController>().itemInfo;
		// Without a price_id, neither BuyController.Buy nor OnBuy is called.
		if (itemInfo != null && itemInfo.ContainsKey("price_id"))
		{
			if (GetComponent<BuyController>() != null)
			{
				string priceId = itemInfo["price_id"].ToString();
				// An active sale replaces the item's own price id with the sale's.
				if (sale != null && sale.StatusActive)
				{
					priceId = sale.IDPrice;
				}
				GetComponent<BuyController>().Buy(priceId, 1, OnBuy);
			}
			else
				OnBuy(item_id, amount, false);
		}
	}

	/// <summary>
	/// Called by BuyController with the result. The back button's renderer, button and collider are
	/// all enabled for either outcome so the window can be closed. On success the window raises
	/// OnCloseWindow but does not destroy itself.
	/// </summary>
	public void OnBuy(string id, int count, bool success)
	{
		if (OnBuyEvent != null)
			OnBuyEvent(id, count, success);

		transform.FindChild("image_processing").renderer.enabled = false;

		transform.FindChild("buttons/back_button").renderer.enabled = true;
		transform.FindChild("buttons/back_button").GetComponent<tk2dButton>().enabled = true;
		transform.FindChild("buttons/back_button").GetComponent<BoxCollider>().enabled = true;

		if (!success)
		{
			transform.FindChild("image_problem").renderer.enabled = true;
		}
		else
		{
			transform.FindChild("image_success").renderer.enabled = true;

			if (GetComponent<IAPStatisticController>() != null)
			{
				IAPStatistics.Reset();         
				// Uses the amount field set when the buy button was pressed, not the count
				// argument.
				IAPStatistics.buyGems = amount;
				GetComponent<IAPStatisticController>().SetupParamsAndSend();
			}

			// The profile is charged the negated gem amount with zero for the second value.
			Data.Instance.profileData.Buy(-amount, 0);

			if (GameObject.Find("GuiCamera"))
				GameObject.Find("GuiCamera").GetComponent<InitDialogsController>().SaveProfileToServer(false);

			THHelper.EnableMapControl(true);

			if (Camera.main.GetComponent<SlotMachineController>())
				Camera.main.GetComponent<SlotMachineController>().OnEnableButtons(true);

			if (GameObject.Find("topPanel") != null)
				GameObject.Find("topPanel").GetComponent<TopPanelController>().UpdateInfo();

			if (OnCloseWindow != null)
				OnCloseWindow(gameObject);
		}
	}

	private void UpdatePriceList()
	{
		float first_price = 0;
		int offer_value = 0;
		int prefeb_index = 0;

		List<Dictionary<string, object>> shopDataItems = Data.Instance.profileData.shopData;
		List<Dictionary<string, object>> gemsList = new List<Dictionary<string, object>>();
		for (int i = 0, iMax = shopDataItems.Count; i < iMax; ++i)
		{
			Dictionary<string, object> item = shopDataItems[i];
			string type = item["type"].ToString();

			switch (type)
			{
				case "gems":
					gemsList.Add(item);
					break;
			}
		}

		// sort items by amount of purchase
		List <Dictionary<string, object>> sortedGems = new List<Dictionary<string, object>>();
		// Selection sort: each pass moves the smallest remaining amount to sortedGems, and the
		// earliest entry wins ties. Amounts 500, 100, 1200 become 100, 500, 1200.
		for (int i = 0, iMax = gemsList.Count; i < iMax; i++)
		{
			int minAmount = 999999999;
			int index = -1;
			for (int j = 0; j < gemsList.Count; j++)
			{
				int currAmount = int.Parse(gemsList[j]["amount"].ToString());
				// Checking index == -1 makes the first candidate win, whatever the starting
				// minAmount.
				if ((index == -1) || (currAmount < minAmount))
				{
					index = j;
					minAmount = currAmount;
				}
			}

			if (index != -1)
			{       
				Dictionary<string, object> item = gemsList[index];

				if(item["description"] == null)
				{
					item["description"] = string.Empty;
				}

				sortedGems.Add(gemsList[index]);
				gemsList.Remove(gemsList[index]);
			}
		}

		for (int i = 0; i < sortedGems.Count; i++)
		{
			int amount = 0;
			int.TryParse(sortedGems[i]["amount"].ToString(), out amount);

			string price_id = sortedGems[i]["price_id"].ToString();
			// A pack is marked best value only when its flag text equals "1".
			bool deal  = sortedGems[i]["flag_best_value"].ToString().ToLower() =="1";

			// first_price is the per-gem price of the first pack read, which is the smallest after
			// sorting. Each later pack gets the percentage it saves per gem. Example: 100 gems at
			// 0.99 and 500 at 3.99 give 0.0099 and 0.00798 per gem, ratio 80.6, so offer_value is
			// (int)19.39 = 19. The first pack gets 0.
			if (first_price == 0)
			{
				float.TryParse(ProfileData.price_items_names[price_id].ToString(), out first_price);

				first_price /= amount;
			}
			else
			{
				float price = 0;
				float.TryParse(ProfileData.price_items_names[price_id].ToString(), out price);

				price /= amount;

				offer_value = (int)(100 - (price / first_price) * 100);
			}
						
			GameObject go = Instantiate(Resources.Load("Prefabs/interface_elements/AddGemsLine")) as GameObject;
			if (go != null)
			{
				gemLines.Add(go.GetComponent<AddGemsLineController>());

				go.transform.parent = transform;

				go.GetComponent<AddGemsLineController>().itemInfo = sortedGems[i];
				// Counts only lines that were actually created, so the indices stay contiguous.
				go.GetComponent<AddGemsLineController>().index = prefeb_index;
				go.GetComponent<AddGemsLineController>().total_count = sortedGems.Count;
				go.GetComponent<AddGemsLineController>().offer_value = offer_value;
				go.GetComponent<AddGemsLineController>().best_deal = deal;

				string id = (sortedGems[i].ContainsKey("id") ? sortedGems[i]["id"] : string.Empty) as string;

				// A sale is attached only when the item has an id and a SaleController instance
				// exists.
				if(id != string.Empty && SaleController.Instance != null)
				{
					go.GetComponent<AddGemsLineController>().currentSale = SaleController.Instance.GetSale(id);
				}

				go.transform.FindChild("button_buy").GetComponent<tk2dButton>().ButtonPressedEvent +=
					OnBuyButtonPressed;


				prefeb_index++;
			}

		}
	}

	/// <summary>
	/// Unhooks each line's buy button and drops its sale reference before destroying it, then
	/// empties the list.
	/// </summary>
	private void ClearPriceList()
	{
		foreach(AddGemsLineController line in gemLines)
		{
			line.transform.FindChild("button_buy").GetComponent<tk2dButton>().ButtonPressedEvent -= OnBuyButtonPressed;
			line.currentSale = null;
			DestroyObject(line.gameObject);
		}

		gemLines.Clear();

	}
}
