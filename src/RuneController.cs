/*
 * Rune block, horizontal or vertical according to Data.Vert, that becomes active when its two
 * neighbours on that axis share a colour and neither is locked. After each global move it fades to
 * 70% alpha while inactive and plays an effect the first time it becomes active. A hit removes the
 * destroyable neighbours and then the rune itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class RuneController : BaseBlock {

    int current_skin;

    List<string[]> skins;

    public RuneController() : base() {
        skins = new List<string[]>();
        skins.Add(new string[]{"jewel_magic_cube_horizontal_02","jewel_magic_cube_horizontal_01","jewel_magic_cube_horizontal_03"});
        skins.Add(new string[]{"jewel_magic_cube_vertical_02","jewel_magic_cube_vertical_01","jewel_magic_cube_vertical_03"});
    }

	void Start () {
        // Any value other than "horizontal" selects the vertical skins.
        current_skin = (Data.Vert == "horizontal") ? 0 : 1;

        CreateSprite("background", skins[current_skin][Random.Range(0, skins[current_skin].Length)]);
        InitButton();

        EventManager.ListenEvent("GlobalCompleadMove", OnGlobalCompleadMove);
	
	}

    void OnDestroy() {
        // Unsubscribing here stops the event manager from calling back into a destroyed rune.
        EventManager.UnlistenEvent("GlobalCompleadMove", OnGlobalCompleadMove);
    }

    bool effectShown = false;
    void OnGlobalCompleadMove(System.Object obj) {
        bool active = CheckRuneActive().Length > 0;
        if (active && !effectShown) {
            // The effect shows only on the first activation, even if the rune later turns inactive
            // and active again.
            effectShown = true;
            ManagerEffect.ShowEffect("CFX_ElectricityBall_Alt",new Position(this));
        }

        var sprite = GetSprite("background");
        var c = sprite.color;
        c.a = active ? 1f : 0.7f;
        sprite.color = c;
    }

    protected override bool ISDElBlock() {
        return true;
    }
    protected override void DelBlock(bool startblock, bool searchneighbors) {
        bool del = false;
        foreach(var block in CheckRuneActive()) {
            del = true;
            GPC.DelBlock(block);
        }
        // If no neighbour was removed, the rune stays.
        if(del)
            GPC.DelBlock(this);
    }
    BaseBlock[] CheckRuneActive() {
        var b1 = GPC.GetBlock(Data.X - 1, Data.Y);
        var b2 = GPC.GetBlock(Data.X + 1, Data.Y);

        var list = new List<BaseBlock>();
        // Vertical runes check the cells above and below instead of left and right.
        if (Data.Vert != "horizontal") {
            b1 = GPC.GetBlock(Data.X, Data.Y + 1);
            b2 = GPC.GetBlock(Data.X, Data.Y - 1);
        }

        // Colour and lock are tested on both neighbours, but only those passing CheckDestroy are
        // returned, so the list can hold just one. For example, two red neighbours of which one
        // cannot be destroyed give one entry, and that still makes the rune active.
        if (b1 != null && b2 != null && b1.Data.color == b2.Data.color 
           && !b1.GetObstacles.GetLockMatch && !b2.GetObstacles.GetLockMatch) {
            if(b1.CheckDestroy())list.Add(b1);
            if(b2.CheckDestroy())list.Add(b2);
        }

        return list.ToArray();
    }

    protected override void DelBlockInData() {
        DestroyObject(gameObject);
    }
    protected override bool CheckMatch() {
        return CheckRuneActive().Length > 0;
    }
        
} 
