/*
 * Keeps the block field as a map from cell to block and runs each turn of play on it. A click or a
 * boost arrives through the OnRefreshInput event. Blocks queued in currentmap through DelBlock and
 * UseBlock are then removed and scored by DestroyObjectInMap. Update steps a fixed cycle:
 * MovementController drops and shifts blocks, then the camera phase runs, and each phase waits for
 * its busy flag to be cleared by CompleadMoveObject or CompleadMoveCam. GetBlock only sees blocks
 * inside the 9×9 window (rows CurrentLevel to CurrentLevel + 8), so movement and matching only see
 * those blocks too.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;

/// <summary>
/// Cell coordinates used as dictionary keys; the struct's default value equality makes two
/// positions with the same x and y find the same entry.
/// </summary>
public struct Position {

    public int x;
    public int y;

    public Position(int x, int y) {
        this.x = x;
        this.y = y;
    }

    public Position(BaseBlock block) {
        x = block.Data.X;
        y = block.Data.Y;
    }

    public override string ToString() { return string.Format("({0}; {1})", x, y); }
}

public class GameProcessController : MonoBehaviour {
    /// <summary>
    /// The visible window is 9 columns by 9 rows; IsPositionVisible and the row scans use these
    /// sizes whatever the field's own size is.
    /// </summary>
    public const int ScreenSizeWidth = 9;
    public const int ScreenSizeHeight = 9; //игровая область

    public LevelSettingsData lvlSettings;

    /// <summary>
    /// The whole field by cell, which may hold null values, since MoveTo can store one. It has no
    /// initializer and must be assigned before the first OnEnable iterates it.
    /// </summary>
    public Dictionary<Position, BaseBlock> blocksData;
    /// <summary>
    /// Blocks queued during a turn, each with its status; DestroyObjectInMap acts on them and then
    /// empties it.
    /// </summary>
    public Dictionary<Position, BaseBlock> currentmap = new Dictionary<Position, BaseBlock>();

    private BoostManager boostManager;
    private ManagerMission _manager;
    private bool start;
    private bool setup;
    int start_count_box;

    /// <summary>
    /// Number of REGULAR blocks at first setup.
    /// </summary>
    public int CountStartBlock;
    private BoostManager BM;
    /// <summary>
    /// Set by the GnomeCollectComplead event unless the level refills; once true, CheckEndGame ends
    /// the match on its next call.
    /// </summary>
    private bool gnomeCollect;


    /// <summary>
    /// Lowest row index of the visible window.
    /// </summary>
    public int CurrentLevel;


    private BlockData.BLOCK_COLOR _colorBlockCollect = BlockData.BLOCK_COLOR.UNKNOWN;
    /// <summary>
    /// Raised after a click or a finished boost, and consumed by Update to start one movement
    /// cycle. It starts true, so the first Update runs a cycle without any click.
    /// </summary>
    private bool ReciveInput = true;
    public GameState StateGame = GameState.Complead;

    /// <summary>
    /// Busy flags for the block-movement and camera phases; each is set when its phase starts and
    /// cleared by CompleadMoveObject or CompleadMoveCam.
    /// </summary>
    private bool MovedObject;
    private bool MovedCam;

    public BaseBlock GetBlock(float x, float y) {
        // The casts truncate toward zero, so -0.5 maps to column 0 and passes the bounds check.
        return GetBlock((int)x, (int)y);
    }

    public BaseBlock GetBlock(int x, int y) {

        // Returns null outside the field, outside the visible window, or on an empty cell. Columns
        // past 8 are never returned, even on a wider field, because visibility caps x at
        // ScreenSizeWidth.
        if (x >= lvlSettings.field_width || y >= lvlSettings.field_height || x < 0 || y < 0)
            return null;

        if (!IsPositionVisible(x, y)) return null;

        Position p = new Position(x, y);
        if (blocksData.ContainsKey(p))
            return blocksData[p];
        else
            return null;
    }

    public BaseBlock GetBlockInData(int x, int y) {
        // Unlike GetBlock, this looks at the whole field with no bounds or visibility check.
        Position p = new Position(x, y);
        if (blocksData.ContainsKey(p))
            return blocksData[p];
        else
            return null;
    }

    public BaseBlock[] GetHorizontalLine(int y) {
        List<BaseBlock> result = new List<BaseBlock>();

        // Scans every column of the field, but GetBlock drops the cells outside the window.
        for (int x = 0; x < lvlSettings.field_width; ++x) {
            BaseBlock bb = GetBlock(x, y);
            if (bb != null)
                result.Add(bb);
        }

        return result.ToArray();
    }

    public BaseBlock[] GetVerticalLine(int x) {
        List<BaseBlock> result = new List<BaseBlock>();
        // Only the rows of the visible window are scanned.
        for (int y = CurrentLevel; y < CurrentLevel + ScreenSizeHeight; ++y) {
            BaseBlock bb = GetBlock(x, y);
            if (bb != null)
                result.Add(bb);
        }

        return result.ToArray();
    }

    
    public bool CheckBlocksDel(BaseBlock[] blocks) {
        // Every element must be non-null; the first block that reports a match ends the scan.
        foreach (BaseBlock b in blocks)
            if (b.CheckBlockMatch()) return true;
        return false;
    }

    /// <summary>
    /// Returns true when any visible block reports a match. Otherwise, if no visible block passes
    /// CheckDestroy, the result is false. If at least one does, the result is true only while
    /// CurrentLevel is 0 and a boost is active.
    /// </summary>
    public bool CheckBlockDelInWorld() {
        int count_away = 0;
        foreach (var block in blocksData.Values) {
            // Off-window blocks are skipped; null entries fall through and are ignored by the
            // guarded checks below.
            if (block != null && !(IsPositionVisible(block))) continue;

            if (block != null && block.CheckDestroy()) count_away++;
            if (block != null && block.CheckBlockMatch()) {
                return true;
            }
        }
        if (count_away == 0) return false;
        // The boost manager is looked up by object name and kept once found; a miss is retried on
        // the next call.
        if (boostManager == null) {
            GameObject gameObject_boost = GameObject.Find("BoostManager");
            if (gameObject_boost != null) {
                boostManager = gameObject_boost.GetComponent<BoostManager>();
            }
        }
        if (CurrentLevel == 0 && boostManager != null && boostManager.GetActiveBoost())
            return true;
        return false;
    }

    public int GetCountGnome() {
        int gnomeCount = 0;
        // Counts gnomes across the whole field, including rows outside the window.
        foreach (var block in blocksData.Values)
            if (block != null && block.Data.type == BlockData.BLOCK_TYPE.GNOME)
                gnomeCount++;
        return gnomeCount;
    }

    public ManagerMission GetManagerMission {
        get {
            // Found by object name on first use and cached; the getter returns null until such an
            // object exists.
            if (_manager == null) {
                GameObject _obj = GameObject.Find("ManagerMission");
                if (_obj != null) _manager = _obj.GetComponent<ManagerMission>(); 
            }
            return _manager;
        }
    }

    public bool IsContainsBlockHorizontal(int y) {
        for (int x = 0; x < lvlSettings.field_width; ++x) {
            BaseBlock bb = GetBlock(x, y);
            // Static blocks and NO_GENERATION2 blocks don't count, and only visible cells are
            // checked through GetBlock.
            if (bb != null && !(bb.IsStaticBlock()) && bb.Data.type != BlockData.BLOCK_TYPE.NO_GENERATION2) return true;
        }
        return false;
    }

    /// <summary>
    /// Moves a dictionary entry only; the block's own Data coordinates are not changed here.
    /// </summary>
    public void MoveTo(int old_x, int old_y, int new_x, int new_y) {
        Position oldPos = new Position(old_x, old_y);
        Position newPos = new Position(new_x, new_y);
        BaseBlock moveBlock = null;
        if (blocksData.ContainsKey(oldPos)) {
            moveBlock = blocksData[oldPos];
            blocksData.Remove(oldPos);
        }
        // Whatever sat at the new cell is dropped from the map without touching its object. If the
        // old cell was empty, the new cell receives a null entry.
        if (blocksData.ContainsKey(newPos)) {
            blocksData.Remove(newPos);
        }
        blocksData.Add(newPos, moveBlock);
    }

#region processing
    /// <summary>
    /// Runs on every enable, but the setup block runs only once; later enables only reset
    /// currentmap.
    /// </summary>
    void OnEnable() {
        if (!setup) {
            // OnRefreshInput calls BM.UseBoost, so boosts need this object to exist.
            GameObject gameObject_boost = GameObject.Find("BoostManager");
            if (gameObject_boost != null) {
                BM = gameObject_boost.GetComponent<BoostManager>();
                BM.GPC = this;
            }
            // start_count_box counts every block except fixed and no-generation ones.
            // DestroyObjectInMap lowers it for those blocks, and the clear-all prize is paid when it
            // reaches 0 on a level without refilling (refilled blocks are not counted).
            foreach (var block in blocksData.Values) {
                if (block != null) {
                    if (IsCounted(block)) start_count_box++;
                }
            }
            // Counted separately from start_count_box: only REGULAR blocks.
            foreach (var block in blocksData.Values)
                if (block != null && block.Data.type == BlockData.BLOCK_TYPE.REGULAR)
                    CountStartBlock++;

            GetComponent<TimeAndClick>().Setup(lvlSettings);

            setup = true;

            // The window starts at the top of the field: with a height of 20, CurrentLevel is 11
            // and rows 11 to 19 are shown. A field shorter than 9 rows starts at row 0.
            if (lvlSettings.field_height < ScreenSizeHeight) CurrentLevel = 0;
            else CurrentLevel = lvlSettings.field_height - ScreenSizeHeight;

            // Listeners are added only inside this once-only block, so repeated enables don't
            // register them twice.
            EventManager.ListenEvent("GnomeCollectComplead", this.OnGnomeCollect);
            EventManager.ListenEvent("OnRefreshInput", this.OnRefreshInput);
            EventManager.ListenEvent("OnPostEvent", this.OnPostEvent);
            ManagerEffect.Setup(this);
        }

        currentmap = new Dictionary<Position, BaseBlock>();
        Game_NextState();
    }

    // Fixed and no-generation blocks are left out of start_count_box.
    private static bool IsCounted(BaseBlock block) {
        return block.Data.type != BlockData.BLOCK_TYPE.FIXED_BLOCK && block.Data.type != BlockData.BLOCK_TYPE.NO_GENERATION
            && block.Data.type != BlockData.BLOCK_TYPE.NO_GENERATION2;
    }

    private void OnPostEvent(object obj) {
        
    }

    private void OnGnomeCollect(object obj) {
        // On refilling levels the gnome event is ignored and cannot end the match.
        if (lvlSettings.Refiling) return;
        gnomeCollect = true;
    }
#endregion

    /// <summary>
    /// Queues the block for animated deletion at the next DestroyObjectInMap.
    /// </summary>
    public void DelBlock(BaseBlock block) {
        DelBlock(block, false);
    }

    public void DelBlock(BaseBlock block, bool immediate) {
        if (block == null) return;
        Position p = new Position(block.Data.X, block.Data.Y);
        // Immediate overrides Destroy, giving a removal with no event and no score.
        block.SetStatus = BaseBlock.BlockStatus.Destroy;

        if (immediate) {
            block.SetStatus = BaseBlock.BlockStatus.Immediate_Destroy;
        }

        // Keyed by the block's current Data cell. A later DelBlock for the same cell replaces
        // whatever was queued there, including a UseBlock entry.
        if (currentmap.ContainsKey(p))
            currentmap.Remove(p);

        currentmap.Add(p, block);
        
    }

    public void UseBlock(BaseBlock block) {
        Position p = new Position(block.Data.X, block.Data.Y);
        // Only an empty slot is taken, so UseBlock never overrides a pending deletion.
        if (!currentmap.ContainsKey(p)) {
            block.SetStatus = BaseBlock.BlockStatus.Already_Processed;
            currentmap.Add(p, block);
        }
    }

    public void OnActiveCollectBlockInColor(BlockData.BLOCK_COLOR color) {
        Debug.Log("Collect Color: " + color);
        _colorBlockCollect = color;
    }

    /// <summary>
    /// Returns true when at least one Destroy-status block was removed; Immediate_Destroy removals
    /// don't count. MovementController uses the result to choose between another drop pass and a
    /// left shift.
    /// </summary>
    public bool DestroyObjectInMap() {
        bool blockDeleted = false;
        int points = 0;

        Dictionary<BlockData.BLOCK_COLOR, int> arrayColor = new Dictionary<BlockData.BLOCK_COLOR, int>();
        List<int> arrayMult = new List<int>();

        int countRegularBlock = 0;
        List<BaseBlock> RegularBlock = new List<BaseBlock>();

        // Iterates a copy because entries are removed from currentmap inside the loop, and
        // changing a Dictionary while enumerating it throws.
        Dictionary<Position, BaseBlock> current_map = new Dictionary<Position, BaseBlock>(currentmap);

        foreach (var pb in current_map) {
            int cash = 0;
            BaseBlock block = pb.Value;
            BaseBlock.BlockStatus status = block.GetStatus;

            if (status == BaseBlock.BlockStatus.Immediate_Destroy) { // Мгновенно удаляем
                // Immediate path: the block is removed from both maps and destroyed at once, with
                // no OnDelBlock event and no score.
                if (IsCounted(block)) start_count_box--;
                blocksData.Remove(pb.Key);
                currentmap.Remove(pb.Key);
                GameObject.DestroyObject(pb.Value.gameObject);
                continue;
            }

            if (status == BaseBlock.BlockStatus.Destroy) { // Удаление анимации
                blocksData.Remove(pb.Key);
                currentmap.Remove(pb.Key);
                EventManager.CreateEvent("OnDelBlock", block);
                if (IsCounted(block)) start_count_box--;
                // FIXED blocks are destroyed here and are not part of start_count_box.
                if (block.Data.type == BlockData.BLOCK_TYPE.FIXED_BLOCK) {
                    GameObject.DestroyObject(block.gameObject);
                } else if (block.Data.type == BlockData.BLOCK_TYPE.REGULAR) {
                    
                    int mult = block.Data.Multiplier;
                    // A zero or negative multiplier counts as 1, so every entry in arrayMult is at
                    // least 1.
                    if (mult <= 0) mult = 1;

                    RegularBlock.Add(block);
                    arrayMult.Add(mult);
                    countRegularBlock++;
                    if (arrayColor.ContainsKey(block.Data.color)) {
                        arrayColor[block.Data.color]++;
                    } else {
                        arrayColor.Add(block.Data.color, 1);
                    }
                } else if (block.Data.type == BlockData.BLOCK_TYPE.GNOME) { // Gnome
                    // A gnome at or above row CurrentLevel + 9 is destroyed without a prize; a
                    // gnome inside the window earns PRIZE_GNOME_SAVED.
                    if (block.Data.Y >= (CurrentLevel + ScreenSizeHeight)) {
                        GameObject.DestroyObject(block.gameObject);
                    } else {
                        cash += ProfileData.PRIZE_GNOME_SAVED;
                    }
                }
                // Checked per block, so the bonus goes to each block processed while the counter
                // is 0.
                if (start_count_box == 0 && !lvlSettings.Refiling) {
                    cash += ProfileData.PRIZE_CLEAR_ALL_LEVEL;
                }

                if (cash != 0)
                    ScoreViewer.ShowScoreInBlock(block, cash);

                points += cash;
                block.DelGameObject();
                blockDeleted = true;

                continue;
            }

            if (status == BaseBlock.BlockStatus.Already_Processed) { // Удаленный блок остался бездействовать...
                // Blocks only marked by UseBlock stay on the field and go to Sleep instead of
                // being removed.
                block.SetStatus = BaseBlock.BlockStatus.Sleep;
                continue;
            }
        }

        // Entries with any other status are dropped from the queue unchanged.
        currentmap.Clear();


        // Очки за поедание разноцветных блоков:
        int regularBlocksPoints = countRegularBlock * ProfileData.BOX_PRIZE;

        // Regular blocks score BOX_PRIZE × n², then the total is multiplied by every multiplier.
        // Taking BOX_PRIZE as 10, three blocks give 30 and a total of 90; multipliers 1, 2 and 1
        // make 180, and each block shows 180 / 3 = 60 by integer division.
        int totalPoints = regularBlocksPoints * countRegularBlock;

        totalPoints = arrayMult.Where(val => val > 0).Aggregate(totalPoints, (current, val) => current *= val);
        // Listeners get the count of removed regular blocks per color.
        if (countRegularBlock != 0) EventManager.CreateEvent("OnScoreMatchInArrayColorBlock", arrayColor);
        
        if (regularBlocksPoints != 0 && countRegularBlock != 0) {
            regularBlocksPoints = totalPoints / countRegularBlock;

            foreach (BaseBlock bb in RegularBlock) {
                ScoreViewer.ShowScoreInBlock(bb, regularBlocksPoints);
            }
        }

        points += totalPoints;

        // The points include the gnome and clear-all prizes as well as the regular-block total.
        if(points != 0) EventManager.CreateEvent("CompleadMatchCounter", points);
        return blockDeleted;
    }

    /// <summary>
    /// Counts only Destroy status, so call it before DestroyObjectInMap empties currentmap.
    /// </summary>
    public int GetCountDestroy() {
        int count = 0;
        foreach (BaseBlock block in currentmap.Values)
        {
            if (block != null && block.GetStatus == BaseBlock.BlockStatus.Destroy)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Applies the boost's queued deletions and reopens input, so the next Update starts a movement
    /// cycle.
    /// </summary>
    public void BoostComplead(BaseBoost boost) {
        StateGame = GameState.Complead;
        DestroyObjectInMap();
        ReciveInput = true;
        Game_NextState();
    }



    public bool IsPositionVisible(BaseBlock bloc){
        return IsPositionVisible(bloc.Data.X, bloc.Data.Y);
    }

    public bool IsPositionVisible(int x, int y) {
        // Covers rows CurrentLevel to CurrentLevel + 8 and columns 0 to 8. With CurrentLevel 11,
        // row 19 is visible and row 20 is not.
        if (y >= CurrentLevel && y < CurrentLevel + ScreenSizeHeight && x >= 0 && x < ScreenSizeWidth) {
            return true;
        }
        return false;
    }

    private void Game_NextState() {
        
    }

#region MagicPrototype

    /// <summary>
    /// Scans every entry with == and doesn't stop at the first hit.
    /// </summary>
    public bool Exists(BaseBlock searchBlock) {
        bool answer = false;
        foreach (var block in blocksData.Values) {
            if (block == searchBlock) answer = true;
        }
        return answer;
    }

#endregion

    /// <summary>
    /// Update moves through Complead, MoveObject, MoveCam and back to Complead; Boost pauses that
    /// cycle until BoostComplead sets Complead again.
    /// </summary>
    public enum GameState
    {
        Boost,
        MoveObject,
        MoveCam,
        Complead
    }

    private void OnRefreshInput(object obj) {
        BaseBlock block = null;
        BaseBoost boost = null;
        // Only types that derive directly from BaseBlock or BaseBoost are recognised. obj must be
        // non-null, because its type is read first.
        if (obj.GetType().BaseType == typeof(BaseBlock)) {
            block = obj as BaseBlock;
        } else if (obj.GetType().BaseType == typeof(BaseBoost)) {
            boost = obj as BaseBoost;
        }

        // Block clicks are ignored while a boost is running.
        if (block != null && StateGame != GameState.Boost) { // Блок
            BlockData.BLOCK_TYPE type = block.Data.type;
            BaseBlock.BlockStatus status = block.GetStatus;
            bool type_match = block.CheckDestroy();
            bool pos_visible = IsPositionVisible(block);
            // Only awake blocks inside the window react, and only if they pass CheckDestroy or are
            // key or gnome blocks.
            if (status == BaseBlock.BlockStatus.Awake && IsPositionVisible(block)) {
                if (block.CheckDestroy() || type == BlockData.BLOCK_TYPE.KEY_BLOCk || type == BlockData.BLOCK_TYPE.GNOME) {
                    block.DestroyObject(true, true);
                    // The queue size after the click picks the sound. A size of 1 to 5 plays "tap
                    // 01" to "tap 03", since integer Random.Range excludes 4; 6 or more plays the
                    // big-group sound.
                    int current = GetCountDestroy();
                    if (current > 0) {
                        EventManager.CreateEvent("OnClickBox", block);
                    }
                    if (current > 0 && current < 6)
                    {
                        GameAudio.Play("tap 0" + UnityEngine.Random.Range(1, 4));
                    }
                    else if (current > 0 && current >= 6)
                    {
                        GameAudio.Play("ClickBigGroupCube");
                    }
                    // Removes the queued blocks, then raises ReciveInput so that Update starts the
                    // fall-and-shift cycle.
                    DestroyObjectInMap();
                    ReciveInput = true;
                    EventManager.CreateEvent("CompleadMatch", null);
                    EventManager.CreateEvent("TutorialNextStep", this);
                }
            }
        } else if (boost != null) {
            Debug.Log("Active Use Boost: " + boost.GetBoostType);
            // The Boost state halts Update until BoostComplead runs.
            StateGame = GameState.Boost;
            BM.UseBoost(boost);
        }
    }

    void Update() {
        // While a boost runs, nothing moves.
        if (StateGame == GameState.Boost) {
            return;
        }

        if (StateGame == GameState.Complead) {
            // A cycle starts only when input has arrived and both phases are idle. ReciveInput is
            // consumed, so one click gives one cycle.
            if (ReciveInput && !MovedObject && !MovedCam) {
                StateGame = GameState.MoveObject;
                ReciveInput = false;
                ActiveMoveObject();
            }
        } else if (StateGame == GameState.MoveObject) {
            // Once CompleadMoveObject clears MovedObject, the camera phase starts.
            if (!MovedObject) {
                ActiveMoveCam();
                StateGame = GameState.MoveCam;
            }
        } else if (StateGame == GameState.MoveCam) {
            if (!MovedCam) {
                // After the camera, blocks get a second movement pass; the Complead branch's
                // busy-flag check waits for it before another cycle can start.
                ActiveMoveObject();
                StateGame = GameState.Complead;
            }
        }
    }

    private void ActiveMoveCam() {
        if (!MovedObject && !MovedCam) {
            MovedCam = true;
            GetComponent<GameCameraController>().OnMoveCam(this);
        }
    }

    private void ActiveMoveObject() {
        if (!MovedObject && !MovedCam) {
            // MovedObject is set before the call because MovementController can finish inside the
            // call when nothing moves, clearing the flag through SendMessage. Setting it
            // afterwards would leave it stuck true.
            MovedObject = true;
            GetComponent<MovementController>().OnActiveMove(this);
        }
    }

    private void CompleadMoveObject() {
        
        // Reached by name through SendMessage from MovementController; clearing MovedObject lets
        // Update leave the MoveObject state.
        EventManager.CreateEvent("UpdateStatusGnome", null);
        
        MovedObject = false;
    }

    private void CompleadMoveCam() {
        

        // Publishes the window position, then checks for the end of the match before MovedCam is
        // cleared.
        EventManager.CreateEvent("ChangeGameLevel", (object)CurrentLevel);
        EventManager.CreateEvent("UpdateStatusGnome", null);
        CheckEndGame();
        MovedCam = false;
        EventManager.CreateEvent("MoveCamComplead", this);
    }

    public void CheckEndGame() {
        // The match ends when no visible block can be cleared or when the gnome flag is set.
        if (!CheckBlockDelInWorld() || gnomeCollect) {
            EventManager.CreateEvent("OnEndMatch", this);
        }
    }
}
