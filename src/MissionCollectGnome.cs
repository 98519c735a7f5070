/*
 * Counts deleted GNOME blocks against the number in Target_Params and publishes "n/target"
 * progress. Reaching the target marks the mission complete, and OnEndMatch fails it if it is still
 * incomplete.
 */
using UnityEngine;

public class MissionCollectGnome : BaseMission {
    int collect_gnome = 0;
    public override void Setup(Transform missionIcon)
    {
        EventManager.CreateEvent("ChangeMissionStatus", "0/" + Target_Params);
    }

    protected override void OnAction(ActionMission act, object parametrs)
    {
        if (act == ActionMission.OnDelBlock)
        {
            // Expects the OnDelBlock payload to be a BaseBlock.
            BaseBlock b = parametrs as BaseBlock;
            if(b.Data.type == BlockData.BLOCK_TYPE.GNOME)
            {
                collect_gnome++;

                int target_count = int.Parse(Target_Params);
                if (collect_gnome >= target_count)
                {
                    if (GetStatus != MissionStatus.Complead)
                    {
                        SetStatus = MissionStatus.Complead;
                        // Guarded by the status check, so gnomes collected past the target do not
                        // raise this event again.
                        EventManager.CreateEvent("GnomeCollectComplead", this);
                    }
                }

                EventManager.CreateEvent("ChangeMissionStatus",string.Format("{0}/{1}", collect_gnome,target_count));
            }
        }
        else if(act == ActionMission.OnEndMatch)
        {
            if(GetStatus != MissionStatus.Complead)
            {
                SetStatus = MissionStatus.Fail;
            }
        }
    }
}
