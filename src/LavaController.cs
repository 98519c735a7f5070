/*
 * Lava block with staged sprites. Every DelBlock call moves it to the next stage with no
 * processed-status guard, and it also breaks itself whenever a move changes its row. ISMove stores
 * the row before the move so that OnCompleadMove can compare.
 */
using UnityEngine;
using System.Collections.Generic;

public class LavaController : BaseBlock {

    int current_level = -1;

    int current_skin;
    int max_level;
    
    List<string[]> skins;

    bool init = false;

    int old_y = 0;

    public LavaController() : base() {
        skins = new List<string[]>();
        skins.Add(new string[]{"lava_0_0","lava_1_0","lava_2_0"});
        skins.Add(new string[]{"lava_0_1","lava_1_1","lava_2_1"});
        skins.Add(new string[]{"lava_0_2","lava_1_2","lava_2_2"});
    }

	void Start () {
        // A missing level is treated as 1, so a single hit removes the lava.
        if (Data.DestroyLevel == 0) {
            Debug.Log("Eror Setup Destroy Level LAVA BLOCk");
            Data.DestroyLevel = 1;
        }
        current_skin = Random.Range(0, skins.Count);
        
        max_level = Data.DestroyLevel;
		ChangeIcon();
	}

    void ChangeIcon() {
        current_level++;
        if (current_level < skins[current_skin].Length) {
            if (init) {
                ReplaceSprite("background", skins[current_skin][current_level]);
            } else {
                CreateSprite("background", skins[current_skin][current_level]);
                init = true;
            }
        }
    }
    
    protected override void DelBlockInData() {
        DestroyObject(gameObject);
    }

    
    protected override void DelBlock(bool startblock, bool searchneighbors) {

        ChangeIcon();

        // With DestroyLevel 2, Start shows stage 0, the first hit shows stage 1, and the second
        // shows stage 2 and removes the block.
        if(current_level == max_level){
            GPC.DelBlock(this);
        }
        ManagerEffect.ShowEffect("CFX_FlameC", new Position(this));

        if (GameObject.Find("LavaGone") == null)
            GameAudio.Play("LavaGone");

    }

    protected override bool ISMove() {
        // Stores the row as a side effect each time the move check runs.
        old_y = Data.Y;
        return true;
    }

    protected override bool UseDefaultMove() {
        return true;
    }

    protected override void OnCompleadMove() {
        // Any change of row during the move, such as falling from 5 to 3, destroys the lava.
        if (old_y != Data.Y) {
            DestroyObject(true, false);
        }
    }


}
