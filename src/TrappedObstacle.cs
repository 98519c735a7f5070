/*
 * Trap on a GNOME block that blocks matching until the gnome is freed. A Pre_Match action marks
 * the block Already_Processed and waits for the next CompleadMatch. That handler, which PreUnlock
 * also runs directly, clears the lock, deletes the block if it is on row 0, shows an effect, plays
 * FreeDwarf once, removes the sprite, and awards PRIZE_UNLOCK_TRAPPED both on screen and as a
 * CompleadMatchCounter event.
 */
using UnityEngine;
public class TrappedObstacle : BaseObstacle
{
    public TrappedObstacle(ManagerObstacle manager) : base(manager)
    {
        Block.CreateSprite("trapped", "trapped_" + (int)Block.Data.ColorTrapped, 50.0f);
    }

    public override void OnAction(ManagerObstacle.ActionType type, object parametrs)
    {
        if(!locked)
        {
            return;
        }
        if(type == ManagerObstacle.ActionType.Pre_Match)
        {
            UnLock();
        }
    }

    void UnLock()
    {
        if(!locked)
        {
            return;
        }
        Debug.Log("Unlock");
        Block.SetStatus = BaseBlock.BlockStatus.Already_Processed;
        EventManager.ListenEvent("CompleadMatch", ComplMatch);
    }

    void ComplMatch(object obj)
    {
        EventManager.UnlistenEvent("CompleadMatch", ComplMatch);
        if(!locked)
        {
            return;
        }

        if(Block.Data.Y == 0)
        {
            Block.GPC.DelBlock(Block);
        }
        locked = false;
        // The effect's y subtracts CurrentLevel and half a cell; Y 5 at level 2 places it at 2.5.
        ManagerEffect.ShowEffect("CFX_GroundSmokeExplosionAlt", new PositionF(Block.Data.X, Block.Data.Y - Block.GPC.CurrentLevel - 0.5f));
        if (!play_sound)
        {
            Debug.Log("1");
            play_sound = true;
            if (GameObject.Find("FreeDwarf") == null)
            {
                Debug.Log("2");
                GameAudio.Play("FreeDwarf");
            }
        }
        Debug.Log("4");
        Block.DestroySprite("trapped");
        ScoreViewer.ShowScoreInBlock(Block, ProfileData.PRIZE_UNLOCK_TRAPPED);
        EventManager.CreateEvent("CompleadMatchCounter", ProfileData.PRIZE_UNLOCK_TRAPPED);
    }

    bool locked = true;

    public override void PreUnlock()
    {
        ComplMatch(null);
    }

    protected override bool IsLockMatch
    {
        get
        {
            return locked;
        }
    }

    bool play_sound;
}
