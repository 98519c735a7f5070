/*
 * Arms on Use and waits for a click. It then destroys every destroyable REGULAR block in the
 * visible rows that matches the clicked block's colour, raises CompleadMatch if anything was
 * destroyed, and finishes.
 */
using UnityEngine;

public class BoostColor_Dynamite : BaseBoost
{
    public BoostColor_Dynamite() { }

    public override void ClickBox(BaseBlock block)
    {
        Status = state.sleep;

        bool isDestroy = false;
        // Scans nine rows starting at GPC.CurrentLevel across the full width. For example,
        // CurrentLevel 3 covers rows 3 to 11.
        for (int y = GetManager.GPC.CurrentLevel; y < GetManager.GPC.CurrentLevel + 9; y++)
            for (int x = 0; x < GetManager.GPC.lvlSettings.field_width; x++)
            {
                BaseBlock fieldBlock = GetManager.GPC.GetBlock(x, y);


                if (fieldBlock != null)
                {
                    // The clicked block is also caught here when it is itself a destroyable
                    // REGULAR block of that colour.
                    if (fieldBlock.CheckDestroy() && fieldBlock.Data.type == BlockData.BLOCK_TYPE.REGULAR && fieldBlock.Data.color == block.Data.color)
                    {
                        // Smoke is shown only for blocks whose obstacles report no match lock.
                        if (!fieldBlock.GetObstacles.GetLockMatch )
                            ManagerEffect.ShowEffect("CFX_SmokeExplosionAlt", new Position(fieldBlock));

                        fieldBlock.DestroyObject(false, false);
                        fieldBlock.GetObstacles.PreUnLock();
                        isDestroy = true;
                    }
                }
            }

        if (!block.GetObstacles.GetLockMatch)
        {
            GameAudio.Play("BombExplosion");
            ManagerEffect.ShowEffect("CFX_SmokeExplosionAlt", new Position(block));
        }

        if (isDestroy)
            EventManager.CreateEvent("CompleadMatch", null);

        // A clicked TNT block is not REGULAR, so the scan skips it. It is removed here through
        // DelBlock instead.
        if (block.Data.type == BlockData.BLOCK_TYPE.TNT)
        {
            GetManager.GPC.DelBlock(block);
        }

        CompleadUse();
    }

    protected override void Use()
    {
        Debug.Log("Index: " + GetIndex + " Pos: " + GetPos);
        Debug.Log("Color Dynamite Use");
        Status = BaseBoost.state.waitclick;
    }
}
