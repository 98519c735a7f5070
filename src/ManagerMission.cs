/*
 * Builds the level's missions and relays game events to them. Setup maps target_1_type through
 * mission_type to a BaseMission subclass, adds it as a component, and hands it the raw params and
 * the icon. OnDelBlock, CompleadMatchCounter and OnEndMatch events are forwarded to every mission.
 * A rise in the completed count plays a success sound, and OnEndMatch sends one CompleadGameRM
 * result saying whether every mission completed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ManagerMission : MonoBehaviour {

    List<BaseMission> missions = new List<BaseMission>();

    [SerializeField]
    Transform missionIcon;

    public static Dictionary<string,System.Type> mission_type = new Dictionary<string,System.Type>()
    {
        {"0",typeof(MissionCollectPoint)},
        {"1",typeof(MissionCollectBlockInColor)},
        {"2",typeof(MissionCollectPercentBlock)},
        {"4",typeof(MissionCollectGnome)}
    };

    void Start()
    {
        EventManager.ListenEvent("OnDelBlock",DelBlock);
        EventManager.ListenEvent("CompleadMatchCounter",CompleadMatch);
        EventManager.ListenEvent("OnEndMatch", EndMatch);
    }

    public void Setup(LevelSettingsData lv)
    {
        if (lv.target_1_type != null
            && lv.target_1_params != null)
        {
            System.Type missionClass = GetTypeMission(lv.target_1_type);
            if (missionClass != null)
            {
                // The id already matched a table key, so int.Parse succeeds; for example "4"
                // becomes CollectGnome. InitMission is raised before the component exists.
                BaseMission.MissionType type = (BaseMission.MissionType)int.Parse(lv.target_1_type);
                EventManager.CreateEvent("InitMission", type);
                BaseMission mission = gameObject.AddComponent(missionClass) as BaseMission;
                mission.TypeMission = type;
                mission.Target_Params = lv.target_1_params;
                mission.Setup(missionIcon);
                missions.Add(mission);
            }
        }

    }

    public static System.Type GetTypeMission(string id)
    {
        if (!mission_type.ContainsKey(id))
        {
            return null;
        }

        return mission_type[id];
    }
    void DelBlock(object obj)
    {
        OnAction(ActionMission.OnDelBlock, obj);
    }

    void CompleadMatch(object obj)
    {
        OnAction(ActionMission.OnMatch, obj);
    }

    void EndMatch(object obj)
    {
        OnAction(ActionMission.OnEndMatch, obj);
    }

    public bool GetStatusGame()
    {
        int complead_mission = 0;
        foreach (BaseMission item in missions)
        {
            if (item.GetStatus == BaseMission.MissionStatus.Complead)
            {
                complead_mission++;
            }
        }

        // With no missions the check is 0 == 0, so the game reads as won.
        return complead_mission == missions.Count;
    }

    /// <summary>
    /// Completed count seen on the previous action. Comparing against it plays the success sound
    /// only when a mission newly completes: 0 then 1 plays, while 1 then 1 stays silent.
    /// </summary>
    int last_count = 0;
    void OnAction(ActionMission action, object obj)
    {
        
        int compl = 0;
        foreach (BaseMission item in missions)
        {
            item.OnActionMission(action, obj);
            if (item.GetStatus == BaseMission.MissionStatus.Complead)
            {
                compl++;
            }
        }

        if (compl > last_count)
        {
            if (GameObject.Find("SuccesfullTarget") == null)
            {
                GameAudio.Play("SuccesfullTarget");
            }
        }
        last_count = compl;
        if (action == ActionMission.OnEndMatch)
        {
            Complead();
        }
    }

    /// <summary>
    /// Guards Complead so the result event goes out only once, even if OnEndMatch arrives again.
    /// </summary>
    bool resultSent = false;

    void Complead()
    {
        if (resultSent)
        {
            return;
        }
        resultSent = true;
        int complead_mission = 0;
        foreach (BaseMission item in missions)
        {
            if (item.GetStatus == BaseMission.MissionStatus.Complead)
            {
                complead_mission++;
            }
        }

        ResponseMission resp = new ResponseMission(complead_mission == missions.Count);
        // A copy of the list, so listeners receive a snapshot of the missions.
        resp.CurrentMission = new List<BaseMission>(missions);

        Debug.Log("Game Status :" + resp.Complead);
        EventManager.CreateEvent("CompleadGameRM", resp);
        
    }
}

public class ResponseMission
{
    bool _compl;
    public List<BaseMission> CurrentMission;
    public ResponseMission(bool status)
    {
        _compl = status;
    }

    public bool Complead { get { return _compl; } }
}
