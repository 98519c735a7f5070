/*
 * Grass cover that blocks matching on a NONE-type block until a Post_Match action cuts it. Cutting
 * plays the scissors sound once, marks the block used and Already_Processed, and shows a slash
 * effect. The lock and the sprite stay until the next CompleadMatch event, whose handler
 * unsubscribes itself, clears the lock and removes the sprite.
 */
using UnityEngine;
public class GrassObstacle : BaseObstacle
{
    public GrassObstacle(ManagerObstacle manager) : base(manager)
    {
        // An empty add_sprite falls back to variant 0, giving grass_0.
        Block.CreateSprite("grass","grass_" + (Block.add_sprite == string.Empty ? "0" : Block.add_sprite),30.0f);
    }

    public override void OnAction(ManagerObstacle.ActionType type, object parametrs)
    {
        if(!locked)
        {
            return;
        }

        if(type == ManagerObstacle.ActionType.Post_Match)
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
        if (!play_sound)
        {
            play_sound = true;
            if (GameObject.Find("scissors") == null)
            {
                GameAudio.Play("scissors");
            }
        }
        Block.GPC.UseBlock(Block);
        Block.SetStatus = BaseBlock.BlockStatus.Already_Processed;
        ManagerEffect.ShowEffect("CFX_Slash",new Position(Block));
        EventManager.ListenEvent("CompleadMatch", ComplMatch);
    }

    void ComplMatch(object obj)
    {
        EventManager.UnlistenEvent("CompleadMatch", ComplMatch);
        locked = false;
        Block.DestroySprite("grass");
    }

    bool locked = true;

    protected override bool IsLockMatch
    {
        get
        {
            return locked;
        }
    }

    public override void PreUnlock()
    {
        
    }

    bool play_sound;
}
