/*
 * Lock on a NONE or granite block that blocks both movement and matching until an OnUnlock event
 * arrives while the block is visible. The first such event shows smoke, removes the lock sprite
 * and, for granite, deletes the block. Later events only keep the lock cleared, and actions and
 * PreUnlock do nothing.
 */
using UnityEngine;

public class LockObstacle : BaseObstacle
{
    public LockObstacle(ManagerObstacle manager) : base(manager)
    {
        Block.CreateSprite("lock", "lock_box_" + (Block.add_sprite == string.Empty ? "0" : Block.add_sprite),20.0f);
        EventManager.ListenEvent("OnUnlock", UnLock);
    }

    void UnLock(object obj)
    {
        if(!Block.GPC.IsPositionVisible(Block))
        {
            return;
        }
        if (locked)
        {
            ManagerEffect.ShowEffect("CFX_SmokePuffsAlt", new Position(Block));
            Block.DestroySprite("lock");
            if(Block.Data.type == BlockData.BLOCK_TYPE.Obstackle_granite)
            {
                Block.GPC.DelBlock(Block,true);
            }
        }
        locked = false;
        
    }

    protected override bool IsLockMatch
    {
        get
        {
            return locked;
        }
    }

    protected override bool IsLockMovement
    {
        get
        {
            return locked;
        }
    }

    public override void OnAction(ManagerObstacle.ActionType type, object parametrs)
    {
        
    }

    public override void PreUnlock()
    {
        
    }

    bool locked = true;
}
