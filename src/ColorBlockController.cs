/*
 * Coloured block that shows its colour sprite and an optional multiplier. It matches same-coloured
 * NORMAL neighbours or gnomes trapped in its colour, and its deletion spreads through the
 * connected group of that colour.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorBlockController : BaseBlock{
	
	// Use this for initialization
	void Start () {
        var color_sprite = THHelper.GenSpriteName(Data.color);
        CreateSprite("background", color_sprite.sprite_name, 0.0f);
        // Values above 2 are clamped in the data itself, so no sprite above multiplier_2 is ever
        // requested.
        if (Data.Multiplier > 1){
            if (Data.Multiplier > 2){
                Data.Multiplier = 2;
            }
            CreateSprite("multiplier", "multiplier_" + Data.Multiplier, 1.0f);
        }
        add_sprite = color_sprite.sprite_add;
        InitButton();
    }

    protected override void DelBlockInData() {
        DestroyObject(gameObject);
        ManagerEffect.ShowEffect("CFX_Hit_B " + Data.color, new Position(this));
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

    /// <summary>
    /// Only orthogonal neighbours count: a match-locked gnome trapped in this colour, or an
    /// unlocked, destroyable NORMAL block of the same colour.
    /// </summary>
    protected override bool CheckMatch() {
        var of_blocks = GetNeighoringBlock();
        
        foreach (var of_block in of_blocks){
            if (of_block.Data.type == BlockData.BLOCK_TYPE.GNOME && of_block.GetObstacles.GetLockMatch && 
                of_block.Data.ColorTrapped == Data.color){
                return true;
            }
            if (!of_block.GetObstacles.GetLockMatch && of_block.CheckDestroy() && of_block.Data.color == Data.color 
                && of_block.Data.type == BlockData.BLOCK_TYPE.NORMAL) {

                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A block that is still moving is left alone. With searchneighbors false, the block simply
    /// leaves the field.
    /// </summary>
    protected override void DelBlock(bool startblock, bool searchneighbors){
        if (GetStatus == BlockStatus.Moved){
            return; 
        }

        if (!searchneighbors){
            GPC.DelBlock(this);
            return;
        }

        var of_blocks = GetNeighoringBlock();
        bool is_self_del = false;

        // Нужно для того чтобы разных деревянных ящиков, била одна и таже группа
        // Так как деревянные ящики не могут быть менее чем в 1 блоке друг от друга
        if (!startblock){
            // A chained block removes itself at once. The start block waits until a matching
            // neighbour shows that the tap formed a group.
            GPC.DelBlock(this);
        }

        List<BaseBlock> special_destroy = new List<BaseBlock>();
        List<BaseBlock> only_destroy = new List<BaseBlock>();
        foreach (var of_block in of_blocks) {
            if (of_block.GetStatus == BlockStatus.Moved){
                continue;
            }

            // Если гном заблокирован твоим цветом, то добавить его в лист без сохранения цвета
            if ((of_block.CheckDestroy() || of_block.Data.type == BlockData.BLOCK_TYPE.GNOME) && ((of_block.Data.color == Data.color && 
                of_block.Data.type == BlockData.BLOCK_TYPE.NORMAL) || 
                (of_block.Data.type == BlockData.BLOCK_TYPE.GNOME && of_block.Data.ColorTrapped == Data.color && of_block.GetObstacles.GetLockMatch))) {

                // The start block deletes itself on the first matching neighbour that is unlocked
                // or is a gnome trapped in its colour.
                if (!is_self_del && startblock) {
                    if (!of_block.GetObstacles.GetLockMatch || (of_block.Data.type == BlockData.BLOCK_TYPE.GNOME && of_block.Data.ColorTrapped == Data.color)){
                        GPC.DelBlock(this);
                        is_self_del = true;
                    }
                }

                // Locked matches are held back for the end. Unlocked matches are destroyed with a
                // neighbour search, which runs this method again from them and so spreads through
                // the group.
                if (of_block.GetObstacles.GetLockMatch){
                    only_destroy.Add(of_block);
                    continue;
                }
                else{
                    // Потому что тогда эти деревянные ящики не будут считаться ячейки с двумя большими ящиками
                    of_block.DestroyObject(false, true);
                }
            }

            if ((of_block.CheckDestroy() && of_block.GetObstacles.GetLockMatch)){
                only_destroy.Add(of_block);
            }
            else{
                // Gnomes trapped in this colour are collected even when not locked. Destroyable
                // wooden planks are set aside for their own pass.
                if (of_block.Data.type == BlockData.BLOCK_TYPE.GNOME && of_block.Data.ColorTrapped == Data.color){
                    only_destroy.Add(of_block);
                }

                if (of_block.CheckDestroy() && of_block.Data.type == BlockData.BLOCK_TYPE.WOODEN_PLANK){
                    special_destroy.Add(of_block);
                }
            }
        }
        
        // Потому что надо сначало проверить а один ли такой ящик соседствует с этим цветом
        if (!startblock || is_self_del){
            // Both held-back lists act only for a chained block or a start block that matched, so
            // a lone tap leaves them untouched.
            foreach (var of_block in special_destroy) {
                of_block.DestroyObject(true, false);
                GPC.UseBlock(of_block);
            }
        }
        
        // Те деревянные ящики которые надо просто уничтожить потому что тут два из них
        foreach (var of_block in only_destroy) {
            // Gnomes are only pre-unlocked; other held-back blocks are destroyed with a neighbour
            // search.
            if (!startblock || is_self_del){
                if (of_block.Data.type == BlockData.BLOCK_TYPE.GNOME) {
                    of_block.GetObstacles.PreUnLock();
                }
                else{
                    of_block.DestroyObject(false, true);
                }
            }
        }
    }
}
