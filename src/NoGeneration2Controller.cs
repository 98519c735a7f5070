/*
 * No-generation zone marker that draws a border line on each side whose neighbour in the grid data
 * is not another such block, so neighbouring zone cells join into one outline.
 */
using UnityEngine;

public class NoGeneration2Controller : BaseBlock {

	// Use this for initialization
	void Start () {
        GenSprite(null);

    }

    void GenSprite(object obj)
    {
        var block_l = GPC.GetBlockInData(Data.X-1, Data.Y);
        var block_r = GPC.GetBlockInData(Data.X+1, Data.Y);
        var block_u = GPC.GetBlockInData(Data.X, Data.Y+1);
        var block_d = GPC.GetBlockInData(Data.X, Data.Y-1);

        // A missing neighbour also gets a line, so cells at the field edge are outlined.
        if (block_u == null || (block_u != null && block_u.Data.type != BlockData.BLOCK_TYPE.NO_GENERATION2)) {
            createline(Quaternion.identity, "up");
        }

        if (block_d == null || (block_d != null && block_d.Data.type != BlockData.BLOCK_TYPE.NO_GENERATION2)) {
            createline(new Quaternion(0, 0, 180, 0), "down");
        }

        if (block_l == null || (block_l != null && block_l.Data.type != BlockData.BLOCK_TYPE.NO_GENERATION2)) {
            createline(new Quaternion(0, 0, 90, 0), "left");
        }

        if (block_r == null || (block_r != null && block_r.Data.type != BlockData.BLOCK_TYPE.NO_GENERATION2)) {
            createline(new Quaternion(0, 0, -90, 0), "right");
        }
    }

    void createline(Quaternion rot, string side) {
        var spr = CreateSprite(side, "nogen2_line", 100f);

        // The quaternion only carries Euler degrees: its x, y and z are passed to Rotate, so down
        // turns 180, left 90 and right -90 about z.
        spr.transform.Rotate(rot.x, rot.y, rot.z);
        spr.name = side;
    }

}
