/*
 * Mission to collect a target amount of one block colour, with Target_Params given as
 * "count,color". Setup sets the icon to that colour and listens for OnScoreMatchInArrayColorBlock.
 * That event carries a dictionary of colour to matched group size, which is converted through a
 * bonus table and added up until the count is reached, with progress published as a percentage.
 * OnEndMatch fails the mission if it is not complete.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionCollectBlockInColor : BaseMission {

    int collect_count = 0;

    static Dictionary<int, int> _prizeInColorBlockCollect = new Dictionary<int, int>()
        {
            {2,2},
            {3,3},
            {4,5},
            {5,7},
            {6,10},
            {7,14},
            {8,19},
            {9,25},
            {10,32},
            {11,35},
            {12,40},
            {13,45},
            {14,50}
        };
    public override void Setup(Transform missionIcon)
    {
        string[] parts = Target_Params.Split(',');
        // Params without a comma leave the mission with no listener or icon, so it can only end as
        // failed.
        if (parts.Length < 2)
        {
            return;
        }
        int count = int.Parse(parts[0]);
        BlockData.BLOCK_COLOR target_color = (BlockData.BLOCK_COLOR)(int.Parse(parts[1]));
        if (missionIcon != null)
        {
            THHelper.InfoSprite info = THHelper.GenSpriteName(target_color, 1);
            missionIcon.GetComponent<tk2dSprite>().SetSprite(info.sprite_name);
        }
        EventManager.ListenEvent("OnScoreMatchInArrayColorBlock", OnMatch);  
        EventManager.CreateEvent("ChangeMissionStatus", "0%");
    }

    void OnMatch(object obj)
    {
        // Payloads of any other type are ignored.
        Dictionary<BlockData.BLOCK_COLOR, int> data = obj is Dictionary<BlockData.BLOCK_COLOR, int> ? obj as Dictionary<BlockData.BLOCK_COLOR, int> : null;
        if (data == null)
        {
            return;
        }
        string[] parts = Target_Params.Split(',');
        if (parts.Length < 2)
        {
            return;
        }
        int count = int.Parse(parts[0]);
        BlockData.BLOCK_COLOR target_color = (BlockData.BLOCK_COLOR)(int.Parse(parts[1]));

        if (!data.ContainsKey(target_color))
        {
            return;
        }
        int origin_value = data[target_color];
        this.collect_count += CalculCountBlock(origin_value);
        
        Debug.Log("MissionCollect Origin: " + origin_value + " Final: " + collect_count);
        if (this.collect_count >= count)
        {
            if (GetStatus != MissionStatus.Complead)
            {
                SetStatus = MissionStatus.Complead;
            }
        }

        // The percentage is not capped: 30 collected against a target of 20 reports 150%.
        int percent = (int)((float)this.collect_count / (float)count * 100.0f);
        EventManager.CreateEvent("ChangeMissionStatus", percent.ToString()+ "%");
    }

    protected override void OnAction(ActionMission act, object parametrs)
    {
        if (GetStatus == MissionStatus.Complead)
        {
            return;
        }
        if (act == ActionMission.OnEndMatch)
        {
            SetStatus = MissionStatus.Fail;
        }
    }

    /// <summary>
    /// Example: a group of 4 counts as 5, 15 counts as 55, 17 counts as 55 + 2 * 5 = 65, and 1 (not
    /// in the table and below 15) counts as 1.
    /// </summary>
    public int CalculCountBlock(int count)
    {
        if (_prizeInColorBlockCollect.ContainsKey(count))
        {
            return _prizeInColorBlockCollect[count];
        }
        else if (count >= 15)
        {
            return 55 + (count - 15) * 5;
        }
        return count;
    }
}
