/*
 * Completes once the deleted NONE-type blocks reach the Target_Params percentage of the level's
 * starting block count. It publishes rounded "current/target%" progress on every delete and fails
 * at OnEndMatch if incomplete.
 */
using UnityEngine;

public class MissionCollectPercentBlock : BaseMission {
    int count = 0;
    public float procent_1 = 0;

    public override void Setup(Transform missionIcon)
    {
        EventManager.CreateEvent("ChangeMissionStatus", "0/" + Target_Params + "%");
    }

    protected override void OnAction(ActionMission act, object parametrs)
    {
        if (act == ActionMission.OnDelBlock)
        {
            BaseBlock b = parametrs as BaseBlock;
            if(b.Data.type == BlockData.BLOCK_TYPE.NONE)
            {
                count++;
            }
            int target_count = int.Parse(Target_Params);

            // Example: with 200 starting blocks onePercent is 2, so 30 deleted gives 15. Progress
            // is recomputed on every delete, whether or not that block was counted.
            float onePercent = b.GPC.CountStartBlock / 100.0f;
            float currentCount = (float)count / onePercent;

            // procent_1 exposes the latest unrounded percentage.
            procent_1 = currentCount;
            if(currentCount >= target_count)
            {
                if (GetStatus != MissionStatus.Complead)
                {
                    SetStatus = MissionStatus.Complead;
                }
                
            }

            EventManager.CreateEvent("ChangeMissionStatus", string.Format("{0}/{1}%", Mathf.Round(currentCount),Mathf.Round( (float)target_count)));
        }
        else if (act == ActionMission.OnEndMatch)
        {
            if (GetStatus != MissionStatus.Complead)
            {
                SetStatus = MissionStatus.Fail;
            }
        }
    }
}
