/*
 * Static wooden plank that loses one stage per hit and is deleted when the stage reaches
 * Data.DestroyWoodenLevel. There is only one skin row, so the random pick always returns 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class WoodPlankController : BaseBlock {

    int current_level = -1;

    int current_skin;
    int max_level;

    List<string[]> skins;

    bool init = false;

    public WoodPlankController() : base() {
        skins = new List<string[]>();
        skins.Add(new string[]{"wooden_planks_0","wooden_planks_1","wooden_planks_2"});
    }

    protected override bool ISDElBlock() {
        return true;
    }
    protected override void DelBlockInData() {
        DestroyObject(gameObject);
    }
    protected override bool IsBlockStatic() {
        return true;
    }

	// Use this for initialization
	void Start () {
	    // A level of 0 is logged and the plank is removed at once.
	    if (Data.DestroyWoodenLevel == 0) {
            Debug.Log("Eror Setup Destroy Level WOODEN PLANK");
            GPC.DelBlock(this);
            return;
        }
        current_skin = Random.Range(0, skins.Count);
        
        max_level = Data.DestroyWoodenLevel;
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


    protected override void DelBlock(bool startblock, bool searchneighbors) {

        // This method never sets Already_Processed itself; the check only skips a plank that is
        // already marked.
        if (GetStatus == BlockStatus.Already_Processed) {
            return;
        }
        ChangeIcon();

        // For example, with level 2 the second hit shows wooden_planks_2 and deletes the plank.
        if(current_level == max_level){
            GPC.DelBlock(this);
        }
        ManagerEffect.ShowEffect("CFX_Flash", new Position(this));

        // The sound is skipped while any object named WoodCracks exists in the scene.
        if (GameObject.Find("WoodCracks") == null)
            GameAudio.Play("WoodCracks");
    }

}
