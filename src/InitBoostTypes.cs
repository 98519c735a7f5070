/*
 * Enriches shop rows of type "deals" in place from the boostTypes table set in the inspector. A
 * matching name adds boost_type and boost_sprite, and price_id is split on commas into price_map
 * and price_game. Code that reads these keys needs Init to have run on the same rows first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class InitBoostTypes : MonoBehaviour 
{
    [Serializable]
    public class BoostNameAndType
    {
        public BoostType type;
        public string name;
        public string sprite;
    }

    public BoostNameAndType[] boostTypes;

    public void Init(List<Dictionary<string, object>> shopData)
    {
        if (shopData == null || boostTypes == null || boostTypes.Length == 0)
        {
            Debug.Log("InitBoostTypes Init shopData == null || boostTypes == null || boostTypes.Length == 0");
            return;
        }

        foreach(Dictionary<string, object> item in shopData)
        {
            if (item["type"].ToString() != "deals")
                continue;

            string name = item["name"].ToString();
            for(int i = 0; i < boostTypes.Length; i++)
            {
                // The loop does not stop at a match, so when several table entries share a name
                // the last one wins.
                if (boostTypes[i].name == name)
                {
                    item["boost_type"] = boostTypes[i].type;
                    item["boost_sprite"] = boostTypes[i].sprite;
                }
            }

            // Example: "10,15" gives price_map "10" and price_game "15". A price_id without a
            // comma makes priceAll[1] throw.
            string price_id = item["price_id"].ToString();
            string[] priceAll = price_id.Split(new char[] { ',' });
            item["price_map"] = priceAll[0];
            item["price_game"] = priceAll[1];
        }
    }
}
