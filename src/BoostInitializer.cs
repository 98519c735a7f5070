/*
 * Fills a row of boost buttons with the "deals" shop entries unlocked at the current level, shows
 * how many of each boost the player owns, and handles buying, using and cancelling boosts. Start
 * filters the shop data and enables one button per kept entry, in order. When a BoostManager is
 * assigned, Start hands it the buttons and entries. boostsDataFinal is shared by every later
 * handler: a button's position in boosts matches its entry's position in that list. Owned counts
 * live in Data.Instance.levelsData.boost: use decrements them, cancel and purchase increment them,
 * and each change is saved and redrawn through UpdateBoost.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Core.Helpers;
using Assets.Scripts;

public class BoostInitializer : MonoBehaviour 
{
    /// <summary>
    /// Slots in display order. PressBoost reads a slot's position from the last character of its
    /// object name, so a slot whose name ends in digit N is treated as position N-1.
    /// </summary>
    public tk2dButton[] boosts;
    /// <summary>
    /// When set, the component works inside a level (game prices, use and cancel callbacks); when
    /// null it works on the map with map prices.
    /// </summary>
    public BoostManager boostManager;
    /// <summary>
    /// The one boost currently in use, set in OnUseBoost and cleared when it completes or is
    /// cancelled.
    /// </summary>
    private BaseBoost nowUseBoost;
    /// <summary>
    /// -1 means Start takes currentLevel + 1; any other value set beforehand is used as is for
    /// unlock filtering and statistics.
    /// </summary>
    public int level = -1;

    /// <summary>
    /// Entries actually bound to slots, in slot order, so index i here belongs to boosts[i].
    /// </summary>
    private List<Dictionary<string, object>> boostsDataFinal;

    void Start()
    {
        // Example: currentLevel 4 gives level 5, so deals with unlock_level up to 5 are kept.
        if (level == -1)
        {
            level = Data.Instance.levelsData.currentLevel + 1;
        }

        List<Dictionary<string, object>> shopData = Data.Instance.profileData.shopData;
        List<Dictionary<string, object>> boostsData = new List<Dictionary<string, object>>();
        foreach(Dictionary<string, object> item in shopData)
        {
            if (item["type"].ToString() != "deals")
                continue;

            int unlock_level = int.Parse(item["unlock_level"].ToString());
            if (unlock_level > level)
                continue;

            boostsData.Add(item);
        }

        // Every slot is first reset to a white sprite, a disabled button and a hidden image; the
        // next loop re-enables only the slots that receive an entry. The press and cancel handlers
        // are attached here.
        for(int i = 0; i < boosts.Length; i++)
        {
            boosts[i].GetComponent<tk2dSprite>().SetSprite("add_boost_white");
            boosts[i].GetComponent<tk2dButton>().enabled = false;
            boosts[i].ButtonPressedEvent += PressBoost;
            if (boosts[i].transform.FindChild("buttonCancel") != null)
            {
                boosts[i].transform.FindChild("buttonCancel").GetComponent<tk2dButton>().ButtonPressedEvent += OnCancelBoost;
            }
            Transform boostImage = boosts[i].transform.FindChild("boostImg");
            if (boostImage != null)
            {
                boostImage.renderer.enabled = false;
            }
        }

        boostsDataFinal = new List<Dictionary<string, object>>();

        int index = 0;
        bool flag = false;
        foreach(Dictionary<string, object> item in boostsData)
        {
            string name = item["name"].ToString();
            // When more deals are unlocked than there are slots, entries named "Big Bomb" are left
            // out. Slots fill in order and the loop stops when all are used, so later entries are
            // dropped. Example: 6 unlocked deals including Big Bomb and 5 slots: Big Bomb is
            // skipped and the other five fill slots 0 to 4.
            if (boostsData.Count > boosts.Length)
            {
                if (name == "Big Bomb")
                {
                    continue;
                }
            }


            boostsDataFinal.Add(item);
            boosts[index].GetComponent<tk2dSprite>().SetSprite("add_boost_green");
            boosts[index].GetComponent<tk2dButton>().enabled = true;
            // Without a boost_sprite key, which InitBoostTypes adds only for matched names, the
            // image gets an empty sprite name.
            string spriteName = string.Empty;
            if (item.ContainsKey("boost_sprite"))
            {
                spriteName = item["boost_sprite"].ToString();
            }
            Transform boostImage = boosts[index].transform.FindChild("boostImg");
            if (boostImage != null)
            {
                boostImage.renderer.enabled = true;
                boostImage.GetComponent<tk2dSprite>().SetSprite(spriteName);
            }
            index++;
            if (index == boosts.Length)
            {
                break;
            }
        }
        // Each bound entry must carry boost_type, which InitBoostTypes adds.
        UpdateAllBoostsInfo();

        if (boostManager != null)
        {
            boostManager.Setup(boosts, boostsDataFinal);
            boostManager.OnUseBoost = OnUseBoost;
            boostManager.OnCompleteBoost = OnCompleteBoost;
        }
    }

    /// <summary>
    /// Refreshes only slots 0 to boostsDataFinal.Count-1; slots without an entry keep the look
    /// Start gave them.
    /// </summary>
    private void UpdateAllBoostsInfo()
    {
        for (int i = 0; i < boosts.Length; i++)
        {
            if (boostsDataFinal.Count > i)
            {
                // boost_type is stored as a BoostType object by InitBoostTypes, so it is cast
                // directly.
                BoostType bt = (BoostType)boostsDataFinal[i]["boost_type"];
                UpdateBoost(i, bt);
            }
        }
    }

    /// <summary>
    /// Wired to the BoostManager. Any boost already in use is cancelled first, which gives its unit
    /// back. Then one unit of this type is taken from the stored counts, the used counter rises,
    /// and the data is saved and redrawn. If no stored entry matches the type, no count changes but
    /// the counter still rises.
    /// </summary>
    void OnUseBoost(BaseBoost boost)
    {
        Debug.Log("OnUseBoost " + boost.name);
        if (nowUseBoost != null && boostManager != null)
        {
            OnCancelBoost(nowUseBoost.GetButton());
        }

        // Shows this boost's cancel button and disables its own button.
        EnableCancelButton(boost, true);

        nowUseBoost = boost;
        for (int i = 0; i < Data.Instance.levelsData.boost.Count; i++)
        {
            if (boost.GetBoostType == Data.Instance.levelsData.boost[i].type)
            {
                Data.Instance.levelsData.boost[i].Count--;
                break;
            }
        }
        Assets.Scripts.GameStatistics.NumberBoostsUsed++;
        Data.Instance.Save();

        UpdateAllBoostsInfo();
    }

    /// <summary>
    /// A finished boost keeps its unit spent; only the buttons and nowUseBoost are reset.
    /// </summary>
    private void OnCompleteBoost(BaseBoost boost)
    {
        EnableCancelButton(boost, false);
        nowUseBoost = null;
    }

    /// <summary>
    /// Undoes OnUseBoost: returns one unit, lowers the used counter, saves and redraws. The btn
    /// argument is only logged; the boost undone is always nowUseBoost. With no boost in use, only
    /// the button reset runs, and it does nothing on null.
    /// </summary>
    private void OnCancelBoost(tk2dButton btn)
    {
        Debug.Log("Cancel boost: " + btn.name);
        EnableCancelButton(nowUseBoost, false);
        if (nowUseBoost != null)
        {
            nowUseBoost.CancelBoost();
            for (int i = 0; i < Data.Instance.levelsData.boost.Count; i++)
            {
                if (nowUseBoost.GetBoostType == Data.Instance.levelsData.boost[i].type)
                {
                    Data.Instance.levelsData.boost[i].Count++;
                    break;
                }
            }
            
            Assets.Scripts.GameStatistics.NumberBoostsUsed--;
            Data.Instance.Save();
            
            UpdateAllBoostsInfo();
            nowUseBoost = null;
        }
    }

    /// <summary>
    /// Swaps the boost's own button and its "buttonCancel" child: true shows and enables the cancel
    /// button and its collider and disables the boost button, and false does the reverse. Does
    /// nothing if boost is null or has no such child.
    /// </summary>
    void EnableCancelButton(BaseBoost boost, bool enable)
    {
        if (boost != null && boost.transform.FindChild("buttonCancel") != null)
        {
            boost.GetComponent<tk2dButton>().enabled = !enable;
            boost.transform.FindChild("buttonCancel").renderer.enabled = enable;
            boost.transform.FindChild("buttonCancel").GetComponent<tk2dButton>().enabled = enable;
            if (boost.transform.FindChild("buttonCancel").GetComponent<BoxCollider>() != null)
            {
                boost.transform.FindChild("buttonCancel").GetComponent<BoxCollider>().enabled = enable;
            }
        }
    }

	void Update () 
    {
	}

    /// <summary>
    /// Example: a slot named "boost3" gives index 2. Taps on slots with no bound entry are ignored.
    /// </summary>
    private void PressBoost(tk2dButton btn)
    {
        int index = int.Parse(btn.name.Substring(btn.name.Length - 1)) - 1;
        if (boostsDataFinal == null || boostsDataFinal.Count <= index)
        {
            return;
        }

        if (boostManager != null)
        {
            BoostType bt = (BoostType)boostsDataFinal[index]["boost_type"];
            // Inside a level, a slot whose type still has a positive stored count opens no
            // purchase popup.
            for (int i = 0; i < Data.Instance.levelsData.boost.Count; i++)
            {
                if (Data.Instance.levelsData.boost[i].type == bt && Data.Instance.levelsData.boost[i].Count > 0)
                {
                    return;
                }
            }
        }
        


        
        // A popup already open, found by its tag, is destroyed before another is made.
        GameObject go = GameObject.FindGameObjectWithTag("MapBoostInfoPopup");
        if (go != null)
        {
            Destroy(go);
            go = null;
        }

        // On level Sfera16 with the tutorial enabled, the first tap grants the boost for free,
        // once. The flag is set and saved before AddBoost so the grant does not repeat.
        if (Data.Instance.levelsData.currentLevel == (int)Core.MapLevelIndex.Sfera16 && Data.Instance.tutorial_enabled && !Data.Instance.useFreeBoost)
        {
            Data.Instance.useFreeBoost = true;
            Data.Instance.Save();
            AddBoost(index, boostsDataFinal[index]);

            return;
        }

        go = Instantiate(Resources.Load("Prefabs/boosts/levelInfoBoostInfo")) as GameObject;
        if (go != null)
        {
            // The close and manager buttons stay disabled until the popup reports back through
            // OnCloseBoostInfoPopup.
            EnableButtons(false);
            go.GetComponent<MapBoostInfo>().index = index;
            go.GetComponent<MapBoostInfo>().boostInfo = boostsDataFinal[index];

            // Both prices are strings that InitBoostTypes split from price_id; int.Parse throws if
            // one is missing or not numeric.
            int price_map = int.Parse(boostsDataFinal[index]["price_map"].ToString());
            int price_game = int.Parse(boostsDataFinal[index]["price_game"].ToString());

            go.GetComponent<MapBoostInfo>().price = (boostManager == null ? price_map : price_game);
            if (boostManager != null)
            {
                go.GetComponent<MapBoostInfo>().toLocalPosition = boostManager.transform.localPosition + new Vector3(0, 250, -50);
                go.GetComponent<MapBoostInfo>().cornerPosX = new float[] { -234f, -146f, -37f, 75f, 185f };
                go.GetComponent<MapBoostInfo>().totalGems = Data.Instance.profileData.gems;
                if (go.GetComponent<BoxCollider>())
                {
                    go.GetComponent<BoxCollider>().size = new Vector3(3000f, 3000f);
                }
            }
            else
            {
                go.GetComponent<MapBoostInfo>().cornerPosX = new float[] { -174, -55f, 61f, 177f };
            }
            go.GetComponent<MapBoostInfo>().OnCloseEvent = OnCloseBoostInfoPopup;

            Vector3 pos = go.transform.position;
            pos.z = -50;
            go.transform.position = pos;
        }
    }

    /// <summary>
    /// "close" re-enables the buttons and "buy" hands the entry to AddBoost, which re-enables them
    /// itself. Any other result leaves the buttons disabled.
    /// </summary>
    private void OnCloseBoostInfoPopup(string result, MapBoostInfo mbi)
    {
        if (result == "close")
        {
            THHelper.EnableMapControl(false);
            EnableButtons(true);
        }
        else if (result == "buy")
        {
            if (mbi != null)
            {
                AddBoost(mbi.index, mbi.boostInfo);
            }
        }
    }

    private void EnableButtons(bool enable)
    {
        if (transform.FindChild("button_close"))
        {
            transform.FindChild("button_close").GetComponent<tk2dButton>().enabled = enable;
        }
        if (boostManager != null)
        {
            boostManager.EnableButtons(enable);
        }
    }

    /// <summary>
    /// Adds one unit of the entry's type. It raises the stored count, or appends a new entry with
    /// count 1. It then informs the manager, counts the purchase, sends statistics when a
    /// BoostStatisticController is attached, saves, and redraws the slot. Prices and name are read
    /// from boostsDataFinal[index], not from boostInfo, so index must be valid there.
    /// </summary>
    private void AddBoost(int index, Dictionary<string, object> boostInfo)
    {
        BoostType bt = (BoostType)boostInfo["boost_type"];
        
        int count = 0;
        int indexBoost = -1;
        for (int i = 0; i < Data.Instance.levelsData.boost.Count; i++)
        {
            if (Data.Instance.levelsData.boost[i].type == bt)
            {
                Data.Instance.levelsData.boost[i].Count++;
                indexBoost = i;
                count = Data.Instance.levelsData.boost[i].Count;
                break;
            }
        }

        if (indexBoost == -1)
        {
            LevelsData.Boost_Data boostData = new LevelsData.Boost_Data(bt, 1);
            Data.Instance.levelsData.boost.Add(boostData);
        }

        if (boostManager != null)
        {
            boostManager.AddBoost(bt, 1);
        }   
        
        Assets.Scripts.GameStatistics.NumberBoostsPurchased++;

        if (GetComponent<BoostStatisticController>() != null)
        {
            BoostStatistics.Reset();
            BoostStatistics.level = level;
            BoostStatistics.insideLevel = (boostManager != null);

            int price_map = int.Parse(boostsDataFinal[index]["price_map"].ToString());
            int price_game = int.Parse(boostsDataFinal[index]["price_game"].ToString());
            int eachPrice = (boostManager == null ? price_map : price_game);
            // Reported price is 0 inside a level on Sfera16 while the tutorial is active;
            // otherwise it is the map or game price as in PressBoost.
            if (boostManager != null && TutorialController.isActive && Data.Instance.levelsData.currentLevel == (int)Core.MapLevelIndex.Sfera16)
            {
                eachPrice = 0;
            }
            BoostStatistics.gemsPrice = eachPrice;
            GetComponent<BoostStatisticController>().SetupParamsAndSend();
        }

        Data.Instance.Save();

        UpdateBoost(index, bt);
        EnableButtons(true);
        THHelper.EnableMapControl(false);
        Debug.Log("Add boost " + boostsDataFinal[index]["name"]);

    }

    /// <summary>
    /// The count stays -1 when no stored entry has this type. Zero or less shows the green sprite
    /// with empty text; a positive count shows cyan with, for example, "x3" for 3. Each slot needs
    /// a "count" child.
    /// </summary>
    private void UpdateBoost(int index, BoostType bt)
    {
        int count = -1;
        for (int i = 0; i < Data.Instance.levelsData.boost.Count; i++)
        {
            if (Data.Instance.levelsData.boost[i].type == bt)
            {
                count = Data.Instance.levelsData.boost[i].Count;
                break;
            }
        }

        if (count <= 0)
        {
            boosts[index].GetComponent<tk2dSprite>().SetSprite("add_boost_green");
            boosts[index].transform.FindChild("count").SetText(string.Empty);
        }
        else
        {
            boosts[index].GetComponent<tk2dSprite>().SetSprite("add_boost_cyan");
            boosts[index].transform.FindChild("count").SetText(("x" + count.ToString()));
        }
    }
}
