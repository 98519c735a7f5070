/*
 * Holds the player profile: gems, coins, lives and spins, the Facebook link and its bonus,
 * slot-machine win combos, and shop rows. The constructor fills the shop rows and the combos from
 * embedded JSON replies. Load reads values saved under the "profile" section of PlayerPrefsDict,
 * and Save writes them back. Setup merges a server profile and only raises counts. Lives refill
 * over time through TestIncreaseLives, timed from lastDecLiveTime, which DecLive starts when lives
 * drop from five. Buy, DecLive and IncWinComboResources change the counts and save through
 * Data.Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProfileData
{
    /// <summary>
    /// Rewards granted once on Facebook registration, which IncFacebookStuff adds to the profile.
    /// Load and Setup may overwrite these defaults.
    /// </summary>
    public class FacebookRegisterStuff
    {
        public int gems = 40;
        public int coins = 0;
        public int lives = 0;
        public int spins = 0;
    }

    /// <summary>
    /// One slot-machine payout: the three icon ids in combo, the resources it grants, and a chance
    /// weight parsed from the reply.
    /// </summary>
    public class SlotMachineWinCombo
    {
		public static readonly int COUNT_ICONS = 6;
        public int id;
        public float percent;
        public int gems;
        public int coins;
        public int lives;
        public int spins;
        public float chance;
        public int[] combo = new int[3];
    }

    /// <summary>
    /// Maps store price ids to prices and is filled by the constructor. It is static, so every
    /// ProfileData instance shares it.
    /// </summary>
    public static Dictionary<string, float> price_items_names = new Dictionary<string, float>();

    public static readonly int BOX_PRIZE = 10;
    public static readonly int PRIZE_UNLOCK_TRAPPED = 500;
    public static readonly int PRIZE_GNOME_SAVED = 1000;
    public static readonly int PRIZE_CLEAR_ALL_LEVEL = 10000;

    public static readonly int TIME_PACKET_PRIZE = 22;

    public static readonly int DEFAULT_ONE_SPIN_PRICE = 3;
    public static readonly int BUY_STEP_5_MOVES = 20;
    public static readonly int ADDITIONAL_MOVES_COUNT = 5;

    public static readonly int DEFAULT_GEMS = 30;
    public static readonly int DEFAULT_COINS = 0;
    public static readonly int DEFAULT_LIVES = 5;
    public static readonly int DEFAULT_SPINS = 2;

    public bool defaultInitFromInternet = false;

    public int gems = DEFAULT_GEMS;
    public int coins = DEFAULT_COINS;
    public int lives = DEFAULT_LIVES;
    public int spins = DEFAULT_SPINS;
    public int one_spin_price = DEFAULT_ONE_SPIN_PRICE;

    /// <summary>
    /// Seconds from THHelper.GetNowSeconds at which the current life-refill wait began; 0 means no
    /// wait is running.
    /// </summary>
    public int lastDecLiveTime = 0;
    /// <summary>
    /// Stays -1 until Setup reads a bonus_daily_id.
    /// </summary>
    public int lastGettedDailyBonus = -1;

    public int facebookInviteCounter = 0;

    /// <summary>
    /// Stays "-1" unless Load reads a saved id for a connected profile.
    /// </summary>
    public string FacebookId = "-1";

    public bool isFacebookConnected;
    /// <summary>
    /// Set once the register rewards are granted, so IncFacebookStuff adds them only once. Save and
    /// Load keep it across sessions.
    /// </summary>
    public bool useFacebookRegisterStuff;
    public FacebookRegisterStuff facebookRegisterStuff = new FacebookRegisterStuff();
	
	public List<SlotMachineWinCombo> winCombos = new List<SlotMachineWinCombo>();
	
	/// <summary>
	/// Shop rows as dictionaries of string values such as "type", "price_id" and "amount", built by
	/// the constructor.
	/// </summary>
	public List<Dictionary<string, object>> shopData = new List<Dictionary<string, object>>();
	public List<Dictionary<string, object>> shopOffersData = new List<Dictionary<string, object>>();

    public ProfileData()
    {
        // Each price id maps to its price. Shop rows of type "gems" name these ids in price_id.
        price_items_names.Add("com.fenbefen.treasuretrail.gem.099", 0.99f);
        price_items_names.Add("com.fenbefen.treasuretrail.gem.199", 1.99f);
        price_items_names.Add("com.fenbefen.treasuretrail.gem.499", 4.99f);
        price_items_names.Add("com.fenbefen.treasuretrail.gem.999", 9.99f);
        price_items_names.Add("com.fenbefen.treasuretrail.gem.1999", 19.99f);
        price_items_names.Add("com.fenbefen.treasuretrail.gem.2999", 29.99f);
        price_items_names.Add("com.fenbefen.treasuretrail.gem.4999", 49.99f);
        price_items_names.Add("com.fenbefen.treasuretrail.gem.9999", 99.99f);
		
string answer_shop_items = "{\"response\":["
+ "{\"id\":\"6\",\"type\":\"gems\",\"name\":\"18 gems\",\"description\":\"\",\"price_id\":\"com.fenbefen.treasuretrail.gem.099\",\"amount\":\"18\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"0\",\"unlock_level\":\"0\"},"
+ "{\"id\":\"7\",\"type\":\"gems\",\"name\":\"100 gems\",\"description\":\"Save 10%\",\"price_id\":\"com.fenbefen.treasuretrail.gem.499\",\"amount\":\"100\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"0\",\"unlock_level\":\"0\"},"
+ "{\"id\":\"8\",\"type\":\"gems\",\"name\":\"216 gems\",\"description\":\"Save 20%\",\"price_id\":\"com.fenbefen.treasuretrail.gem.999\",\"amount\":\"216\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"0\",\"unlock_level\":\"0\"},"
+ "{\"id\":\"9\",\"type\":\"gems\",\"name\":\"1200 gems\",\"description\":\"Save 35%\",\"price_id\":\"com.fenbefen.treasuretrail.gem.4999\",\"amount\":\"1200\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"1\",\"unlock_level\":\"0\"},"
+ "{\"id\":\"10\",\"type\":\"coins\",\"name\":\"1 live\",\"description\":\"coins = lives, price identifier - in gems\",\"price_id\":\"6\",\"amount\":\"1\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"0\",\"unlock_level\":\"0\"},"
+ "{\"id\":\"11\",\"type\":\"coins\",\"name\":\"2 live\",\"description\":\"coins = lives, price identifier - in gems\",\"price_id\":\"12\",\"amount\":\"2\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"0\",\"unlock_level\":\"0\"},"
+ "{\"id\":\"12\",\"type\":\"coins\",\"name\":\"3 lives\",\"description\":\"coins = lives, price identifier - in gems\",\"price_id\":\"18\",\"amount\":\"3\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"0\",\"unlock_level\":\"0\"},"
+ "{\"id\":\"13\",\"type\":\"coins\",\"name\":\"4 lives\",\"description\":\"coins = lives, price identifier - in gems\",\"price_id\":\"24\",\"amount\":\"4\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"0\",\"unlock_level\":\"0\"},"
+ "{\"id\":\"14\",\"type\":\"coins\",\"name\":\"5 lives\",\"description\":\"coins = lives, price identifier - in gems\",\"price_id\":\"30\",\"amount\":\"5\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"0\",\"unlock_level\":\"0\"},"
+ "{\"id\":\"16\",\"type\":\"deals\",\"name\":\"Magic Hammer\",\"description\":\"Use this boost to remove any one block from the screen!\",\"price_id\":\"15,17\",\"amount\":\"1\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"0\",\"unlock_level\":\"7\"},"
+ "{\"id\":\"17\",\"type\":\"deals\",\"name\":\"Big Bomb\",\"description\":\"Use this bomb to clear a big area from the screen!\",\"price_id\":\"15,17\",\"amount\":\"1\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"0\",\"unlock_level\":\"12\"},"
+ "{\"id\":\"18\",\"type\":\"deals\",\"name\":\"Color Dynamite\",\"description\":\"Remove all blocks of a chosen color from the screen!\",\"price_id\":\"17,19\",\"amount\":\"1\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"0\",\"unlock_level\":\"17\"},"
+ "{\"id\":\"19\",\"type\":\"deals\",\"name\":\"Master Key\",\"description\":\"Remove all locks from every block on the screen!\",\"price_id\":\"17,19\",\"amount\":\"1\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"0\",\"unlock_level\":\"24\"},"
+ "{\"id\":\"20\",\"type\":\"deals\",\"name\":\"Vine Clipper\",\"description\":\"Remove all vines from every block on the screen!\",\"price_id\":\"17,19\",\"amount\":\"1\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"0\",\"unlock_level\":\"29\"},"
+ "{\"id\":\"21\",\"type\":\"deals\",\"name\":\"Magic Magnet\",\"description\":\"Activate this boost to sort all the blocks on the screen by color!\",\"price_id\":\"25,30\",\"amount\":\"1\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"0\",\"unlock_level\":\"43\"},"
+ "{\"id\":\"22\",\"type\":\"gems\",\"name\":\"40 gems\",\"description\":\"\",\"price_id\":\"com.fenbefen.treasuretrail.gem.199\",\"amount\":\"40\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"0\",\"unlock_level\":\"0\"},"
+ "{\"id\":\"23\",\"type\":\"gems\",\"name\":\"450 gems\",\"description\":\"\",\"price_id\":\"com.fenbefen.treasuretrail.gem.1999\",\"amount\":\"450\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"0\",\"unlock_level\":\"0\"},"
+ "{\"id\":\"24\",\"type\":\"gems\",\"name\":\"700 gems\",\"description\":\"\",\"price_id\":\"com.fenbefen.treasuretrail.gem.2999\",\"amount\":\"700\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"0\",\"unlock_level\":\"0\"},"
+ "{\"id\":\"25\",\"type\":\"gems\",\"name\":\"2500 gems\",\"description\":\"\",\"price_id\":\"com.fenbefen.treasuretrail.gem.9999\",\"amount\":\"2500\",\"flag_most_popular\":\"0\",\"flag_best_value\":\"0\",\"unlock_level\":\"0\"}]}";
		
		// The shop rows come from the reply string embedded above, parsed by
		// THHelper.HttpAnswerToArray into one dictionary per row.
		shopData = THHelper.HttpAnswerToArray(answer_shop_items);

		
		// Five win combos, each of three identical icons, paying gems with a chance weight.
		string answer = "{\"response\":["
		+"{\"id\":\"1\",\"combo\":\"1,1,1\",\"gems\":\"50\",\"coins\":\"0\",\"lives\":\"0\",\"spins\":\"0\",\"chance\":\"2\"},"
		+"{\"id\":\"2\",\"combo\":\"2,2,2\",\"gems\":\"100\",\"coins\":\"0\",\"lives\":\"0\",\"spins\":\"0\",\"chance\":\"3\"},"
		+"{\"id\":\"3\",\"combo\":\"3,3,3\",\"gems\":\"15\",\"coins\":\"0\",\"lives\":\"0\",\"spins\":\"0\",\"chance\":\"10\"},"
        + "{\"id\":\"4\",\"combo\":\"4,4,4\",\"gems\":\"10\",\"coins\":\"0\",\"lives\":\"0\",\"spins\":\"0\",\"chance\":\"5\"},"
+"{\"id\":\"5\",\"combo\":\"5,5,5\",\"gems\":\"13\",\"coins\":\"0\",\"lives\":\"0\",\"spins\":\"0\",\"chance\":\"6\"}]}";
			
    
        List<Dictionary<string, object>> combos = new List<Dictionary<string, object>>();
        combos = THHelper.HttpAnswerToArray(answer);

        // The embedded combos go through the same setup as any combo list passed in, replacing
        // winCombos.
        SetupSlotMachineWinCombos(combos);
    }

    public void SetupSlotMachineWinCombos(List<Dictionary<string, object>> combos)
    {
        // Clearing first makes each call replace the combos instead of appending to them.
        winCombos.Clear();
        for (int i = 0; i < combos.Count; i++)
        {
            Dictionary<string, object> combo = combos[i];

            SlotMachineWinCombo winCombo = new SlotMachineWinCombo();

            // Every row must carry combo, gems, coins, lives, spins and chance. A missing key or a
            // non-numeric value throws from the indexer or from Parse.
            string combo_str = combo["combo"].ToString();
            int gems = int.Parse(combo["gems"].ToString());
            int coins = int.Parse(combo["coins"].ToString());
            int lives = int.Parse(combo["lives"].ToString());
            int spins = int.Parse(combo["spins"].ToString());
            float chance = float.Parse(combo["chance"].ToString());

            // Example: "2,2,2" gives combo {2,2,2}. A shorter string leaves the trailing slots at
            // 0, and parts beyond the third are ignored.
            string[] split_combo = combo_str.Split(new char[] { ',' });
            for (int j = 0; j < winCombo.combo.Length && j < split_combo.Length; j++)
            {
                winCombo.combo[j] = int.Parse(split_combo[j].ToString());
            }
		
            winCombo.gems = gems;
            winCombo.coins = coins;
            winCombo.lives = lives;
            winCombo.spins = spins;

            winCombo.chance = chance;

            winCombos.Add(winCombo);
        }
    }

    /// <summary>
    /// Merges a server profile. The bonus id, spin price, register rewards and level progress are
    /// taken as sent, but gems, coins, lives and spins only ever rise. Any key may be absent.
    /// </summary>
    public void Setup(Dictionary<string, object> profile)
    {
        if (profile.ContainsKey("bonus_daily_id"))
        {
            lastGettedDailyBonus = int.Parse(profile["bonus_daily_id"].ToString());
        }

        if (profile.ContainsKey("gems"))
        {
            int g = int.Parse(profile["gems"].ToString());
            // A higher server value wins and flags a server save. For example, with 30 local gems,
            // a server value of 25 keeps 30 without a save, while 45 sets 45 and saves.
            if (g > gems)
            {
                gems = g;
                Data.Instance.saveNowToServer = true;
            }
        }
        if (profile.ContainsKey("coins"))
        {
            int c = int.Parse(profile["coins"].ToString());
            if (c > coins)
            {
                coins = c;
                Data.Instance.saveNowToServer = true;
            }
        }
        if (profile.ContainsKey("lives"))
        {
            int l = int.Parse(profile["lives"].ToString());
            if (l > lives)
            {
                lives = l;
                Data.Instance.saveNowToServer = true;
            }
        }
        if (profile.ContainsKey("spins"))
        {
            int s = int.Parse(profile["spins"].ToString());
            if (s > spins)
            {
                spins = s;
                Data.Instance.saveNowToServer = true;
            }
        }

        if (profile.ContainsKey("spin_price"))
        {
            one_spin_price = int.Parse(profile["spin_price"].ToString());
        }

        if (profile.ContainsKey("facebook_gems"))
        {
            facebookRegisterStuff.gems = int.Parse(profile["facebook_gems"].ToString());
        }
        if (profile.ContainsKey("facebook_coins"))
        {
            facebookRegisterStuff.coins = int.Parse(profile["facebook_coins"].ToString());
        }
        if (profile.ContainsKey("facebook_lives"))
        {
            facebookRegisterStuff.lives = int.Parse(profile["facebook_lives"].ToString());
        }
        if (profile.ContainsKey("facebook_spins"))
        {
            facebookRegisterStuff.spins = int.Parse(profile["facebook_spins"].ToString());
        }

        if (profile.ContainsKey("level_progress"))
        {
            // Level progress is applied to Data.Instance.levelsData, so that must be set up before
            // Setup runs.
            THHelper.SetLevelStates(profile["level_progress"].ToString(), Data.Instance.levelsData.levels);
        }
    }

    /// <summary>
    /// The flag makes repeat calls add nothing; it is set only after all four rewards are added.
    /// </summary>
    public void IncFacebookStuff()
    {
        if (!useFacebookRegisterStuff)
        {
            gems += facebookRegisterStuff.gems;
            coins += facebookRegisterStuff.coins;
            lives += facebookRegisterStuff.lives;
            spins += facebookRegisterStuff.spins;

            useFacebookRegisterStuff = true;
        }
    }

    /// <summary>
    /// Restores what Save wrote. An empty stored value leaves the field's default in place, and a
    /// boolean is true only when its lower-cased text equals "true". After loading, lives below
    /// five either start a refill wait or receive the refills that elapsed.
    /// </summary>
    public void Load()
    {
        string val = PlayerPrefsDict.GetValue("profile", "facebook_connected");
        isFacebookConnected = (val.ToLower() == "true");

        // The id is read only for a connected profile, so an unconnected one keeps "-1".
        if (isFacebookConnected)
        {
            FacebookId = PlayerPrefsDict.GetValue("profile", "facebook_id");
        }

        val = PlayerPrefsDict.GetValue("profile", "profile_init_default_values");
        defaultInitFromInternet = (val.ToLower() == "true");

        val = PlayerPrefsDict.GetValue("profile", "gems");
        if (val != string.Empty) gems = int.Parse(val);
        val = PlayerPrefsDict.GetValue("profile", "coins");
        if (val != string.Empty) coins = int.Parse(val);
        val = PlayerPrefsDict.GetValue("profile", "lives");
        if (val != string.Empty) lives = int.Parse(val);
        val = PlayerPrefsDict.GetValue("profile", "spins");
        if (val != string.Empty) spins = int.Parse(val);
        val = PlayerPrefsDict.GetValue("profile", "one_spin_price");
        if (val != string.Empty) one_spin_price = int.Parse(val);

        //stuff
        val = PlayerPrefsDict.GetValue("profile", "facebook_gems");
        if (val != string.Empty) facebookRegisterStuff.gems = int.Parse(val);
        val = PlayerPrefsDict.GetValue("profile", "facebook_coins");
        if (val != string.Empty) facebookRegisterStuff.coins = int.Parse(val);
        val = PlayerPrefsDict.GetValue("profile", "facebook_lives");
        if (val != string.Empty) facebookRegisterStuff.lives = int.Parse(val);
        val = PlayerPrefsDict.GetValue("profile", "facebook_spins");
        if (val != string.Empty) facebookRegisterStuff.spins = int.Parse(val);
        val = PlayerPrefsDict.GetValue("profile", "last_dec_live_time");
        if (val != string.Empty) lastDecLiveTime = int.Parse(val);

        val = PlayerPrefsDict.GetValue("profile", "use_register_facebook_stuff");
        useFacebookRegisterStuff = (val.ToLower() == "true");

        // Five is the life cap used throughout. Below it, a zero timestamp means no wait is
        // running, so one starts now.
        if (lives < 5 &&
                lastDecLiveTime == 0)
        {
            lastDecLiveTime = THHelper.GetNowSeconds();
        }
        else if(lives < 5 && lastDecLiveTime != 0)
        {
            // If lives were refilled while the game was closed, the profile save is requested
            // through the dialogs controller, when the GuiCamera object exists.
            if (TestIncreaseLives() > 0)
            {
                GameObject gui_camera = GameObject.Find("GuiCamera");
                if (gui_camera)
                {
                    gui_camera.GetComponent<InitDialogsController>().needSaveProfileNow = true;
                }
            }
        }
    }

     /// <summary>
     /// Adds one life for every Data.INC_LIVE_TO_MINUTES whole minutes since lastDecLiveTime, up to
     /// five, and returns how many it added. The timestamp moves forward only by the periods used,
     /// so a partial period carries over; at five lives it resets to 0.
     /// </summary>
     public int TestIncreaseLives()
     {
         if (lastDecLiveTime == 0)
         {
             return 0;
         }

         int now = THHelper.GetNowSeconds();
         int deltaSeconds = now - lastDecLiveTime;

         // Example, if INC_LIVE_TO_MINUTES were 30: 95 minutes gives 3 periods. With 3 lives,
         // count clamps to 2, lives become 5 and the timestamp resets to 0. With 1 life, lives
         // become 4 and the timestamp moves 90 minutes, leaving 5 minutes toward the next life.
         int deltaMinutes = (deltaSeconds / 60);
         int count = deltaMinutes / Data.INC_LIVE_TO_MINUTES;

         if (count > 0)
         {
             if (lives + count > 5)
             {
                 // Math.Max keeps count at zero when rewards have already pushed lives above five,
                 // instead of going negative.
                 count = Math.Max(0, 5 - lives);
             }

             lives += count;
             lastDecLiveTime += (count * 60 * Data.INC_LIVE_TO_MINUTES);

             if (lives >= 5)
             {
                 lastDecLiveTime = 0;
             }
         }

         return count;
     }

    /// <summary>
    /// Writes, as strings under the "profile" section, every field that Load parses back.
    /// </summary>
    public void Save()
    {
        PlayerPrefsDict.SetValue("profile", "facebook_connected", isFacebookConnected.ToString());
        PlayerPrefsDict.SetValue("profile", "facebook_id", FacebookId.ToString());
        PlayerPrefsDict.SetValue("profile", "profile_init_default_values", defaultInitFromInternet.ToString());

        PlayerPrefsDict.SetValue("profile", "gems", gems.ToString());
        PlayerPrefsDict.SetValue("profile", "coins", coins.ToString());
        PlayerPrefsDict.SetValue("profile", "lives", lives.ToString());
        PlayerPrefsDict.SetValue("profile", "spins", spins.ToString());
        PlayerPrefsDict.SetValue("profile", "one_spin_price", one_spin_price.ToString());

        //stuff 
        PlayerPrefsDict.SetValue("profile", "facebook_gems", facebookRegisterStuff.gems.ToString());
        PlayerPrefsDict.SetValue("profile", "facebook_coins", facebookRegisterStuff.coins.ToString());
        PlayerPrefsDict.SetValue("profile", "facebook_lives", facebookRegisterStuff.lives.ToString());
        PlayerPrefsDict.SetValue("profile", "facebook_spins", facebookRegisterStuff.spins.ToString());
        PlayerPrefsDict.SetValue("profile", "last_dec_live_time", lastDecLiveTime.ToString());

        PlayerPrefsDict.SetValue("profile", "use_register_facebook_stuff", useFacebookRegisterStuff.ToString());
    }

    /// <summary>
    /// Spends only if both prices are covered, then saves through Data.Instance; on failure nothing
    /// changes. A negative price adds instead: Buy(-18, 0) credits 18 gems.
    /// </summary>
    public bool Buy(int price_gems, int price_coins)
    {
        if (price_gems <= gems && price_coins <= coins)
        {
            gems -= price_gems;
            coins -= price_coins;
            Data.Instance.Save();

            return true;
        }

        return false;
    }

    /// <summary>
    /// There is no cap here, so lives can exceed five. Reaching five or more ends the refill wait.
    /// </summary>
    public void IncLives(int countlives)
    {
        lives += countlives;
        if (lives >= 5)
        {
            lastDecLiveTime = 0;
        }
    }

    /// <summary>
    /// Removes one life if any remain, flags a server save and saves locally. Only a drop from five
    /// to four starts the refill wait; lower drops keep the running timestamp, so the wait is not
    /// restarted.
    /// </summary>
    public bool DecLive()
    {      
        if (lives > 0)
        {
            --lives;
            Data.Instance.saveNowToServer = true;

            if (lives == 4)
            {
                lastDecLiveTime = THHelper.GetNowSeconds();
            }

            Data.Instance.Save();
            
            return true;
        }
        else
        {
            return false;
        }
    }
    
    /// <summary>
    /// Adds the payout's resources with no cap, saves locally and flags a server save. A null combo
    /// is rejected with false and changes nothing.
    /// </summary>
    public bool IncWinComboResources(ProfileData.SlotMachineWinCombo winCombo)
    {
        if (winCombo == null) return false;

        gems += winCombo.gems;
        coins += winCombo.coins;
        lives += winCombo.lives;
        spins += winCombo.spins;

        Data.Instance.Save();
        Data.Instance.saveNowToServer = true;

        return true;
    }

}
