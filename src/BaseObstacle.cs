/*
 * Abstract base for an obstacle placed on a single block and owned by a ManagerObstacle. Block is
 * read through the manager on every access. The public lock properties wrap protected virtuals
 * that return false by default, so a subclass overrides only the locks it imposes.
 */
using UnityEngine;

public abstract class BaseObstacle
{
    private ManagerObstacle _manager;
    public BaseObstacle(ManagerObstacle manager)
    {
        this._manager = manager;
    }

    public BaseBlock Block
    {
        get {
            return _manager.CurrentBlock;
        }
    }

    public ManagerObstacle Manager
    {
        get
        {
            return _manager;
        }
    }

    public bool IsLockBlockMovement
    {
        get
        {
            return IsLockMovement;
        }
    }

    public bool IsLockBlockMatch
    {
        get
        {
            return IsLockMatch;
        }
    }


    protected virtual bool IsLockMovement { get { return false; } }
    protected virtual bool IsLockMatch { get{return false;} }

    /// <summary>
    /// Receives every action the owning manager dispatches; each subclass filters by type itself.
    /// </summary>
    public abstract void OnAction(ManagerObstacle.ActionType type, object parametrs);

    public abstract void PreUnlock();
}
