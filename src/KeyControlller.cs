/*
 * Key block whose match check always succeeds. Removing it raises OnUnlock on every call, plays
 * the opening sound only the first time and deletes the block through the controller.
 */
using UnityEngine;

public class KeyControlller : BaseBlock {
    
	// Use this for initialization
	void Start () {
        CreateSprite("background","lock_key");
		InitButton();
	}
    
    bool key_open = false;

    protected override void DelBlock(bool startblock, bool searchneighbors) {
        EventManager.CreateEvent("OnUnlock",this);

        if (!key_open) {
            GameAudio.Play("OpenKey");
            key_open = true;
        }

        GPC.DelBlock(this);
    }

    protected override void DelBlockInData() {
        DestroyObject(gameObject);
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
