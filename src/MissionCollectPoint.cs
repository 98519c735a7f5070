/*
 * Adds each OnMatch score payload to a running total and completes when the total reaches the
 * number in Target_Params. It publishes "total/target" progress, and OnEndMatch fails it if
 * incomplete.
 */
using UnityEngine;

public class MissionCollectPoint : BaseMission
{
    int collect_point = 0;
    public override void Setup(Transform missionIcon)
    {
        EventManager.CreateEvent("ChangeMissionStatus", "0/" + Target_Params);
    }

    protected override void OnAction(ActionMission act, object parametrs)
    {
        if (act == ActionMission.OnMatch)
        {

            int target_count = int.Parse(Target_Params);

            // The payload is unboxed as an int. CompleadMatchCounter events, including
            // trapped-gnome rewards, arrive here as OnMatch.
            int score = (int)parametrs;
            collect_point += score;
            
            if (collect_point >= target_count)
            {
                if (GetStatus != MissionStatus.Complead)
                {
                    SetStatus = MissionStatus.Complead;
                }
            }
            EventManager.CreateEvent("ChangeMissionStatus", string.Format("{0}/{1}", collect_point, target_count));
        }
        else if(act == ActionMission.OnEndMatch)
        {
            if (GetStatus != MissionStatus.Complead)
            {
                SetStatus = MissionStatus.Fail;
            }
        }
    }
}
