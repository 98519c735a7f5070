using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Buys the chosen shop row as the game's own windows do: a "gems" row through billing, a "coins"
/// (lives) or "deals" (boost) row for gems. Reports the item as bought, or an empty array when
/// nothing was, then destroys itself.
/// </summary>
[RequireComponent(typeof(BuyController))]
public class StorePurchase : MonoBehaviour
{
    Dictionary<string, object> ItemToBuy;

    public delegate void PurchaseStatus(KeyValuePair<string, int>[] result);

    public event PurchaseStatus Status;

    public void Buy(Dictionary<string, object> item)
    {
        ItemToBuy = item;
        string type = item["type"].ToString();
        if (type == "gems")
        {
            // As AddGemsWindowController: billing answers OnBuy later.
            GetComponent<BuyController>().Buy(item["price_id"].ToString(), 1, OnBuy);
            return;
        }
        // Lives cost price_id gems, a boost its map price (InitBoostTypes).
        int price = int.Parse(item[type == "deals" ? "price_map" : "price_id"].ToString());
        if (price > Data.Instance.profileData.gems)
        {
            // As MapBoostInfo: the shortfall picks the gem pack offered.
            NotEnoughGemsWindowController gemsWindow = (Instantiate(Resources.Load("Prefabs/interface_elements/NotEnoughGemsWindow")) as GameObject).GetComponent<NotEnoughGemsWindowController>();
            THHelper.GetOptimalGemsPacket(Data.Instance.profileData.shopData, price - Data.Instance.profileData.gems, out gemsWindow.gems_price_id, out gemsWindow.gems_count, out gemsWindow.gems_price);
            OnBuy(null, 0, false);
            return;
        }
        if (type == "coins")
            Data.Instance.profileData.IncLives(int.Parse(item["amount"].ToString()));
        else
        {
            // One more of the boost in LevelsData, counted as BoostInitializer.AddBoost does.
            LevelsData.Boost_Data owned = Data.Instance.levelsData.boost.Find(delegate(LevelsData.Boost_Data b) { return b.type == (BoostType)item["boost_type"]; });
            if (owned != null) owned.Count++;
            else Data.Instance.levelsData.boost.Add(new LevelsData.Boost_Data((BoostType)item["boost_type"], 1));
        }
        // Buy takes the gems and saves the lives or boost with them.
        Data.Instance.profileData.Buy(price, 0);
        OnBuy(null, 1, true);
    }

    void OnBuy(string id, int count, bool success)
    {
        KeyValuePair<string, int>[] items = new KeyValuePair<string, int>[success ? 1 : 0];
        if (success)
        {
            // A paid gem pack credits its amount, as AddGemsWindowController.OnBuy does.
            if (ItemToBuy["type"].ToString() == "gems")
                Data.Instance.profileData.Buy(-int.Parse(ItemToBuy["amount"].ToString()), 0);
            items[0] = new KeyValuePair<string, int>(ItemToBuy["name"].ToString(), 1);
            GameObject.Find("GuiCamera").GetComponent<InitDialogsController>().SaveProfileToServer(false);
            if (GameObject.Find("topPanel") != null) GameObject.Find("topPanel").GetComponent<TopPanelController>().UpdateInfo();
        }

        Status(items);

        DestroyObject(gameObject);
    }
}
