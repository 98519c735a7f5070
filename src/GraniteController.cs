/*
 * Static granite obstacle that shows one of three random granite sprites, but only when a wall
 * texture is set, and destroys its GameObject when it is removed from the data.
 */
using UnityEngine;

public class GraniteController : BaseBlock {
    
	// Use this for initialization
	void Start () {
		if(Data.TextureWall != string.Empty && Data.TextureWall != null)
			CreateSprite("background","obstackle_granite_"+UnityEngine.Random.Range(0,3),0f);
	}
    
    protected override bool IsBlockStatic() {
        return true;
    }

    protected override void DelBlockInData() {
        DestroyObject(gameObject);
    }
    
}
