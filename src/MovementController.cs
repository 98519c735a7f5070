/*
 * Settles the blocks in the visible window after a turn. A drop pass moves blocks down, and once
 * all of them report back, the queued deletions are applied. If something was deleted, another
 * drop follows; otherwise blocks shift left, then drop again if the last drop or the shift moved
 * anything. Blocks report landing through the "compleadmove" event, and a phase moves on only when
 * every block it started has reported. When a drop and a left shift in a row move nothing, one
 * more resolve runs and the controller notifies its GameObject through SendMessage.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovementController : MonoBehaviour {

    /// <summary>
    /// Blocks still moving in the current pass; decremented as each one reports.
    /// </summary>
    int complead_move;
    /// <summary>
    /// Whether the last left shift and the last drop moved anything; the cycle ends only when both
    /// are false.
    /// </summary>
    bool motion_left;
    bool motion_down;

    /// <summary>
    /// When set, the end of the cycle sends Camera_CompleadMove instead of CompleadMoveObject, and
    /// the flag is cleared.
    /// </summary>
    public bool CameraActivation;

    public StatusMove Status;

    public enum StatusMove
    {
        MoveDown,
        MoveLeft,
        NoMotion,
        Complead
    }

    GameProcessController GPC;
    /// <summary>
    /// Blocks started in the current pass; a phase completes when this list is empty. The same list
    /// instance is handed to PostMoveDownInit listeners, so they see it shrink as blocks land.
    /// </summary>
    List<BaseBlock> bloc_find = new List<BaseBlock>();

    private bool _setup;

    void Awake() {
        EventManager.ListenEvent("compleadmove", this.CompleadMove);
        EventManager.ListenEvent("activemove", this.ActiveMoveEvent);
    }

    private void ActiveMoveEvent(object obj) {
        if (obj != null)
        {
            GameProcessController _gpc = obj as GameProcessController;
            if (_gpc != null) OnActiveMove(_gpc);
        }
    }

    public void OnActiveMove(GameProcessController gpc) {
        GPC = gpc;
        Move();
    }

    void Move() {
        Status = StatusMove.MoveDown;
        complead_move = 0;
        MoveDown();
    }

    void OnEnable() {
        bloc_find.Clear();
    }

    void MoveLeft() {
        bloc_find.Clear();

        // Scans only the visible rows, lowest row index first, so lower blocks are tried before
        // those above them.
        for (int y = GPC.CurrentLevel; y < GPC.CurrentLevel + GameProcessController.ScreenSizeHeight; ++y) {
            for (int x = 0; x < GPC.lvlSettings.field_width; ++x) {
                BaseBlock b = GPC.GetBlock(x, y);
                if (b != null && b.CheckMove() && b.GetStatus == BaseBlock.BlockStatus.Awake) {
                    b.PreMove(BaseBlock.MoveVert.Left);
                    if (b.MoveLeft( -1)) {
                        complead_move++;
                        bloc_find.Add(b);
                    }
                }
            }
        }

        // With nothing moving, completion is called at once, so the whole cycle can finish inside
        // this call.
        if (complead_move == 0) {
            motion_left = false;
            CompleadMove(null);
        } else motion_left = true;
    }

    void MoveDown() {

        complead_move = 0;

        bloc_find.Clear();

        for (int y = GPC.CurrentLevel; y < GPC.CurrentLevel + GameProcessController.ScreenSizeHeight; ++y) {
            for (int x = 0; x < GPC.lvlSettings.field_width; ++x) {
                BaseBlock b = GPC.GetBlock(x, y);
                if (b != null && b.CheckMove() && b.GetStatus == BaseBlock.BlockStatus.Awake) {
                    b.PreMove(BaseBlock.MoveVert.Down);
                    if (b.MoveDown()) {
                        bloc_find.Add(b);
                        complead_move++;
                    }
                }
            }
        }

        EventManager.CreateEvent("PostMoveDownInit", bloc_find);
        

        if (bloc_find.Count == 0) {
            motion_down = false;
            CompleadMove(null); // Перемещение закончено.
        } else
            motion_down = true;
    }

    void CompleadMove(object obj) {
        // A landed block leaves the list and calls FellOnTop on the visible block one row lower,
        // if any. obj must be a BaseBlock.
        if (obj != null) {
            BaseBlock bb = obj as BaseBlock;
            bloc_find.Remove(bb);
            BaseBlock block = GPC.GetBlock(bb.Data.X, bb.Data.Y - 1);
            if (block != null) block.FellOnTop();
            complead_move--;
        }

        if (bloc_find.Count == 0) {
            
            
            // Runs once per finished pass; its result decides whether to drop again or shift left.
            bool matching = GPC.DestroyObjectInMap();
           

            EventManager.CreateEvent("GlobalCompleadMove", null);
            complead_move = 0;
            if (Status == StatusMove.MoveDown) {
                if (!matching) {
                    Status = StatusMove.MoveLeft;
                    MoveLeft();
                } else {
                    MoveDown();
                }
            } else if (Status == StatusMove.MoveLeft) {
                // A left shift that moved nothing still leads to another drop if the previous drop
                // moved something; the cycle ends only after a drop and a shift in a row both move
                // nothing.
                if (!motion_down && !motion_left) {
                    Status = StatusMove.NoMotion;
                    CompleadMove(null); return;
                }
                Status = StatusMove.MoveDown;
                MoveDown();
            } else if (Status == StatusMove.NoMotion) {
               
                Status = StatusMove.Complead;
                Complead();
            }
        }
    }

    /// <summary>
    /// SendMessage reaches every component on this GameObject, including GameProcessController's
    /// CompleadMoveObject.
    /// </summary>
    void Complead() {
         if (CameraActivation) {
                CameraActivation = false;
                SendMessage("Camera_CompleadMove");
         } else {
                SendMessage("CompleadMoveObject");
         }
    }
}
