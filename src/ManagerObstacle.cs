/*
 * Holds the obstacles attached to one block, chosen in the constructor by pairing a block-type
 * check with the matching data flag. Glass goes on any type except fixed, no-generation or
 * unknown; grass only on NONE; lock on NONE or granite; trapped only on GNOME. OnAction and
 * PreUnLock fan out to every obstacle in that order. GetLockMove and GetLockMatch are true when at
 * least one obstacle imposes that lock.
 */
using UnityEngine;
using System.Collections.Generic;
public class ManagerObstacle
{
    private BaseBlock _block;
    private List<BaseObstacle> obstacles = new List<BaseObstacle>();

    public enum ActionType
    {
        Pre_Match = 0,
        Post_Match = 1,
        Pre_Move = 2,
        Post_Move = 3,
        CompleadMove = 4
    }

    public ManagerObstacle(BaseBlock block)
    {
        _block = block;
        // Obstacles are added in the order glass, grass, lock, trapped, and a block can carry
        // several; a NONE block with the Glass, Grass and Lock flags gets three.
        if(ISGlass() &&  CurrentBlock.Data.Glass)
        {
            obstacles.Add(new GlassObstacles(this));
        }

        if(ISGrass() && CurrentBlock.Data.Grass)
        {
            obstacles.Add(new GrassObstacle(this));
        }

        if(ISLock() && CurrentBlock.Data.Lock)
        {
            obstacles.Add(new LockObstacle(this));
        }

        if(IsTrapped() && CurrentBlock.Data.ActiveTrapped)
        {
            obstacles.Add(new TrappedObstacle(this));
        }
    }

    public BaseBlock CurrentBlock
    {
        get
        {
            return _block;
        }
    }

    private bool ISGlass()
    {
        BlockData.BLOCK_TYPE type = CurrentBlock.Data.type;

        if (type == BlockData.BLOCK_TYPE.FIXED_BLOCK || type == BlockData.BLOCK_TYPE.NO_GENERATION || type == BlockData.BLOCK_TYPE.NO_GENERATION2 || type == BlockData.BLOCK_TYPE.UNKNOWN)
        {
            return false;
        }

        return true;
    }

    private bool ISGrass()
    {
        BlockData.BLOCK_TYPE type = CurrentBlock.Data.type;

        if (type == BlockData.BLOCK_TYPE.NONE)
        {
            return true;
        }

        return false;
    }

    private bool ISLock()
    {
        BlockData.BLOCK_TYPE type = CurrentBlock.Data.type;

        if (type == BlockData.BLOCK_TYPE.NONE || type == BlockData.BLOCK_TYPE.Obstackle_granite)
        {
            return true;
        }

        return false;
    }

    private bool IsTrapped()
    {
        BlockData.BLOCK_TYPE type = CurrentBlock.Data.type;

        if (type == BlockData.BLOCK_TYPE.GNOME)
        {
            return true;
        }

        return false;
    }

    public void OnAction(ActionType type, object parametrs)
    {
        // Each obstacle filters the action type itself.
        foreach (var item in obstacles)
        {
            item.OnAction(type, parametrs);
        }
    }

    public void PreUnLock()
    {
        foreach (var item in obstacles)
        {
            item.PreUnlock();
        }
    }
    
    public bool GetLockMove 
    {
        get
        {
            // Stops at the first obstacle that locks. An empty list yields false, so a block
            // without obstacles is free to move.
            bool status = false;
            foreach (var item in obstacles)
            {
                if(item.IsLockBlockMovement)
                {
                    status = true;
                    break;
                }
            }
            return status;
        }
    }

    public bool GetLockMatch
    {
        get
        {
            bool status = false;
            foreach (var item in obstacles)
            {
                if (item.IsLockBlockMatch)
                {
                    status = true;
                    break;
                }
            }
            return status;
        }
    }
}
