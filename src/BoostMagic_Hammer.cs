/*
 * Arms on Use. A click on a destroyable block destroys it, unlocks its obstacles, shows the
 * effect, finishes and plays a sound. A click on any other block leaves the boost still waiting.
 */
using UnityEngine;

public class BoostMagic_Hammer : BaseBoost
{
    public BoostMagic_Hammer()
    {
    }

    public override void ClickBox(BaseBlock block)
    {
        if (block.CheckDestroy())
        {
            Debug.Log("23");
            block.DestroyObject(false, false);
            block.GetObstacles.PreUnLock();



            Status = state.sleep;
            ManagerEffect.ShowEffect("CFX_GroundExplosion+Text", new Position(block));
            CompleadUse();
            GameAudio.Play("MagnitClick");
        }
    }

    protected override void Use()
    {
        Status = state.waitclick;
    }
}
