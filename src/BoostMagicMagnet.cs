/*
 * Shuffles the board when used. All REGULAR blocks are paired off at random, and each pair swaps
 * grid coordinates, world positions and dictionary entries, with no click needed.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoostMagicMagnet : BaseBoost
{
    public BoostMagicMagnet()
    {
    }

    protected override void Use()
    {
        List<BaseBlock> blocks = new List<BaseBlock>();

        foreach (var b in GetManager.GPC.blocksData.Values)
        {
            if (b.Data.type == BlockData.BLOCK_TYPE.REGULAR)
                blocks.Add(b);
        }

        while (true)
        {
            // With an odd number of blocks, the last one left keeps its place.
            if (blocks.Count < 2)
                break;

            BaseBlock b1 = blocks[0];
            // Random.Range with ints excludes the upper bound, so the index lies in 1..Count-1 and
            // b2 is never b1.
            BaseBlock b2 = blocks[Random.Range(1, blocks.Count)];

            if (Random.Range(0, 100) > 60)
                ManagerEffect.ShowEffect("CFX_FlameB_Gaz", new Position(b1));

            blocks.Remove(b1);
            blocks.Remove(b2);

            // Both positions are taken before either block's X and Y are overwritten, so the swap
            // uses the old coordinates.
            Position pos1 = new Position(b1);
            Position pos2 = new Position(b2);

            b1.Data.X = pos2.x;
            b1.Data.Y = pos2.y;

            b2.Data.X = pos1.x;
            b2.Data.Y = pos1.y;

            Vector3 worldPos1 = b1.transform.position;
            Vector3 worldPos2 = b2.transform.position;

            b1.transform.position = worldPos2;
            b2.transform.position = worldPos1;

            // Both keys are removed before the Adds, so neither Add meets an existing key.
            GetManager.GPC.blocksData.Remove(pos1);
            GetManager.GPC.blocksData.Remove(pos2);
            GetManager.GPC.blocksData.Add(pos1, b2);
            GetManager.GPC.blocksData.Add(pos2, b1);
        }

        Status = state.sleep;
        CompleadUse();
    }
}
