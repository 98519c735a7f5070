/*
 * Bomb block that always matches and is always destroyable, moves with the default moves, and when
 * deleted clears its eight surrounding cells.
 */
using UnityEngine;

public class BombBlockController : BaseBlock{

    private static bool IS_PLAY_SOUND = false;
    private bool IS_MINE_ACTIVE;
	
	// Use this for initialization
	void Start () {
        CreateSprite("background", "bomb", 0.1f);
        InitButton();
	}

    protected override void DelBlockInData() {
        DestroyObject(this.gameObject);
    }

    /// <summary>
    /// The static flag lets only the first bomb of a chain play the sound. Only the bomb that set
    /// the flag has IS_MINE_ACTIVE, so only that bomb clears the flag after its loop.
    /// </summary>
    protected override void DelBlock(bool startblock, bool searchneighbors) {
        GPC.DelBlock(this);
        if (!IS_PLAY_SOUND) {
            GameAudio.Play("BombExplosion", false);
            IS_PLAY_SOUND = true;
            IS_MINE_ACTIVE = true;
        }

        ManagerEffect.ShowEffect("BombEffect", new Position(this));
        var blocks = GetNeighoringBlockExt();
        // Destroyable neighbours are deleted without a neighbour search and pre-unlocked; gnomes
        // are only pre-unlocked.
        foreach (var block in blocks) {
            if (block.CheckDestroy()) {
                block.DestroyObject(false, false);
                block.GetObstacles.PreUnLock();
            } else if (block.Data.type == BlockData.BLOCK_TYPE.GNOME) {
                Debug.Log("233");
                block.GetObstacles.PreUnLock();
            }
        }
        if (IS_MINE_ACTIVE) {
            IS_PLAY_SOUND = false;
        }
    }

    protected override bool ISDElBlock() {
        return true;
    }

    protected override bool ISMove() {
        return true;
    }

    protected override bool UseDefaultMove() {
        return true;
    }

    protected override bool CheckMatch() {
        return true;
    }
}
