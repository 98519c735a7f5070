/*
 * Ice block that cracks in stages. Start picks one of three skin rows at random and shows stage 0.
 * Each accepted hit moves to the next stage sprite, plays smoke and a sound, and deletes the block
 * once the stage reaches Data.DestroyLevel. Hits that come through a match count only if the last
 * downward move found the cell above empty, which BlockPreMove stores in del_ok; OnFellOnTop also
 * breaks the block when that flag is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class IceController : BaseBlock {
    
    /// <summary>
    /// Starts at -1, so the first ChangeIcon call lands on stage 0.
    /// </summary>
    int current_level = -1;
    
    int current_skin;
    int max_level;

    List<string[]> skins;

    bool init = false;

    public IceController() : base() {
        skins = new List<string[]>();
        skins.Add(new string[]{"ice_0_2","ice_1_2","ice_2_2"});
        skins.Add(new string[]{"ice_0_1","ice_1_1","ice_2_1"});
        skins.Add(new string[]{"ice_0_0","ice_1_0","ice_2_0"});
    }

	void Start () {
        // A DestroyLevel of 0 is logged and the block is removed at once.
        if (Data.DestroyLevel == 0) {
            Debug.Log("Eror Setup Destroy Level ICE BLOCK");
            GPC.DelBlock(this);
            return;
        }
        current_skin = Random.Range(0, skins.Count);
        
        max_level = Data.DestroyLevel;
		ChangeIcon();	
	}

    void ChangeIcon() {
        current_level++;
        // Stages past the third keep the last sprite. With DestroyLevel 3, hits one and two show
        // stages 1 and 2, and the third hit deletes the block without changing the sprite.
        if (current_level < skins[current_skin].Length) {
            if (init) {
                ReplaceSprite("background", skins[current_skin][current_level]);
            } else {
                CreateSprite("background", skins[current_skin][current_level]);
                init = true;
            }
        }
    }
    

    bool del_ok = false;

    protected override void BlockPreMove(MoveVert ver_move) {
        if (ver_move == MoveVert.Down) {
            if (GPC.GetBlock(Data.X, Data.Y + 1) == null) {
                del_ok = true;
            } else {
                del_ok = false;
            }
        } else {
            del_ok = false;
        }
    }

    protected override void OnFellOnTop() {
        if (del_ok) {
            DestroyObject(true, false);
        }
    }
    
    protected override bool ISDElBlock() {
        return true;
    }
    protected override void DelBlockInData() {
        DestroyObject(gameObject);
    }
    protected override void DelBlock(bool startblock, bool searchneighbors) {
        // When both flags are false the hit always counts; any other call counts only if del_ok is
        // set.
        if(!startblock && !searchneighbors){}
        else if(!del_ok){ return; }

        // Already_Processed stops a second hit in the same pass from moving the stage on twice.
        if(GetStatus == BlockStatus.Already_Processed){
            return;
        }

        GPC.UseBlock(this);

        SetStatus = BlockStatus.Already_Processed;
        ChangeIcon();
        ManagerEffect.ShowEffect("CFX_SmokePuffs",  new Position(this));

        if(current_level == max_level){
            GPC.DelBlock(this);
        }

        // The sound is skipped while any object named IceBlockCrack exists in the scene.
        if (GameObject.Find("IceBlockCrack") == null)
            GameAudio.Play("IceBlockCrack");
    }

    protected override bool ISMove() {
        return true;
    }
    
    protected override bool UseDefaultMove() {
        return true;
    }
}
