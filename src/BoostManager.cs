/*
 * Builds the level's boost objects from the button list and boost info, and forwards each
 * OnClickBlock event to the boosts that are waiting for a click. It also runs a separate rocket
 * boost: a countdown starts at scoreToOpenRocket, each CompleadMatchCounter score lowers it, and
 * the rocket is shown once it reaches zero. Using the rocket hides it and restarts the countdown.
 * UseBoost spends one charge, notifies OnUseBoost, then runs the boost.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoostManager : MonoBehaviour
{
    public delegate void OnCompleteBoostEvent(BaseBoost boost);
    public GameProcessController GPC;
    public delegate void OnUseBoostEvent(BaseBoost boost);

    [System.NonSerialized]
    public OnUseBoostEvent OnUseBoost;
    [System.NonSerialized]
    public OnCompleteBoostEvent OnCompleteBoost;
    private tk2dButton btn_boost_rocket;
    private BoostRocket rocketBoost;
    private int counter;
    private bool visible_rocket = false;
    /// <summary>
    /// This is the default threshold. The SetScoreToOpenRocket event replaces it.
    /// </summary>
    private int scoreToOpenRocket = 10000;

    public static Dictionary<BoostType, System.Type> TypeBoostCS = new Dictionary<BoostType, System.Type>()
    {
        {BoostType.Bomb,typeof(BoostBomb) },
        {BoostType.Color_Dynamite,typeof(BoostColor_Dynamite) },
        {BoostType.Magic_Hammer,typeof(BoostMagic_Hammer) },
        {BoostType.Master_key,typeof(BoostMaster_key) },
        {BoostType.LockedBoost,typeof(BoostLockedBoost) },
        {BoostType.Vine_Clipper,typeof(BoostVineClipper) },
        {BoostType.Magic_Magnet,typeof(BoostMagicMagnet) },
        {BoostType.Rocket,typeof(BoostRocket) }
    };

    /// <summary>
    /// Looks the manager up by the object name "BoostManager" and returns null when no such object
    /// exists.
    /// </summary>
    public static BoostManager GetBoostManager()
    {
        GameObject managerObject = GameObject.Find("BoostManager");

        if (managerObject != null)
            return managerObject.GetComponent<BoostManager>();

        return null;
    }

    List<BaseBoost> bost_level = new List<BaseBoost>();


    /// <summary>
    /// Rebuilds the boost list. Entry i of finalBoostInfo is paired with boostButtons[i], so the
    /// array needs at least as many buttons as there are entries. The first matching
    /// levelsData.boost entry supplies the data, otherwise a Boost_Data with count 0 is used.
    /// </summary>
    public void Setup(tk2dButton[] boostButtons, List<Dictionary<string, System.Object>> finalBoostInfo)
    {
        bost_level.Clear();

        int index = 0;
        foreach (var boostInfo in finalBoostInfo)
        {
            // The double cast unboxes, so the stored object must be a boxed int exactly, or the
            // cast throws.
            BoostType bt = (BoostType)(int)boostInfo["boost_type"];

            LevelsData.Boost_Data boostData = new LevelsData.Boost_Data(bt, 0);


            for (int i = 0; i < Data.Instance.levelsData.boost.Count; i++)
            {
                if (Data.Instance.levelsData.boost[i].type == bt)
                {
                    boostData = Data.Instance.levelsData.boost[i];
                    break;
                }
            }

            BaseBoost boost = BaseBoost.Create(this, boostData, boostButtons[index], index);


            bost_level.Add(boost);
            index++;
        }
    }

    public void CompletedBoost(BaseBoost boost)
    {
        Debug.Log("Completed Boost");

        if (OnCompleteBoost != null)
            OnCompleteBoost(boost);
    }

    void AddScore(object score)
    {
        // Counts down only while the rocket is hidden and not shown, and only from currentLevel 4.
        // With a threshold of 10000, scores of 4000, 4000 and 2500 leave 6000, then 2000, then
        // -500, which shows the rocket.
        if (!rocketBoost.gameObject.active && !visible_rocket && Data.Instance.levelsData.currentLevel >= 4)
        {
            counter -= (int)score;

            if (counter <= 0)
            {
                ActiveRocket(true);
            }
        }
    }

    public void ActiveRocket(bool useEffect)
    {
        // Three small explosions are placed around the rocket, offset by (-0.1, -0.1), (+0.1,
        // +0.1) and (0, +0.2).
        if (useEffect)
        {
            PositionF pos = rocketBoost.GetPos;
            PositionF pos2 = pos;

            pos2.x += -0.1f;
            pos2.y += -0.1f;

            PositionF pos3 = pos;
            pos3.x += 0.1f;
            pos3.y += 0.1f;

            PositionF pos4 = pos;
            pos4.y += 0.2f;

            ManagerEffect.ShowEffect("CFX_SmallExplosion", pos2);
            ManagerEffect.ShowEffect("CFX_SmallExplosion", pos3);
            ManagerEffect.ShowEffect("CFX_SmallExplosion", pos4);
        }

        rocketBoost.gameObject.SetActive(true);
        visible_rocket = true;
        rocketBoost.Count = 1;
    }

    /// <summary>
    /// Sets both the threshold and the running counter, so the countdown restarts from the new
    /// value.
    /// </summary>
    void OnSetScoreToOpenRocket(object score)
    {
        int count = (int)score;
        Debug.Log("Change Rocket Score: " + count);

        scoreToOpenRocket = count;
        counter = count;
    }

    void Awake()
    {
        EventManager.ListenEvent("SetScoreToOpenRocket", OnSetScoreToOpenRocket);
    }

    void Start()
    {
        // Start must run before any score arrives, because AddScore and OnClickBlock dereference
        // rocketBoost without a null check.
        counter = scoreToOpenRocket;

        EventManager.ListenEvent("CompleadMatchCounter", AddScore);

        // The rocket comes from the child "rocket_boost/btn". It starts hidden, asleep, with index
        // 5 and one charge. If that child is missing, rocketBoost stays null.
        Transform btn_transform = transform.Find("rocket_boost/btn");

        if (btn_transform != null)
        {
            btn_boost_rocket = btn_transform.GetComponent<tk2dButton>();
            rocketBoost = btn_boost_rocket.gameObject.AddComponent<BoostRocket>();
            rocketBoost.Status = BaseBoost.state.sleep;

            rocketBoost.SetIndex = 5;
            rocketBoost.GetBoostType = BoostType.Rocket;
            rocketBoost.InitButton(btn_boost_rocket.GetComponent<tk2dButton>());
            rocketBoost.SetManager = this;
            rocketBoost.Count = 1;
            rocketBoost.GetManager = this;
            rocketBoost.LockedGraphics = true;
            rocketBoost.gameObject.SetActive(false);
        }

        EventManager.ListenEvent("OnClickBlock", OnClickBlock);

        // The rocket appears without effects when currentLevel is 6, because 6 + 1 equals 7.
        int level = Data.Instance.levelsData.currentLevel + 1;

        if (level == 7)
            GetBoostManager().ActiveRocket(false);
    }

    /// <summary>
    /// Returns true only while the rocket is shown and not yet used.
    /// </summary>
    public bool GetActiveBoost()
    {
        if (visible_rocket)
            return true;

        return false;
    }

    void OnClickBlock(object block)
    {
        // Every listed boost that is waiting gets the click, so two armed boosts would both act on
        // the same block.
        foreach (var b in bost_level)
        {
            if (b.Status == BaseBoost.state.waitclick)
                b.ClickBox(block as BaseBlock);
        }

        // The rocket acts only when it is active, shown and waiting. Clearing visible_rocket and
        // resetting the counter restarts the countdown.
        if (rocketBoost.gameObject.active && visible_rocket && rocketBoost.Status == BaseBoost.state.waitclick)
        {
            visible_rocket = false;
            rocketBoost.ClickBox(block as BaseBlock);
            counter = scoreToOpenRocket;
        }
    }

    void BtnRocketClick(tk2dButton btn)
    {
        Debug.Log("Rocket Click");
    }

    /// <summary>
    /// Adds charges to the first boost of that type. A type that is not in the level's list is
    /// ignored.
    /// </summary>
    public void AddBoost(BoostType bt, int count)
    {
        bool isUpdate = false;
        for (int i = 0; i < bost_level.Count; i++)
        {
            if (bost_level[i].GetBoostType == bt)
            {
                isUpdate = true;
                bost_level[i].Count += count;
                break;
            }
        }
    }

    public bool UseBoost(BaseBoost boost)
    {
        // The charge is spent before OnUseBoost and UseBoost run. With Count at 0 or below,
        // nothing happens and the method returns false.
        if (boost.Count > 0)
        {
            boost.Count--;

            if (OnUseBoost != null)
                OnUseBoost(boost);

            boost.UseBoost();
            GameAudio.Play("BoostActivate");

            return true;
        }

        return false;
    }

    public void EnableButtons(bool enable)
    {
        // Without an "_Interface" object, the timer is neither paused nor resumed.
        if (!GameObject.Find("_Interface"))
            return;

        // Passing true resumes the timer and false pauses it; nothing happens when no "_Interface"
        // object exists.
        EventManager.CreateEvent(enable ? "ResumeTimer" : "PauseTimer", null);
    }

    public Vector3 GetPosNextBoost()
    {
        // Offsets 110 units per boost already listed. For example, three boosts give (330, 0, 0).
        return new Vector3(110 * (bost_level.Count), 0, 0);
    }
}
