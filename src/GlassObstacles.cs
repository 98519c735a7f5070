/*
 * Glass cover that blocks matching on its block until it breaks. It breaks when the block sits on
 * row 0, or when the block at Y - 1 is fixed, granite, or locked against both movement and
 * matching. The check runs after each CompleadMove action and after every MoveCamComplead event,
 * whose listener is registered on the first action received. Breaking shows smoke, plays the sound
 * once, marks the block used and removes the glass sprite.
 */
using UnityEngine;

public class GlassObstacles : BaseObstacle
{
    public GlassObstacles(ManagerObstacle manager) : base(manager)
    {
        Block.CreateSprite("glass","glass_in_box",10.0f);
    }

    bool locked = true;
    bool listenCam = false;
    public override void OnAction(ManagerObstacle.ActionType type, object parametrs)
    {
        if(!locked)
        {
            return;
        }

        if(!listenCam)
        {
            listenCam = true;
            EventManager.ListenEvent("MoveCamComplead", CompleadMoveCam);
        }

        if(type == ManagerObstacle.ActionType.CompleadMove)
        {
            CheckUnlock();
        }
       
    }

    void CheckUnlock()
    {
        if(!locked)
        {
            return;
        }

        // The neighbour at Y - 1 is fetched before the row-0 test, and on row 0 the block unlocks
        // whatever that lookup returns.
        BaseBlock nextBlock = Block.GPC.GetBlock(Block.Data.X, Block.Data.Y - 1);

        if(Block.Data.Y == 0)
        {
            UnLock();
            return;
        }
        if (nextBlock == null)
        {
            return;
        }

        var type = nextBlock.Data.type;

        if (type == BlockData.BLOCK_TYPE.FIXED_BLOCK
            || type == BlockData.BLOCK_TYPE.Obstackle_granite
            ||  nextBlock.Data.Lock && nextBlock.GetObstacles.GetLockMove && nextBlock.GetObstacles.GetLockMatch)
        {
            UnLock();
        }
    }

    void CompleadMoveCam(object obj)
    {
        CheckUnlock();
    }

    void UnLock()
    {
        if(!locked)
        {
            return;
        }
        ManagerEffect.ShowEffect("CFX_SmokePuffs",new Position(Block));
        if (!play_sound)
        {
            play_sound = true;
            if (GameObject.Find("GlassCubeBroke") == null)
            {
                GameAudio.Play("GlassCubeBroke");
            }
        }
        locked = false;
        Block.GPC.UseBlock(Block);
        Block.DestroySprite("glass");
    }

    protected override bool IsLockMatch
    {
        get
        {
            return locked;
        }
    }

    public override void PreUnlock()
    {
        UnLock();
    }

    bool play_sound;
}
