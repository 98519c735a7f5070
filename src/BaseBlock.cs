/*
 * Base component for one cell of the game field. It places itself from the grid coordinates in its
 * BlockData and owns an obstacle manager that can lock matches and moves. Its public match, move
 * and destroy calls pass through that manager to virtual hooks that subclasses override. Create
 * picks the subclass from the block type and wires it to the GameProcessController, which handles
 * all neighbour lookups and grid moves. A move runs in two stages: DefaultMoveLeft or
 * DefaultMoveDown scan the field and update the grid position at once, then an iTween animation
 * calls CompleadMove when it ends.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class BaseBlock : MonoBehaviour{
    public int count1;
    public int count2;
    /// <summary>
    /// Awake and Active are given Sleep's value, so they compare equal to Sleep; Moved and the
    /// later members follow on from it.
    /// </summary>
    public enum BlockStatus{
        Sleep,          // Блок может исчезнуть
        Awake = Sleep,
        Active = Sleep,
        Moved,          // Блок двигается и можно сделать NoGeneration сразу
        Destroy,        // Блок ломается но его нельзя использовать как NoGeneration
        Already_Processed,
        Immediate_Destroy   // Блок пропадает немердленно, и его можно использовать как замену блоку который пропадает.
    }

    public enum MoveVert{
        Left,
        Down
    }

    public BlockStatus _status;
    private ManagerObstacle _manager;
    public BlockData _data;
    private GameProcessController _gpc;
    private float start_z;
    private tk2dButton _btn;
    public string add_sprite = string.Empty;

    /// <summary>
    /// These statics are shared by all blocks and loaded lazily: the camera and the button prefab
    /// on the first InitButton call, the sprite prefab on the first CreateSprite call.
    /// </summary>
    private static Camera gameFieldCamera = null;
    public static object ButtonPrefab = null;
    public static object SpriteLoadedPrefab = null;
    /// <summary>
    /// The four orthogonal offsets, in the order left, right, +Y, -Y.
    /// </summary>
    public static readonly Vector2[] neighboring_vectors = new Vector2[] { 
        new Vector2(-1, 0), new Vector2(1, 0),new Vector2( 0, 1), new Vector2(0, -1) 
    };

    /// <summary>
    /// The orthogonal offsets followed by the four diagonals; results keep this order.
    /// </summary>
    public static readonly Vector2[] neighboring_vectors_ext = new Vector2[] { 
        new Vector2(-1, 0), new Vector2(1, 0),new Vector2( 0, 1), new Vector2(0, -1),
        new Vector2( -1, -1), new Vector2( -1, 1), new Vector2( 1, -1), new Vector2( 1, 1)
    };

    /// <summary>
    /// Child sprites keyed by a name the caller chooses; each name holds at most one sprite.
    /// </summary>
    private Dictionary<string, tk2dSprite> sprites = new Dictionary<string, tk2dSprite>();

    /// <summary>
    /// The obstacle manager gets Pre_Move before the subclass hook runs.
    /// </summary>
    public void PreMove(MoveVert ver){
        GetObstacles.OnAction(ManagerObstacle.ActionType.Pre_Move, ver);
        BlockPreMove(ver);
    }

    public bool IsStaticBlock(){
        return IsBlockStatic();
    }

    public void FellOnTop(){
        OnFellOnTop();
    }

    public bool CheckDestroy(){
        return ISDElBlock();
    }

    public void DelGameObject(){
        DelBlockInData();
    }

    // Пытается уничтожит блок, если нельзя, то будет что-то делать
    public void DestroyObject(bool startblock, bool searchneighboors){
        // A gnome that starts the chain while match-locked skips Pre_Match and goes straight to
        // DelBlock.
        if (startblock && Data.type == BlockData.BLOCK_TYPE.GNOME && GetObstacles.GetLockMatch){
            DelBlock(startblock, searchneighboors);
            return;
        }

        // Pre_Match can change the lock, so the lock is read again after it. A block that is still
        // locked is not deleted, but it still gets Post_Match when it is not the start block.
        GetObstacles.OnAction(ManagerObstacle.ActionType.Pre_Match, null);
        if (!GetObstacles.GetLockMatch){
            DelBlock(startblock, searchneighboors);
        }
        // На старте будет вызвано в другом месте
        if (!startblock){
            GetObstacles.OnAction(ManagerObstacle.ActionType.Post_Match, null);
        }
    }

    public bool CheckBlockMatch(){
        if (GetObstacles.GetLockMatch){
            return false;
        }

        return CheckMatch();
    }

    public bool CheckMove(){
        if (GetObstacles.GetLockMove){
            return false;
        }

        return ISMove();
    }

    /// <summary>
    /// start_offset is -1 for a free slide; any other value forces a slide of up to that many cells
    /// (see DefaultMoveLeft).
    /// </summary>
    public bool MoveLeft(int start_offset){
        bool retval = false;
        if (!GetObstacles.GetLockMove){
            retval = BlockMoveLeft(start_offset);
        }

        // Post_Move fires even when the move was locked or found no room.
        GetObstacles.OnAction(ManagerObstacle.ActionType.Post_Move, null);
        return retval;
    }

    public bool MoveDown(){
        bool retval = false;
        if (!GetObstacles.GetLockMove){
            retval = BlockMoveDown();
        }

        GetObstacles.OnAction(ManagerObstacle.ActionType.Post_Move, null);
        return retval;
    }

    /// <summary>
    /// Default hooks: a subclass that overrides none of them never matches, moves, counts as
    /// destroyable or is static.
    /// </summary>
    protected virtual bool CheckMatch(){ return false; }
    protected virtual void BlockPreMove(MoveVert ver_move){}
    protected virtual bool IsBlockStatic(){ return false; }
    protected virtual void OnClick(){}
    protected virtual bool ISDElBlock(){ return false;}
    protected virtual void OnFellOnTop(){ }
    protected virtual void DelBlockInData(){ }
    protected virtual void DelBlock(bool startblock, bool searchneighbors){}
    protected virtual bool ISMove(){ return false; }
    protected virtual bool UseDefaultMove() { return false; }

    protected virtual bool BlockMoveLeft(int start_offset){
        if (UseDefaultMove()){
            return DefaultMoveLeft(start_offset);
        }
        return false;
    }

    protected virtual bool BlockMoveDown(){
        if (UseDefaultMove()){
            return DefaultMoveDown();
        }
        return false;
    }
    protected virtual void OnCompleadMove() {}


    public BlockStatus GetStatus{ get {return _status; }}
    public ManagerObstacle GetObstacles { get { return _manager; } }
    public BlockStatus SetStatus { set { _status = value; } }
    public GameProcessController GPC{ get { return _gpc; } }
    public BlockData Data{ get { return _data; } }


    public static BaseBlock Create(GameProcessController gpc, BlockData block){

        // This changes the caller's BlockData itself, so the block keeps the RUNE_BLOCK type
        // afterwards.
        if (block.type == BlockData.BLOCK_TYPE.NORMAL && block.Rune){
            block.type = BlockData.BLOCK_TYPE.RUNE_BLOCK;
        }

        if (block.type == BlockData.BLOCK_TYPE.UNKNOWN){
            return null;
        }
        else if (block.type == BlockData.BLOCK_TYPE.NO_GENERATION){
            // This controller is built with new and only gets SetupData, so no placement and no
            // obstacle manager come from this method.
            var blk = new NoGenerationController();
            blk.SetupData(gpc, block);
            return blk;
        }

        // Every other type gets a new GameObject tagged Block under the controller;
        // THHelper.GetControllerType chooses the component type.
        GameObject new_block = new GameObject();
        new_block.tag = "Block";
        new_block.transform.parent = gpc.transform;
        var retval = new_block.AddComponent(THHelper.GetControllerType(block.type)) as BaseBlock;
        retval.Setup(gpc, block);
        return retval;
    }

    private void SetupData(GameProcessController gpc, BlockData block){
        _data = block;
        _gpc = gpc;
    }

    private void Setup(GameProcessController gpc, BlockData block){
        SetupData(gpc, block);

        // Grid to local position: x = (X - 4) * OFFSET_X, so column 4 sits at x 0; y works the
        // same way.
        Vector3 pos = transform.localPosition;
        float offsetx = -4 * LevelsData.OFFSET_X;
        float offsety = -4 * LevelsData.OFFSET_Y;
        pos.x = offsetx + Data.X * LevelsData.OFFSET_X;
        pos.y = offsety + Data.Y * LevelsData.OFFSET_Y;
        // start_z keeps the unshifted z. The z is then lowered by Y*0.1 + X*0.01, so cell (3,2)
        // goes 0.23 lower; later rows get lower z than earlier ones.
        start_z = pos.z;
        pos.z -= Data.Y * 0.1f + Data.X * 0.01f;
        transform.localPosition = pos;

        // The number in the name is the cell index X + Y * field_width.
        name = "block (" + Data.X + "," + Data.Y + ") (" + (Data.X + Data.Y*GPC.lvlSettings.field_width) +") Type: " + Data.type;

        // The obstacle manager is created last, once Data is set; every lock check reads through
        // it.
        _manager = new ManagerObstacle(this);
    }

    /// <summary>
    /// A click is ignored unless the controller reports the block's position as visible. Otherwise
    /// the subclass reacts before the OnClickBlock event is sent.
    /// </summary>
    private void OnBtn(tk2dButton btn){
        if (GPC.IsPositionVisible(this)){
            OnClick();
            EventManager.CreateEvent("OnClickBlock", this);
        }
    }

    /// <summary>
    /// Returns the cached button if there is one. If the prefab cannot be loaded, it returns null
    /// and makes no button.
    /// </summary>
    public tk2dButton InitButton(){
        if (_btn != null){
            return _btn;
        }

        if (ButtonPrefab == null){
            ButtonPrefab = Resources.Load("Prefabs/gameplay2/button");
        }

        if (ButtonPrefab != null){
            if (gameFieldCamera == null){
                gameFieldCamera = GameObject.Find("GameFieldCamera").camera;
            }

            var new_btn = Instantiate((GameObject)ButtonPrefab) as GameObject;
            new_btn.transform.parent = transform;
            new_btn.transform.localPosition = Vector3.zero;
            new_btn.transform.localRotation = Quaternion.identity;
            // The button takes the x and y scale of the game field, like the sprites do.
            new_btn.transform.localScale = new Vector3(ReffilingGame.gameField.transform.localScale.x, ReffilingGame.gameField.transform.localScale.y, 1.0f);
            new_btn.name = "Button";
            _btn = new_btn.GetComponent<tk2dButton>();
            _btn.viewCamera = gameFieldCamera;
            _btn.ButtonDownEvent += OnBtn;
        }

        return _btn;
    }

    /// <summary>
    /// Removing a name that is absent does nothing.
    /// </summary>
    public void DestroySprite(string name){
        if (sprites.ContainsKey(name)){
            DestroyObject(sprites[name].gameObject);
        }
        sprites.Remove(name);
    }

    /// <summary>
    /// Does nothing when no sprite is stored under that name.
    /// </summary>
    public void ReplaceSprite(string name, string sprite){
        if (sprites.ContainsKey(name)){
            sprites[name].SetSprite(sprite);
        }
    }

    public tk2dSprite GetSprite(string name){
        if (sprites.ContainsKey(name)){
            return sprites[name];
        }
        return null;
    }

    public tk2dSprite CreateSprite(string name, string sprite, float layer = 0f) {
        return CreateSprite(name, sprite, layer, 0.0f, 0.0f);
    }

    /// <summary>
    /// Returns null when the name is already taken or the prefab is missing, so an existing sprite
    /// is never replaced.
    /// </summary>
    public tk2dSprite CreateSprite(string name, string sprite, float layer, float pos_x, float pos_y){
        if (SpriteLoadedPrefab == null){
            SpriteLoadedPrefab = Resources.Load("Prefabs/gameplay2/sprite");
        }

        if (!sprites.ContainsKey(name) && SpriteLoadedPrefab != null){
            var new_sprite = Instantiate((GameObject)SpriteLoadedPrefab) as GameObject;
            new_sprite.transform.parent = transform;
            // The layer maps to local z = -layer * 0.01, so layer 1 sits 0.01 lower in z than
            // layer 0.
            new_sprite.transform.localPosition = new Vector3(pos_x, pos_y, -layer*0.01f);
            new_sprite.transform.localRotation = Quaternion.identity;
            new_sprite.transform.localScale = new Vector3(ReffilingGame.gameField.transform.localScale.x, ReffilingGame.gameField.transform.localScale.y, 1.0f);
            new_sprite.name = "Sprite: " + sprite;
            var spr = new_sprite.GetComponent<tk2dSprite>();
            spr.SetSprite(sprite);
            sprites.Add(name, spr);
            return spr;
        }

        return null;
    }

    /// <summary>
    /// The extended neighbour set, with this block added last.
    /// </summary>
    public BaseBlock[] GetNeighoringBlockExtandMain(){
        List<BaseBlock> of_blocks = new List<BaseBlock>(GetBlockInVector(neighboring_vectors_ext));
        of_blocks.Add(this);
        return of_blocks.ToArray();
    }

    public BaseBlock[] GetNeighoringBlock() {return GetBlockInVector(neighboring_vectors); }
    public BaseBlock[] GetNeighoringBlockExt(){  return GetBlockInVector(neighboring_vectors_ext); }

    /// <summary>
    /// Looks up each offset cell through the controller. It keeps only non-null blocks whose cell
    /// is not a key in GPC.currentmap.
    /// </summary>
    private BaseBlock[] GetBlockInVector(Vector2[] vectors){
        List<BaseBlock> blocks_around = new List<BaseBlock>();

        foreach (var neighbor in vectors){
            var block = GPC.GetBlock(Data.X + neighbor.x, Data.Y + neighbor.y);
            if (block != null && !GPC.currentmap.ContainsKey(new Position(block.Data.X, block.Data.Y))){
                blocks_around.Add(block);
            }
        }

        return blocks_around.ToArray();
    }

    /// <summary>
    /// Only animates; Data.X must already hold the new column. When the tween ends, iTween calls
    /// CompleadMove by name on this object.
    /// </summary>
    public void MoveObjectleft(float offset){
        SetStatus = BlockStatus.Moved;
        // The factor is (16 - offset) / 16. For offset 2 it is 0.875, giving a speed of 750 * 2 *
        // 0.875 = 1312.5, so a longer slide moves faster but not in proportion.
        float computing = ((1 + (8.0f - offset) + 7.0f) / 16.0f);
        iTween.MoveTo(base.gameObject, iTween.Hash("x", transform.localPosition.x + offset * -LevelsData.OFFSET_X, "oncomplete", "CompleadMove",
            "oncompletetarget", base.gameObject, "easetype", "linear", "isLocal", true, "speed", 750.0f * offset * computing));
    }

    /// <summary>
    /// Uses the same speed factor with base 300, so offset 2 gives 525.
    /// </summary>
    public void MoveObjectDown(float offset) {
        SetStatus= BlockStatus.Moved;
        Vector3 pos = gameObject.transform.localPosition;
        // Depth is recomputed from start_z and the updated Data. For X 3 and Y 2 this gives
        // start_z - 0.23, so the depth matches the new row.
        pos.z = start_z - (Data.Y * 0.1f + Data.X * 0.01f);
        gameObject.transform.localPosition = pos;

        float computing = ((1 + (8.0f - offset) + 7.0f) / 16.0f);
        iTween.MoveTo(base.gameObject, iTween.Hash("y", transform.localPosition.y + offset * -LevelsData.OFFSET_Y, "oncomplete", "CompleadMove",
            "oncompletetarget", base.gameObject, "easetype", "easeOutBounce", "isLocal", true, "speed", 300.0f * offset * computing));
    }


    /// <summary>
    /// Reached only through iTween's oncomplete message, so its name must match that string.
    /// </summary>
    private void CompleadMove(){
        GetObstacles.OnAction(ManagerObstacle.ActionType.CompleadMove, null);

        OnCompleadMove();
        // A block marked Destroy while it moved keeps that status; any other status goes back to
        // Sleep.
        if (GetStatus != BlockStatus.Destroy) {
            SetStatus = BlockStatus.Sleep;
        }

        EventManager.CreateEvent("compleadmove", this);
    }

    /// <summary>
    /// Scans left one cell at a time and counts the empty cells it can slide into. For example, a
    /// block at (5,0) on CurrentLevel 0, with cells 4 and 3 empty and cell 2 filled, gets offset 2.
    /// </summary>
    protected bool DefaultMoveLeft(int start_offset) {
        SetStatus = BlockStatus.Moved;
        BaseBlock block = null;
        BaseBlock neighbor_down = null;
        BaseBlock current_down = null;
        int offset_block = 0;
        int current_line = 0;
        do {
            current_line = Data.X - 1 - offset_block;
            // Column 0 is the left edge, so the scan stops there.
            if (current_line < 0) {
                break;
            }

            block = GPC.GetBlock(current_line, Data.Y);
            neighbor_down = GPC.GetBlock(current_line, Data.Y - 1);
            current_down = GPC.GetBlock(Data.X - offset_block, Data.Y - 1);

            // A step is allowed on the CurrentLevel row, in a forced move, or when the cell under
            // the column reached so far holds a static block. Unless the move is forced, the cell
            // below the target must also be empty or static.
            if ((Data.Y == GPC.CurrentLevel || start_offset != -1) || current_down != null && current_down.IsBlockStatic()) {
                if (block == null) {
                    if (start_offset != -1 || neighbor_down == null || neighbor_down.IsBlockStatic()) {
                        offset_block++;
                    } else{
                        break;
                    }
                } else {
                    break;
                }
            } else {
                break;
            }

        } while (block == null);

        // A forced move never goes further than start_offset.
        if (offset_block > start_offset && start_offset != -1){
            offset_block = start_offset;
        }

        // MoveTo gets the old cell before Data.X changes. The block directly above, if it may move
        // and is idle, then gets a forced move of the same offset, so a stack slides together.
        if (offset_block != 0) {
            GPC.MoveTo(Data.X, Data.Y, Data.X - offset_block, Data.Y);
            var up_block = GPC.GetBlock(Data.X, Data.Y + 1);
            if (up_block != null){
                if (up_block.CheckMove() && up_block.GetStatus == BlockStatus.Sleep){
                    up_block.MoveLeft(offset_block);
                }
            }
            Data.X -= offset_block;
            name = "block (" + Data.X + "," + Data.Y + ") (" + (Data.X + Data.Y*GPC.lvlSettings.field_width) + ")";
            MoveObjectleft(offset_block);
            return true;
        }
        // No room: the status returns to Sleep without any animation.
        SetStatus = BlockStatus.Sleep;
        return false;
    }

    /// <summary>
    /// Scans down, counting empty cells until it meets a block, row 0 or a row below
    /// GPC.CurrentLevel. For example, a block at Y 5, with row 4 NO_GENERATION2, row 3 empty and
    /// row 2 filled, falls to row 3.
    /// </summary>
    protected bool DefaultMoveDown() {
        SetStatus = BlockStatus.Moved;
        BaseBlock block = null;
        int offset_block = 0;
        int current_line = 0;
        do {
            current_line = Data.Y - 1 - offset_block;
            if (current_line < 0) {
                break;
            }

            if (current_line < GPC.CurrentLevel){
                break;
            }

            block = GPC.GetBlock(Data.X, current_line);

            // A run of NO_GENERATION2 blocks is passed over only when an empty cell lies directly
            // under it. The run's length is then added, and the empty cell below adds one more.
            if (block != null && block.Data.type == BlockData.BLOCK_TYPE.NO_GENERATION2){
                int NoGeneration2_counter = 0;
                while (true){
                    int current_line2 = Data.Y - 1 - offset_block - NoGeneration2_counter;
                    // If the run reaches the floor, block stays a NO_GENERATION2, so the outer
                    // loop ends without counting it.
                    if ((current_line2 < 0) || (current_line2 < GPC.CurrentLevel)){
                        break;
                    }
                    block = GPC.GetBlock(Data.X, current_line2);
                    if (block == null){
                        offset_block += NoGeneration2_counter;
                        break;
                    }
                    else if (block != null && block.Data.type == BlockData.BLOCK_TYPE.NO_GENERATION2){
                        NoGeneration2_counter += 1;
                    }
                    else{
                        break;}
                }
            }

            if (block == null) {
                offset_block += 1;
            }

        } while (block == null);

        if (offset_block != 0) {
            // As in DefaultMoveLeft, MoveTo gets the old cell before Data.Y is lowered.
            GPC.MoveTo(Data.X, Data.Y, Data.X, Data.Y - offset_block);
            Data.Y -= offset_block;
            name = "block (" + Data.X + "," + Data.Y + ") (" + (Data.X + Data.Y*GPC.lvlSettings.field_width) + ")";
            MoveObjectDown(offset_block);
            return true;
        }
        SetStatus = BlockStatus.Sleep;
        return false;
    }
}
