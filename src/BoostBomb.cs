/*
 * Arms on Use and waits for a click. On the clicked block it plays the bomb sound and effect, then
 * destroys each destroyable block returned by GetNeighoringBlockExtandMain and unlocks its
 * obstacles. Gnomes in that set are only unlocked. It then finishes through CompleadUse.
 */
using UnityEngine;

public class BoostBomb : BaseBoost
{
    protected override void Use()
    {
        Status = state.waitclick;
    }

    public override void ClickBox(BaseBlock block)
    {
        GameAudio.Play("BombExplosion", false);
        ManagerEffect.ShowEffect("BombEffect", new Position(block));
        Status = state.sleep;

        foreach (var to_destroy in block.GetNeighoringBlockExtandMain())
        {
            if (to_destroy.CheckDestroy())
            {
                to_destroy.DestroyObject(false, false);
                to_destroy.GetObstacles.PreUnLock();
            }
            else if (to_destroy.Data.type == global::BlockData.BLOCK_TYPE.GNOME)
                to_destroy.GetObstacles.PreUnLock();
        }

        CompleadUse();
    }
}
