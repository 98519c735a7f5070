/*
 * Builds one row of a gem-purchase list. Start places the row vertically by its index, fills the
 * amount, price and optional comment from itemInfo, and subscribes the buy button. Every field is
 * read only in Start, so each must be set before that first frame. An active currentSale swaps in
 * its own price key and shows the sale icon.
 */
using UnityEngine;
using Core;
using Core.Render;
using Core.Helpers;
using Core.Parsing;
using System.Collections.Generic;

public class AddGemsLineController : MonoBehaviour {
    // номер строки
    public int index;

    public int total_count;

    public Dictionary<string, object> itemInfo;

    public int offer_value;

    public bool best_deal;

    /// <summary>
    /// Base y for each of eight rows, 82 units apart. An index outside 0 to 7 keeps the prefab's
    /// own y.
    /// </summary>
    private float[] pos_y = new float[]{235, 153, 71, -11, -93, -175, -257, -339};

    [HideInInspector]
    public InfoSale currentSale;

    // Use this for initialization
	void Start () {
        Transform saleIcon = transform.Find("saleIcon");

        Vector3 pos = transform.localPosition;

        if (index >= 0 && index < pos_y.Length) {
            pos.y = pos_y[index];
        }

        pos.z = -0.01f;

        // Shorter lists are spread out and pulled down. For example, with total_count 5 and index
        // 2, y is 71 - 2*3*10 = 11, then 11 - (6-5)*40 = -29.
        if (total_count < 8) {
            pos.y -= index * (8-total_count) * 10;

            if (total_count < 6) {
                pos.y -= (6 - total_count) * 40;
            }

        }
        transform.localPosition = pos;

        if (itemInfo != null) {
            GameObjectHelper.SetText(transform.FindChild("countGems"), itemInfo["amount"].ToString());

            transform.FindChild("best_deal").renderer.enabled = best_deal;

            string key = itemInfo["price_id"].ToString();

            if(currentSale != null && currentSale.StatusActive) {
                key = currentSale.IDPrice;
            }

            // When the key has no known price, the label is left empty rather than showing a bare
            // "$".
            string price = string.Empty;
            if (ProfileData.price_items_names.ContainsKey(key)) {
                price = "$" + ProfileData.price_items_names[key].ToString();
            }

            GameObjectHelper.SetText(transform.FindChild("price"), price);
            // save_comment is only ever turned on here; with offer_value zero it keeps the state
            // the prefab gives it.
            if (offer_value != 0) {
                transform.FindChild("save_comment").renderer.enabled = true;

                string comment = itemInfo["description"].ToString();
                GameObjectHelper.SetText(transform.FindChild("save_comment"), comment);
            }
            transform.FindChild("button_buy").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
        }

        if (saleIcon != null) {
            saleIcon.renderer.enabled = currentSale != null && currentSale.StatusActive;
        }
	}

    void HandleButtonPressedEvent (tk2dButton source) {
    }

    void Update () {
    }
}
