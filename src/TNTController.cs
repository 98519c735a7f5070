/*
 * Coloured bomb block whose sprite name comes from its colour; for example, colour Red gives
 * "tnt_red". When it goes off it plays an explosion, deletes itself, and destroys every
 * destroyable normal block of the same colour in the visible rows, moving each one's obstacle lock
 * on as well.
 */
using UnityEngine;

public class TNTController : BaseBlock {
    
    public TNTController() {
    }
    
	// Use this for initialization
	void Start () {
        string pref_skin = Data.color.ToString().ToLower();
        string skin_n = "tnt_"+pref_skin;

        CreateSprite("background", skin_n, 0.1f);
        InitButton();
	}

    protected override void DelBlockInData() {
        DestroyObject(gameObject);
    }

    protected override void DelBlock(bool startblock, bool searchneighbors) {
        
        GameAudio.Play("BombExplosion");
        
        ManagerEffect.ShowEffect("CFX_SmokeExplosionAlt",  new Position(this));
        GPC.DelBlock(this);

        // Scans the rows from CurrentLevel up to, but not including, CurrentLevel plus the screen
        // height, across the full field width.
        for (int y = GPC.CurrentLevel; y < GPC.CurrentLevel+GameProcessController.ScreenSizeHeight ;y++) {
            for (int x = 0; x < GPC.lvlSettings.field_width; x++) {
                var block = GPC.GetBlock(x, y);
                if (block != null && 
                    block.CheckDestroy() && 
                    block.Data.type == BlockData.BLOCK_TYPE.NORMAL && 
                    block.Data.color == Data.color) {
                    ManagerEffect.ShowEffect("CFX_SmokeExplosionAlt",  new Position(block));
                    
                    block.DestroyObject(false, false);
                    block.GetObstacles.PreUnLock();
                }
            }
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
