/*
 * Using it clears vines: every visible block that has grass and whose obstacles report
 * GetLockMatch is destroyed. If any were destroyed it raises CompleadMatch, then calls
 * DestroyObjectInMap and finishes, with no click needed.
 */
using UnityEngine;

public class BoostVineClipper : BaseBoost
{
    public BoostVineClipper() { }


    protected override void Use()
    {
        Debug.Log("Boost Vine Clipper");
        bool isDestroy = false;
        // currentmap is emptied before the loop, and DestroyObjectInMap runs only after it.
        GetManager.GPC.currentmap.Clear();
        foreach (var block in GetManager.GPC.blocksData.Values)
        {
            if (!GetManager.GPC.IsPositionVisible(block))
                continue;

            if (block.Data.Grass && block.GetObstacles.GetLockMatch)
            {
                isDestroy = true;

                block.DestroyObject(false, false);

            }

        }

        if (isDestroy)
            EventManager.CreateEvent("CompleadMatch", null);

        GetManager.GPC.DestroyObjectInMap();

        Status = state.sleep;
        CompleadUse();
    }
}
