/*
 * Places a block's object on the grid from its BlockData cell and names it after that cell. Ids
 * starting with "regular_block" also get the REGULAR type, a color parsed from the id, the
 * matching sprite and an enabled color-block component. Other ids keep their type, color and
 * sprite.
 */
using UnityEngine;

public class BlockSetupController : MonoBehaviour {

    private BlockData bd;

    public void Setup(BlockData block) {
        bd = block;
        Vector3 curPosition = transform.localPosition;
        float minX = -4.0f * LevelsData.OFFSET_X;
        float minY = -4.0f * LevelsData.OFFSET_Y;
        // Column 4 lands at x = 0, and each row sits 0.001 further toward negative z than the one
        // below it.
        curPosition.x = minX + bd.X * LevelsData.OFFSET_X;
        curPosition.y = minY + bd.Y * LevelsData.OFFSET_Y;
        curPosition.z -= bd.Y * 0.001f;
        transform.localPosition = curPosition;
        name = "block (" + bd.X + "," + bd.Y + ")";
        SetupColorAndType(block.ID);
    }

    private void SetupColorAndType(string id) {
        if (id.Length >= "regular_block".Length && id.Substring(0, "regular_block".Length) == "regular_block") {
            bd.type = BlockData.BLOCK_TYPE.REGULAR;
            bd.color = THHelper.ParseColor(id);
            string name_sprite = THHelper.GenSpriteName(bd.color).sprite_name;
            GetComponent<tk2dSprite>().SetSprite(name_sprite);
            GetComponent<ColorBlockController>().enabled = true;
            return;
        }
	}
}
