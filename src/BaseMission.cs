/*
 * Base component for one level goal. A manager calls OnActionMission, which forwards to the
 * overridable OnAction. Subclasses record progress through the protected SetStatus, and callers
 * read it through GetStatus. Status starts as NotFail, and Target_Params holds the raw goal text
 * that each subclass parses itself.
 */
using UnityEngine;
public class BaseMission : MonoBehaviour {
    public MissionStatus _status = MissionStatus.NotFail;
    public string Target_Params = string.Empty;
    public MissionType TypeMission = MissionType.Unknown;

    public enum MissionStatus
    {
        Complead,
        NotFail,
        Fail
    }

    public enum MissionType
    {
        Unknown = -1,
        CollectPoint = 0,
        CollectBlockInColor = 1,
        CollectPercentBlock = 2,
        CollectGnome = 4
    }

    public void OnActionMission(ActionMission action,object parametrs)
    {
        OnAction(action, parametrs);
    }

    public virtual void Setup(Transform missionIcon)
    {
        
    }

    protected virtual void OnAction(ActionMission act, object parametrs)
    {

    }


    public MissionStatus GetStatus { get { return _status; } }
    protected MissionStatus SetStatus { set { _status = value; } }
}
