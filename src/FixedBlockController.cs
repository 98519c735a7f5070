/*
 * Immovable wall block that draws an optional wall texture at layer 300, shifted half a cell left
 * and up, and reports itself static.
 */
using UnityEngine;

public class FixedBlockController : BaseBlock{
	void Start () {
        if (Data.TextureWall != string.Empty && Data.TextureWall != null){
            CreateSprite("background", Data.TextureWall, 300.0f, -(LevelsData.OFFSET_X/2), (LevelsData.OFFSET_Y/2));
        }
    }

    protected override bool IsBlockStatic() {
        return true;
    }

    protected override void DelBlockInData() {
        DestroyObject(this.gameObject);
    }
}
