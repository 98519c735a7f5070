	/*
	 * Runs one level of a tile-clearing puzzle on a grid that may be taller than the screen. It
	 * builds the grid from a level XML file, lets the player clear groups of same-coloured tiles
	 * and use boosters, and applies gravity and scrolling until the level's targets are judged.
	 * Tiles live in the boxes dictionary keyed by grid position, but GetBox can only reach the
	 * window of boxesYScreenSize rows starting at currentYLevel. Each frame Update runs the
	 * rescues, special removals and CheckForBoxesMotions; that method plans falls or leftward
	 * slides into moves, and the tween callbacks then alternate passes until nothing moves and the
	 * view scrolls down over emptied top rows. The freeze flag serialises these steps: most of
	 * them return while it is set, and a step that starts tweens keeps it set until the last
	 * callback releases it. Removals go through DelBox, which updates score and per-target
	 * counters, and FinnishGame writes level results to Data when every target is met.
	 */
	using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml;
using UnityEngine;
using System.Collections;
using Core;

/// <summary>
/// One instance runs per scene. Start stores it in the static Instance and registers it with the
/// interface's EventDispatcher.
/// </summary>
public class GameplayController : MonoBehaviour {

    /// <summary>
    /// Set in Start, so it is null until the controller has started.
    /// </summary>
    public static GameplayController Instance;
    //Event Implement
    public delegate void deleg_change_value(int value);
    /// <summary>
    /// Raised by the currentYLevel setter on every assignment, even one that leaves the value
    /// unchanged. The event is static, so handlers stay subscribed across controller instances
    /// until they unsubscribe.
    /// </summary>
    public static event deleg_change_value Event_Change_Current_Level;
    
	public GameInterfaceController gameInterfaceController;
    /// <summary>
    /// OnTNT clears this flag when it fires, and OnDrill clears Is_Drill_Active.
    /// </summary>
    public bool Is_TNT_ACTIVE;    //  Booster Visible
    public bool Is_Drill_Active;

	
	/// <summary>
	/// Прибавка координат поля относительно экрана
	/// </summary>
	private Vector2 fieldOffset = new Vector2(-260f, -260f);
    public Transform boxPrefab;
	public Transform fixElPrefab;
    public Transform gnomePrefab;
	/// <summary>
	/// Расстояние между центрами плиток по осям X и Y в пикселях
	/// </summary>
	private float distance = 64;

	/// <summary>
	/// The first row of the start window: rows above one screen. GenerateBoxes recomputes it once
	/// LoadXmlMap has set this level's boxesYSize.
	/// </summary>
	private int startYLevel = boxesYScreenSize < boxesYSize ? boxesYSize - boxesYScreenSize : 0;
    /// <summary>
    /// Colour ids that GenerateBoxes picks from uniformly at random for cells the level XML does
    /// not describe. A use_generation_color attribute replaces the whole list.
    /// </summary>
    private List<int> use_color_generation = new List<int>(){0,1,2,3,4,5};
    /// <summary>
    /// Backing store for currentYLevel, the lowest grid row of the visible window. The window
    /// covers rows currentYLevel to currentYLevel + boxesYScreenSize - 1. During play MoveCam
    /// lowers it, and zero means the bottom of the field is on screen, which is the only time
    /// DelGnomes and DelGlass act.
    /// </summary>
    private static int currentYLevelValue = 0;
    public static int currentYLevel
    {
        get { return currentYLevelValue; }
        set { currentYLevelValue = value; if (Event_Change_Current_Level != null) { Event_Change_Current_Level.Invoke(value); } }
    }

    /// <summary>
    /// The grid sizes are static, so a value that LoadXmlMap sets for one level carries into the
    /// next level that omits max_x or max_y. boxesYSize counts every row, and boxesYScreenSize is
    /// the height of the window that GetBox exposes.
    /// </summary>
    private static int boxesXSize = 9;
	private static int boxesYScreenSize = 9;
    private static int boxesYSize = 18;

	/// <summary>
	/// Tween speeds for falling tiles, leftward slides and view scrolling, passed to iTween's speed
	/// option.
	/// </summary>
	private float fallingSpeed = 500;
	private float slidingSpeed = 5000;
	private float screenMoveDownSpeed = 400;

	/// <summary>
	/// Number of tile tweens started by moveBox whose completion callback has not run yet. Gravity
	/// continues only when the last one completes. OnTNT, DelGlass and the no-group end check in
	/// Update all wait for this to be zero.
	/// </summary>
	private int iTweenCnt = 0;
    /// <summary>
    /// Backing field for freeze, the lock that serialises changes to the field. Steps that find it
    /// set return at once. CheckForBoxesMotions leaves it set when it starts tweens, and the
    /// completion callbacks or Unfreeze clear it.
    /// </summary>
    private bool frozen;
    public bool freeze
    {
        get { return frozen; }
        set
        {
            frozen = value;
        }
    }
	/// <summary>
	/// Set by Pause and OnGroupBox. While it is set, Update skips every field step, and
	/// DelColorBoxes ignores clicks.
	/// </summary>
	private bool paused = false;
    /// <summary>
    /// WinOrNotWin's result, saved by FinnishGame so that OnEvent_PreGameClose can show the
    /// matching final window.
    /// </summary>
    private bool isWin = false;

	// Информация о завершении уровня - проверка целей
    public List<BlockFinishInfo> blocks_finish_info = new List<BlockFinishInfo>();

	/// <summary>
	/// Модель поля - хэш-структура позиция->контроллер кубика
	/// </summary>
	private Dictionary<Position, BoxController> boxes = new Dictionary<Position, BoxController>(new PosEqualityComparer());
	/// <summary>
	/// Moves planned for the current gravity pass. The key is a tile's current position and the
	/// value is its displacement, for example (0,-2) to fall two rows or (-1,0) to slide one column
	/// left. moveBoxes applies the moves and then clears the dictionary.
	/// </summary>
	private Dictionary<Position, Position> moves = new Dictionary<Position, Position>(new PosEqualityComparer());
    /// <summary>
    /// Cell descriptions parsed from the level XML. GetZone finds them by comparing x and y; a cell
    /// with no entry becomes a random colour tile.
    /// </summary>
    private Dictionary<PositionZone, InfoZone> loadxmldata = new Dictionary<PositionZone, InfoZone>();
    /// <summary>
    /// FinnishGame ignores calls made before this time, which is 0.1 seconds after Start.
    /// </summary>
    private float start_time = 0;
    /// <summary>
    /// Set by FinnishGame. Once it is true, Update stops running its two automatic end checks.
    /// </summary>
    private bool is_finish = false;
    public bool is_viev_rocke = false;//Событие показа окна полёта ракеты
    private int score_view_rocket = 0;//Пропуск очков
    /// <summary>
    /// score_view_rocket comes from target_rocket_score, and zero disables the rocket offer. Update
    /// offers the rocket once currentScore exceeds last_score by next_target_rocket, which Start
    /// copies from score_view_rocket. is_viev_rocke then stays set, so the offer is not repeated
    /// until other code clears it.
    /// </summary>
    private int next_target_rocket = 0;
    public int last_score = 0;

	/// <summary>
	/// There is one tracker per level target; KillBoxes counts a removed box for its own target.
	/// </summary>
	public class BlockFinishInfo
	{
		public int blocks_count_of_color = 0;		// Собрано блоков выбранного цвета
		public int total_blocks = 0;				// Всего блоков на поле
		public int collect_blocks = 0;				// Собрано блоков любого цвета
        public int treasures_collected = 0;         // Собрано артефактов
        public int gnomes_collected = 0;            // Спасено гномов

		/// <summary>
		/// The loop only acts on index target, so each tracker counts for its own target alone. For
		/// the colour target, only tiles whose colour equals targetParams[target][1] raise
		/// blocks_count_of_color. For any other target every removed tile raises it. Treasure and
		/// gnome counters grow only under their own target types, and only for artefact tiles or
		/// gnomes.
		/// </summary>
		public void KillBoxes(BoxController kill_box, int target)
		{
			BoxController box = kill_box;
			collect_blocks += 1;						// Если блок был уничтожен, значит сработали цели по рекорду и спасению блоков всех цветов. Увеличим счетчик всех блоков, собранных за ход
			// Если была цель 'набрать очков', то здесь мы ничего не делаем

			for (int i = 0; i < Data.Instance.levelsData.currentTarget.Count; i++)
			{
				if (i != target)
					continue;
				if (Data.Instance.levelsData.currentTarget[i] == LevelsData.TARGET_BLOCKS_COUNT_OF_COLOR && box.color == (BoxController.BoxColor)Data.Instance.levelsData.targetParams[i][1])
					blocks_count_of_color += 1;								// Если была цель 'собрать определенный цвет', то увеличим счетчик блоков выбранного цвета
				else if (Data.Instance.levelsData.currentTarget[i] != LevelsData.TARGET_BLOCKS_COUNT_OF_COLOR)
				{
					blocks_count_of_color += 1;
					// Если цель собрать проценты или набрать очков, то увеличим счетчик блоков выбранного цвета независимо от того, какого был цвета убитый блок
				}

                if (Data.Instance.levelsData.currentTarget[i] == LevelsData.TARGET_TREASURES_COUNT && box.show_art)
                {
                    treasures_collected += 1;
                }

                if (Data.Instance.levelsData.currentTarget[i] == LevelsData.TARGET_GNOMES_COUNT && box.type == BoxController.BoxType.Gnome)
                {
                    gnomes_collected += 1;
                }
			}
		}
	}

	// Класс для генерации возможных позиций
	
	public class Position
	{
		/// <summary>
		/// Mutable coordinates used as dictionary keys. A Position that is a key in boxes must be
		/// removed before its x or y changes, as moveBox does; otherwise later lookups by value
		/// miss the entry.
		/// </summary>
		public int x;
		public int y;
		
		public Position(int x,int y)
		{
			this.x = x;
			this.y = y;
		}
		
		public override string ToString()
		{
			return string.Format("({0}; {1})",x,y);
		}
	}
	
	/// <summary>
	/// Compares by value, so a freshly built Position finds the entry stored under a different
	/// object with the same x and y. The hash x ^ y gives symmetric pairs the same value, for
	/// example 3 for both (1,2) and (2,1), and Equals then tells them apart.
	/// </summary>
	private class PosEqualityComparer:IEqualityComparer<Position>
	{
		public bool Equals(Position pos1, Position pos2)
		{
			return pos1.x == pos2.x && pos1.y == pos2.y ;
		}
		public int GetHashCode(Position pos)
		{
			return (pos.x ^ pos.y).GetHashCode();
		}
	}

	/// <summary>
	/// Returned by GetRandomGen when the level lists no refill entries, so Pregenerator always
	/// receives a description.
	/// </summary>
	private RefilingGen_Info default_ref = new RefilingGen_Info();
    /// <summary>
    /// Cells claimed as landing spots during one checkVerticalMotions pass, including cells that
    /// pending moves will fill. A tile whose landing cell is already in this list keeps its row.
    /// </summary>
    private List<GameplayController.Position> _movbox_veritcal_check = new List<Position>();// Меняются при перемещении блоков позиции
    /// <summary>
    /// Refill descriptions read from the level's refiling_block elements. GetRandomGen sorts this
    /// list in place.
    /// </summary>
    private List<RefilingGen_Info> refiling_obj = new List<RefilingGen_Info>();
    /// <summary>
    /// Booster modes armed by the interface. Each handler below clears its own flag when it runs.
    /// </summary>
    public bool is_Rocket_Drill_Active = false;
    public bool is_Color_Active = false;
    public bool is_Hammer_Active = false;
    public bool is_Color_Replace = false;
    public bool is_artefact_use = false;

	/// <summary>
	/// True when the level XML has refilling set to true. Only then does Pregenerator add tiles,
	/// and LoadXmlMap limits the field to one screen height.
	/// </summary>
	private bool is_newmode = false;

    /// <summary>
    /// Draws debug labels for freeze, startYLevel and currentYLevel on every GUI pass. Assigning
    /// GUI.skin.label replaces the style used by every GUILayout label.
    /// </summary>
    private void OnGUI()
    {
        GUIStyle label_style = new GUIStyle();
        label_style.active.textColor = Color.black;
        GUI.skin.label = label_style;
        GUILayout.Label("Freze Status: " + freeze);
        GUILayout.Label("Start Y: " + startYLevel);
        GUILayout.Label("Current Y: " + currentYLevel);
    }
    /// <summary>
    /// Ice and lava tiles recorded by GenerateBoxes. DelGlassBlock and DelLavaBlock poll these
    /// lists and remove a tile once its level reaches zero. Tiles created by Pregenerator are not
    /// added to them.
    /// </summary>
    private List<BoxController> box_glass = new List<BoxController>();
    private List<BoxController> box_lava = new List<BoxController>();
    /// <summary>
    /// Big artefact tiles grouped by attach id. A group moves only when every member can move (see
    /// move_attach), and Unfreeze and DelGnomes remove a group as a whole.
    /// </summary>
    private Dictionary<int, List<BoxController>> attached_groups = new Dictionary<int, List<BoxController>>();
    /// <summary>
    /// Grid positions that GenerateBoxes filled with a NoGen2 filler tile.
    /// </summary>
    private List<Position> nogen2_pos = new List<Position>();
    /// <summary>
    /// True while DelColorBoxes runs, so DelBox skips its per-tile score and the group is scored
    /// once at the end.
    /// </summary>
    private bool is_color_delete = false;
    /// <summary>
    /// Indices of targets whose success sound CheckComplead has already played.
    /// </summary>
    private List<int> complead = new List<int>();
    private bool iskey = false;
    /// <summary>
    /// Fills the static DataId.Artefact_Data_Base from the Resources text asset "artefact" before
    /// the map is read, because LoadXmlMap attaches an artefact only when its name is already
    /// registered. Each artefact element with at least two attributes supplies a name and an icon
    /// path; a value that cannot be read stays "none". A name already present keeps its first
    /// entry, so reloading the scene adds nothing.
    /// </summary>
    private void Load_Artefact()
    {
        XmlReader reader = new XmlTextReader(new StringReader((Resources.Load("artefact") as TextAsset).text));
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.Element)
            {
                if (reader.Name.Equals("artefact") && reader.AttributeCount >= 2)
                {
                    string name_art = "none";
                    string patch_icon = "none";
                    reader.MoveToAttribute("name");
                    if (reader.HasAttributes)
                    {
                        name_art = reader.GetAttribute("name");
                        reader.MoveToAttribute("patch");
                        if (reader.HasAttributes)
                        {
                            patch_icon = reader.GetAttribute("patch");
                        }
                    }
                    if (!DataId.Artefact_Data_Base.ContainsKey(name_art))
                    {
                        DataId.Artefact_Data_Base.Add(name_art, new Info_Artefact(name_art, patch_icon));
                    }
                }
            }
        }
        reader.Close();
    }
	/// <summary>
	/// The order of steps matters. Artefacts are loaded before GenerateBoxes reads the map, and
	/// currentYLevel is assigned after GenerateBoxes, which replaces any value it set. The field
	/// starts shifted down by the rows above one screen and tweens to y = 0, with freeze held until
	/// the tween's Unfreeze callback runs. For example, 18 rows give a start of 9 * -64 = -576.
	/// </summary>
	void Start () 
	{
        start_time = Time.time + 0.1f;//Время в течении которого не возможно вызывать флаг окончания игры
        Data.Instance.notFirstRun = true;
		GameObject gameInterfaceObj = GameObject.Find("Interface"); 
		gameInterfaceController = gameInterfaceObj.GetComponent<GameInterfaceController>(); 

        Instance = this;
        gameInterfaceController.gameObject.GetComponent<EventDispatcher>().AddListener(gameObject);

        //Загрузим информацию об артефактах
        Load_Artefact();
		GenerateBoxes();
        currentYLevel = startYLevel;
		transform.position = new Vector3(0, (boxesYSize-boxesYScreenSize) * -distance);
		freeze = true;
		iTween.MoveTo(gameObject,iTween.Hash("y",0, "oncomplete", "Unfreeze", "oncompletetarget", gameObject, "easetype", "easeInOutQuint", "speed", screenMoveDownSpeed));

        Data.Instance.levelsData.ResetForLevel();

        // The first rocket threshold equals the level's target_rocket_score, which LoadXmlMap read
        // inside GenerateBoxes.
        next_target_rocket = score_view_rocket;
	}
    /// <summary>
    /// Counts tiles anywhere in boxes, including rows above the screen, that have at least one
    /// matching neighbour. A result of zero means no clearable group remains.
    /// </summary>
    int countboxdel()
    {
        int cnt = 0;
        foreach (BoxController box in boxes.Values)
        {
            cnt += box.NeighborsCount() > 0 ? 1 : 0;
        }
        return cnt;
    }
	/// <summary>
	/// DelGnomes runs first, then the automatic finish check. When no movable tile or big artefact
	/// piece is left and nothing holds freeze, FinnishGame is called, and WinOrNotWin still decides
	/// the outcome. The field steps below run in a fixed order each frame, and each returns early
	/// while another holds freeze.
	/// </summary>
	void Update ()
	{
        if (!paused)
        {
            DelGnomes();
        }

        if (!is_finish && boxCount() == 0 && !freeze)
        {
            FinnishGame(true, true);
        }
        if (Input.GetKeyUp(KeyCode.Escape)) 
		{
			Exit();
		}
		if (Input.GetKeyUp(KeyCode.Space))
		{
			if (paused) 
				Resume();
			else 
				Pause();
		}

        if (!paused)
        {
            // Starts a gravity pass. If it starts tweens, freeze stays set and the later steps in
            // this frame return early.
            CheckForBoxesMotions();
            CheckForAvailableMoves();
            DelLavaBlock();
            DelGlassBlock();
            DelGlass();
            DelRune();
            // For example, with target_rocket_score 500 and last_score 0, the rocket is offered
            // once currentScore reaches 500 and no other step holds freeze.
            if (!freeze && score_view_rocket != 0 && Data.Instance.levelsData.currentScore - last_score >= next_target_rocket && !is_viev_rocke)
            {
                is_viev_rocke = true;
                gameInterfaceController.ActiveVertRocket();
            }
            Pregenerator();
            // No clearable group with tiles still present ends the game once no tile is falling.
            // That happens unless refilling adds tiles earlier in the same frame.
            if (!is_finish && countboxdel() == 0 && boxes.Count != 0 && iTweenCnt == 0)
            {
                FinnishGame(false, true);
            }
        }
    }
    /// <summary>
    /// Picks a refill description using a roll between 0.1 and 100.1. Entries whose probability is
    /// at most the roll plus 0.1 become candidates. With no candidate, the entry with the highest
    /// probability is used; with one, that entry is returned. With several, one is chosen at random
    /// from the higher-probability half: for three candidates, center is Convert.ToInt32(1.6) = 2,
    /// so one of the top two is returned, and for two candidates center is 1, so only the higher
    /// one.
    /// </summary>
    RefilingGen_Info GetRandomGen()
    {

        if (refiling_obj.Count == 0)
        {
            return default_ref;
        }

        refiling_obj.Sort(delegate(RefilingGen_Info a, RefilingGen_Info b)
        {
            return a.Probability_of_occurrence.CompareTo(b.Probability_of_occurrence);
        });

        float chance = UnityEngine.Random.Range(0.0f, 100.0f) + 0.1f;
        List<RefilingGen_Info> candidates = GetRefillsInRange(0, chance + 0.1f);  //Получим список всех возможных колб
        if (candidates.Count == 0) //Возвращаем последний префаб из списка
        {
            return refiling_obj[refiling_obj.Count-1];
        }
        else if (candidates.Count == 1) //Возвращаем что есть
        {
            return candidates[0];
        }
        else
        {
            candidates.Sort(delegate(RefilingGen_Info a, RefilingGen_Info b)
            {
                return b.Probability_of_occurrence.CompareTo(a.Probability_of_occurrence);
            });

            int center = System.Convert.ToInt32(((float)candidates.Count / 2.0f) + 0.1f);

            int rand = System.Convert.ToInt32(UnityEngine.Random.Range(0, center));

            return candidates[rand];
        }
    }
    /// <summary>
    /// Both bounds are inclusive, and the result keeps refiling_obj's current order.
    /// </summary>
    List<RefilingGen_Info> GetRefillsInRange(float min, float max)
    {
        List<RefilingGen_Info> lst = new List<RefilingGen_Info>();
        foreach (var c in refiling_obj)
        {
            if (c.Probability_of_occurrence >= min && c.Probability_of_occurrence <= max)
            {
                lst.Add(c);
            }
        }
        return lst;
    }
	/// <summary>
	/// Works in refill mode only. Each empty cell of the top visible row gets a new tile described
	/// by GetRandomGen. LoadXmlMap caps boxesYSize at one screen in this mode, so startYLevel is 0,
	/// each new tile sits at fieldOffset.y + 64 * row, and later gravity passes move it down. The
	/// call is synchronous, so freeze is taken and released within it.
	/// </summary>
	void Pregenerator() //Генерация кубиков
	{
        if (!is_newmode)
        {
            return;
        }
        if (freeze)
            return;
        freeze = true;
		bool added_gnome = false;
        int i = currentYLevel + boxesYScreenSize - 1;
		for (int k = 0; k < boxesXSize; k++)
		{
			Position position = new Position(k, i);
			if (!boxes.ContainsKey(position))
			{
                RefilingGen_Info info_block = GetRandomGen();
                Transform sel_box = boxPrefab;
                Debug.Log("GnomeCount: " + gnome_count);
                RefilingGen_Info.type_reffeling res = info_block.BlockType;
                // Allows at most one gnome per call, and only while fewer than five are on the
                // field. A gnome is forced whenever the field has one or none, whatever was
                // rolled. For example, with gnome_count 1 the first empty cell gets a gnome and
                // the count becomes 2. A rolled gnome that is refused becomes a regular block.
                if ((info_block.BlockType == RefilingGen_Info.type_reffeling.gnome || gnome_count <= 1) && gnome_count < 5 && !added_gnome)
                {
                    res = RefilingGen_Info.type_reffeling.gnome;
                    added_gnome = true;
                    gnome_count += 1;
                    sel_box = gnomePrefab;
                }
                else if (res == RefilingGen_Info.type_reffeling.gnome)
                {
                    res = RefilingGen_Info.type_reffeling.regular_block;
                }
                Transform thisBox = Instantiate(sel_box) as Transform;
				thisBox.parent = transform;
				Vector3 pos = thisBox.localPosition;
				thisBox.name = k + ":" + i;
				pos.x = this.fieldOffset.x + distance * k;
				pos.y = this.fieldOffset.y + distance * (i - startYLevel);
				thisBox.localPosition = pos;
				BoxController box = thisBox.GetComponent<BoxController>();
				var newPos = new Position(k, i);
				box.boxPos = newPos;
                box.start_position = newPos;
                switch (res)
                {
                    case RefilingGen_Info.type_reffeling.regular_block:
                        box.SetColor((int)info_block.Color);
                        box.SetGlassActive = info_block.Glass;
                        box.Set_Get_Grass = info_block.Grass;
                        box.Set_Get_Lock = info_block.Locker;
                        box.boosters = info_block.Multiplier;
                        box.Set_Get_Rune = info_block.Rune;
                        // TypeRune 0 gives a Vertival rune, and any other value gives a horizontal
                        // one.
                        box.SetVerRune = ((int)info_block.TypeRune == 0 ? InfoZone.state_vet.Vertival : InfoZone.state_vet.Horizontal);
                        break;
                    case RefilingGen_Info.type_reffeling.lava:
                        box.SetColor(BoxController.LAVA_ID);
                        box.start_laval_level = box.lava_level = info_block.DestroyLevel;
                        break;
                    case RefilingGen_Info.type_reffeling.ice:
                        box.SetColor(BoxController.GLASS_ID);
                        box.start_glass_level = box.glass_level = info_block.DestroyLevel;
                        break;
                    case RefilingGen_Info.type_reffeling.gnome:
                        // A trapped gnome stores TRAPPED_ENTER_ID plus its trap colour. The value
                        // -1 marks it untrapped, which DelGnomes requires before rescuing it.
                        box.set_get_trapped = info_block.Trapped ? (int)info_block.TrappedColor + BoxController.TRAPPED_ENTER_ID : -1;
                        break;
                    case RefilingGen_Info.type_reffeling.bomb:
                        box.SetColor(BoxController.GNOME_ID - 1);
                        box.SetGlassActive = info_block.Glass;
                        break;
                    case RefilingGen_Info.type_reffeling.tnt:
                        box.SetColor(BoxController.BOMBT_AND_TNT_ID + (int)info_block.Color);
                        box.SetGlassActive = info_block.Glass;
                        break;
                    default:
                        break;
                }

				box.game = this;

                boxes.Add(position, thisBox.GetComponent<BoxController>());
			} 
		}

		freeze = false;
    }
	/// <summary>
	/// Removes at most one ice tile per frame: the first whose glass_level has reached zero.
	/// moveBox lowers that level each time a tile lands on the ice. The removal is followed at once
	/// by a vertical gravity pass, so tiles above the ice fall into its cell.
	/// </summary>
	void DelGlassBlock()
	{
        if (freeze)
            return;
        foreach (BoxController c_box in box_glass.ToArray())
        {
            if (c_box.color == BoxController.BoxColor.glass && c_box.glass_level == 0)
            {
                    DelBox(c_box);
                    box_glass.Remove(c_box);
                    //Гравитация - если под каким-то блоком не остается поддержки, этот блок перестает существовать
                    checkVerticalMotions();
                    if (moves.Count > 0)
                    {
                        moveBoxes();
                        // moveBoxes clears moves but does not touch freeze, so it is held here;
                        // the tween callbacks manage iTweenCnt and release it when the chain ends.
                        freeze = true;
                    }
                    return;
            }
        }
	}
	/// <summary>
	/// Works like DelGlassBlock, but for lava. moveBox lowers lava_level each time the lava tile
	/// itself moves vertically.
	/// </summary>
	void DelLavaBlock()
	{
        if (freeze)
            return;
        foreach (BoxController c_box in box_lava.ToArray())
        {
            if (c_box.color == BoxController.BoxColor.lava&&c_box.lava_level == 0)
            {
                DelBox(c_box);
                box_lava.Remove(c_box);
                checkVerticalMotions();
                if (moves.Count > 0)
                {
                    moveBoxes();
                    freeze = true;
                }
                return;
            }
        }
    }
	/// <summary>
	/// Shuffles colours among the visible colour tiles by drawing random pairs and swapping their
	/// colour ids. With an odd count, one tile keeps its colour. zero_id is saved before zero is
	/// recoloured, because the swap needs both original ids.
	/// </summary>
	public void OnColor_Replace()
	{
        if (freeze)
            return;
        freeze = true;
        is_Color_Replace = false;

        List<BoxController> objs = GetListVisibleObject(BoxController.BoxType.ColorBox);
        while (objs.Count >= 2)
        {
            BoxController zero = objs[UnityEngine.Random.Range(0, objs.Count - 1)];
            objs.Remove(zero);
            BoxController first = objs[UnityEngine.Random.Range(0, objs.Count - 1)];
            objs.Remove(first);
            int zero_id = zero.local_id;
            zero.SetColor(first.local_id);
            first.SetColor(zero_id);
        }

		Debug.Log("Deactive Color Repleac");
        freeze = false;
	}

    public enum info_zone_vis
    {
        zone_0, zone_1, zone_2, zone_3, zone_4, zone_5
    }
    /// <summary>
    /// Splits the window into three column bands and two row bands. With nine columns, x 0-2, 3-5
    /// and 6-8 fall in bands 0, 1 and 2. The top four visible rows give zones 0-2, and the rows
    /// below give zones 3-5. For example, with currentYLevel 0, cell (7, 6) is zone_2 and cell (1,
    /// 2) is zone_3.
    /// </summary>
    public info_zone_vis GetZoneInPosition(int x, int y)
    {
        info_zone_vis zone = info_zone_vis.zone_0;
        int zone_x = 0;

        if (x >= boxesXSize - 3)
        {
            zone_x = 2;
        }
        else if (x >= boxesXSize - 6)
        {
            zone_x = 1;
        }
        if (y >= currentYLevel + boxesYScreenSize - 4)
        {
            if (zone_x == 0)
            {
                zone = info_zone_vis.zone_0;
            }
            else if (zone_x == 1)
            {
                zone = info_zone_vis.zone_1;
            }
            else
            {
                zone = info_zone_vis.zone_2;
            }
        }
        else
        {
            if (zone_x == 0)
            {
                zone = info_zone_vis.zone_3;
            }
            else if (zone_x == 1)
            {
                zone = info_zone_vis.zone_4;
            }
            else
            {
                zone = info_zone_vis.zone_5;
            }
        }
        return zone;
    }

    /// <summary>
    /// Swaps box with the first tile of color_finder found in zones that does not already sit in
    /// select_zone. Both dictionary entries and both world positions are exchanged, and at most one
    /// swap happens per call. The zone is recomputed from the tile's current position, so a tile
    /// just moved into select_zone is not taken again.
    /// </summary>
    private void MoveZoneObj(BoxController box, List<List<BoxController>> zones, int select_zone, BoxController.BoxColor color_finder)
    {
        foreach (List<BoxController> zone in zones)
        {
            foreach (BoxController sel_box in zone)
            {
                if (sel_box.color == color_finder && (int)GetZoneInPosition(sel_box.boxPos.x, sel_box.boxPos.y) != select_zone)
                {
                    Debug.Log("Moved: " + box.name + " : " + box.color + " : " + box.boxPos + " To: " + sel_box.name + " : " + sel_box.color + " : " + sel_box.boxPos);

                    //Меняем позиции
                    Position old_pos = box.boxPos;
                    box.boxPos = sel_box.boxPos;
                    sel_box.boxPos = old_pos;

                    // old_pos still holds box's old Position object, so sel_box is stored under the
                    // old key and box is stored under its new one.
                    boxes[old_pos] = sel_box;
                    boxes[box.boxPos] = box;
                    //Меняем положение объектов
                    Vector3 pos1 = sel_box.transform.position;
                    sel_box.transform.position = box.transform.position;
                    box.transform.position = pos1;
                    return;
                }
            }
        }
    }

	/// <summary>
	/// For colour ids 0 to 5 in turn, sorts the visible colour tiles into six zones and gathers
	/// colour k into zone k. Each wrong-coloured tile in zone k is swapped with a colour-k tile
	/// from another zone. The zones are rebuilt on every pass because earlier swaps changed
	/// positions. freeze and paused are both set and cleared within the call, and pending moves are
	/// discarded before and after.
	/// </summary>
	public void OnGroupBox()
	{
        if (freeze)
            return;
        GameAudio.Play("CubeRotate");
        freeze = true;
        paused = true;
        moves.Clear();
        
        int id_color = 0;
        while (true)
        {
            List<BoxController> objects = GetListVisibleObject(BoxController.BoxType.ColorBox);
            List<List<BoxController>> zones = new List<List<BoxController>>()
            {
                new List<BoxController>(),new List<BoxController>(),new List<BoxController>(),new List<BoxController>(),new List<BoxController>(),new List<BoxController>(),
            };
            foreach (BoxController obj in objects)
            {
                int zone = (int)GetZoneInPosition(obj.boxPos.x, obj.boxPos.y);
                zones[zone].Add(obj);
                if (zone == 0)
                {
                    Debug.Log("ZoneCol: " + obj.color);
                }
            }
            if (id_color > zones.Count - 1)
                break;
            List<List<BoxController>> rem_zon = new List<List<BoxController>>(zones);
            rem_zon.RemoveAt(id_color);
            // Casts the loop index to a colour, so zone k is filled with the colour whose enum
            // value is k.
            BoxController.BoxColor color = (BoxController.BoxColor)id_color;
            Debug.Log("Color: " + color);
            foreach (BoxController box in zones[id_color])
            {
                if (box.color != color)
                {
                    Debug.Log("Name: " + box.name + " : " + box.color + " : " + color);
                    MoveZoneObj(box, rem_zon, id_color, color);
                }
            }
            id_color++;
        }
        Debug.Log("Group Deselect");
        moves.Clear();
        freeze = false;
        paused = false;
	}

    /// <summary>
    /// Reveals the artefact picture on every visible colour tile that carries one, then disarms the
    /// booster.
    /// </summary>
    public void On_Active_Visible_ART()
    {
        is_artefact_use = false;
        foreach (BoxController box in GetListVisibleObject(BoxController.BoxType.ColorBox))
        {
            if (box.artefact_use != null)
            {
                box.ShowArtefact_Optic();
            }
        }
        Debug.Log("Deactive Art visible");
    }

    /// <summary>
    /// Visible here means at or above currentYLevel. Rows above the screen are included, and lava,
    /// keys, big artefacts, NoGen2 fillers and empty cells are excluded.
    /// </summary>
    private List<BoxController> GetListVisibleObject(BoxController.BoxType type)
    {
        List<BoxController> lst = new List<BoxController>();
        foreach (BoxController box in boxes.Values)
        {
            if (box.boxPos.y >= currentYLevel && box.type == type && box.local_id < BoxController.COLORS_COUNT
                && box.color != BoxController.BoxColor.big_art && box.color != BoxController.BoxColor.key
                && box.color != BoxController.BoxColor.lava && box.color != BoxController.BoxColor.None && box.color != BoxController.BoxColor.NoGen2)
            {
                lst.Add(box);
            }
        }
        return lst;
    }

    /// <summary>
    /// Removes every colour tile in center_box's row. GetBoxLine returns nothing for rows outside
    /// the window. Walls and tiles of other types stay, and the next gravity pass in Update fills
    /// the gaps.
    /// </summary>
    public void OnDrill(BoxController center_box, tk2dButton btn)
    {
        GameObject rocket_ready = GameObject.Find("RocketReady");
        if (rocket_ready != null)
        {
            DestroyObject(rocket_ready);
        }
        GameAudio.Play("Drill");
        Is_Drill_Active = false;
        foreach (BoxController box in GetBoxLine(center_box.boxPos.y))
        {
            if (box.type == BoxController.BoxType.ColorBox)
            {
                DelBox(box);
            }
        }
        Debug.Log("Deactive Drill");
    }

    /// <summary>
    /// Works like OnDrill, but clears center_box's column within the visible window instead of its
    /// row.
    /// </summary>
    public void ONRocketDrill(BoxController center_box, tk2dButton btn)
    {
        GameObject rocket_ready = GameObject.Find("RocketReady");
        if (rocket_ready != null)
        {
            DestroyObject(rocket_ready);
        }
        GameAudio.Play("RocketStart");
        is_Rocket_Drill_Active = false;
        foreach (BoxController box in GetBoxLineX(center_box.boxPos.x))
        {
            if (box.type == BoxController.BoxType.ColorBox)
            {
                DelBox(box);
            }
        }
        Debug.Log("Deactive Rocket Drill");
    }

    /// <summary>
    /// Returns the tiles of the visible window row by row, starting at currentYLevel.
    /// </summary>
    public List<BoxController> GetObjectVisible()
    {
        List<BoxController> lst = new List<BoxController>();
        for (int y = currentYLevel; y < currentYLevel + boxesYScreenSize; y++)
        {
            for (int x = 0; x < boxesXSize; x++)
            {
                BoxController box = GetBox(x, y);
                if (box != null)
                {
                    lst.Add(box);
                }
            }
        }
        return lst;
    }

    /// <summary>
    /// Clears the cells in center_box.hand plus the four diagonals. A plain bomb takes any colour
    /// tile, while a coloured TNT takes only tiles of its own colour. Unlocked granite walls are
    /// removed in either case, and the TNT itself is always removed last.
    /// </summary>
    public void OnTNT(BoxController center_box, BoxController.tnt_color _color)
    {
        BoxController.BoxColor color = (BoxController.BoxColor)_color;
		// Returns without disarming Is_TNT_ACTIVE while the field is busy or tiles are still
		// moving, so the booster stays armed for another tap.
		if (freeze || iTweenCnt > 0)
			return;
        Is_TNT_ACTIVE = false;
        Debug.Log("OnTNT");
		freeze = true;
        GameAudio.Play("BombExplosion");
        // Copies hand so that appending the four diagonal offsets leaves center_box.hand
        // unchanged.
        List<Vector2> offsets = new List<Vector2>(center_box.hand);
        offsets.Add(new Vector2(1, 1));
        offsets.Add(new Vector2(-1, 1));
        offsets.Add(new Vector2(1, -1));
        offsets.Add(new Vector2(-1, -1));
		foreach (var c in offsets)
        {
            Debug.Log(c.ToString());
            BoxController box = GetBox(center_box.boxPos.x + Convert.ToInt32(c.x), center_box.boxPos.y + Convert.ToInt32(c.y));
            if (box != null)
            {
                if (box.type == BoxController.BoxType.ColorBox && box.local_id < BoxController.COLORS_COUNT)
                {
                	// For a coloured TNT, the tile's colour must equal _color cast to BoxColor. A
                	// removed tile skips the granite check below.
                	if (_color == BoxController.tnt_color.bomb || color == box.color)
                    {
                        DelBox(box);
                        continue;
                    }
                }
            }
            if (box != null && box.granite == true && box.Set_Get_Lock == false)
            {
                DelBox(box);
            }
		}
        DelBox(center_box);
        freeze = false;
		Debug.Log("Deactive TNT");
    }
	/// <summary>
	/// Removes every visible colour tile of _color, then center_box itself when one is given.
	/// Unlike the other boosters, this method does not check freeze.
	/// </summary>
	public void OnColor(BoxController center_box, BoxController.BoxColor _color)
	{
        is_Color_Active = false;
		foreach (var c in GetObjectVisible())
        {  
			if (c.type == BoxController.BoxType.ColorBox && c.color == _color)
            {
				DelBox(c);
            }
		}
		if (center_box != null)
        {
			DelBox(center_box);
        }
		Debug.Log("Deactive Color");
	}
    public void OnHammer(BoxController center_box, tk2dButton btn)
    {
        if (freeze)
            return;
        freeze = true;
        GameAudio.Play("MolotokHit");
        is_Hammer_Active = false;
        DelBox(center_box);
        Debug.Log("Deactive Hammer");
        freeze = false;
    }
    /// <summary>
    /// Fires at most one rune per frame. For the first rune tile that has a same-colour direct
    /// neighbour on its axis, that neighbour's whole group is cleared through DelColorBoxes.
    /// Returning right after the removal ends the enumeration of boxes.Values, which DelColorBoxes
    /// has changed. Any exception is swallowed, and the rune step is skipped for that frame.
    /// </summary>
    private void DelRune()
    {
        if (freeze || moves.Count > 0)
            return;
        try
        {
            foreach (BoxController rune_box in boxes.Values)
            {
                if (rune_box.Set_Get_Rune)
                {
                    foreach (BoxController select in rune_box.DirectSameColorNeighbors())
                    {
                        if (IsRuneDestr(rune_box, select))
                        {
                            DelColorBoxes(select);
                            return;
                        }
                    }
                }
            }
        }
        catch
        { 
        }
    }
	/// <summary>
	/// Removes every tile that shows an artefact. It enumerates a copy of boxes.Values because
	/// DelBox removes entries from boxes.
	/// </summary>
	void DelTreasures()
	{
        try
        {
            foreach (BoxController box in new List<BoxController>(boxes.Values))
            {
                if (box.show_art)
                {
                    DelBox(box);
                }
            }
        }
        catch
        {

        }
	}
	/// <summary>
	/// Once the bottom of the field is on screen and nothing is moving, strips the glass coating
	/// from the colour tiles in row 0. The tiles themselves stay.
	/// </summary>
	void DelGlass()
	{
        if (currentYLevel != 0)
            return;
        if (freeze || moves.Count > 0 || iTweenCnt>0)
            return;

        freeze = true;
        try
        {
            for (int i = 0; i < boxesXSize; i++)
            {
                BoxController box = GetBox(i, 0);
                if (box != null && box.type == BoxController.BoxType.ColorBox && box.SetGlassActive == true)
                {
                    GameAudio.Play("GlassCubeBroke");
                    box.SetGlassActive = false;
                }
            }
        }
        catch { }
        freeze = false;
	}
	/// <summary>
	/// Running out of time or steps makes FinnishGame show the out-of-time purchase window instead
	/// of a result.
	/// </summary>
	void OnEvent_GameInterfaceEndOfTime(GameObject sender)
	{
        FinnishGame(false, false, true); 
    }
	void OnEvent_GameInterfaceEndOfSteps(GameObject sender)
	{
        FinnishGame(false, false, true); 
    }
	/// <summary>
	/// Pauses the tile tweens and asks for confirmation. OnEvent_MessageWindowOk then calls
	/// FinnishGame without the post-game sprite, which leads straight to the final window, and
	/// OnEvent_MessageWindowClose resumes play.
	/// </summary>
	void Exit()
	{
		Pause();
        Transform messageWindow = InterfaceHelper.ShowMessage("Exit Level", "Are you sure?", "Yes", "Cancel");//Остановка игры
        messageWindow.GetComponent<EventDispatcher>().AddListener(gameObject);
	}
	void OnEvent_MessageWindowOk(GameObject sender)
	{
        FinnishGame(false, false, false);
		Destroy(sender.gameObject);
	}
    void OnEvent_MessageWindowClose(GameObject sender)
	{
		Resume();
	}
	/// <summary>
	/// Counts the targets whose counter reaches targetParams[i][0], and wins only when every target
	/// does. A level with no targets therefore wins, and an unknown target type never counts as
	/// met. Every non-score target i needs blocks_finish_info[i]. The percent target uses integer
	/// division: 45 of 81 tiles gives 4500 / 81 = 55.
	/// </summary>
	bool WinOrNotWin()
	{
        int met_targets = 0;
		for (int i = 0; i < Data.Instance.levelsData.currentTarget.Count; i++)
        {
            bool is_next = false;
			if (Data.Instance.levelsData.currentTarget[i] == LevelsData.TARGET_SCORE)
            {
				is_next = Data.Instance.levelsData.currentScore >= Data.Instance.levelsData.targetParams[i][0];
            }
			else if (Data.Instance.levelsData.currentTarget[i] == LevelsData.TARGET_BLOCKS_COUNT_OF_COLOR)
            {
				is_next = blocks_finish_info[i].blocks_count_of_color >= Data.Instance.levelsData.targetParams[i][0];
            }
			else if (Data.Instance.levelsData.currentTarget[i] == LevelsData.TARGET_BLOCKS_PERCENT)
			{
				int percents = blocks_finish_info[i].collect_blocks * 100 / blocks_finish_info[i].total_blocks;
				is_next = percents >= Data.Instance.levelsData.targetParams[i][0];
			}
            else if (Data.Instance.levelsData.currentTarget[i] == LevelsData.TARGET_TREASURES_COUNT)
            {
                is_next = blocks_finish_info[i].treasures_collected >= Data.Instance.levelsData.targetParams[i][0];
            }
            else if (Data.Instance.levelsData.currentTarget[i] == LevelsData.TARGET_GNOMES_COUNT)
            {
                Debug.Log(i);
                Debug.Log(blocks_finish_info[i].gnomes_collected);
                Debug.Log(Data.Instance.levelsData.targetParams[i][0]);
                is_next = blocks_finish_info[i].gnomes_collected >= Data.Instance.levelsData.targetParams[i][0];
            }
            else if (Data.Instance.levelsData.currentTarget[i] == LevelsData.TARGET_GNOMES_AND_ARTEFACTS_COUNT)
            {
                is_next = (blocks_finish_info[i].treasures_collected + blocks_finish_info[i].gnomes_collected) >= Data.Instance.levelsData.targetParams[i][0];
            }
            else
            {
                is_next = false;
            }
            if (is_next)
            {
                met_targets++;
            }
        }
		return met_targets == Data.Instance.levelsData.currentTarget.Count;
	}
    /// <summary>
    /// WinOrNotWin overwrites the isWin argument, so the outcome depends only on the targets.
    /// showPostgame chooses between the win or lose sprite window and going straight to the final
    /// window, and outOfTimeOrSteps shows the purchase window instead. freeze is set here and not
    /// released, which stops further field steps.
    /// </summary>
    void FinnishGame(bool isWin, bool showPostgame = true, bool outOfTimeOrSteps = false)
	{        
        if (Time.time < start_time)
        {
            return;
        }
        is_finish = true;
		freeze = true;
        isWin = WinOrNotWin();
        this.isWin = isWin;
        if (isWin)
        {
            if (gnome_count > 0)
            {
                GameAudio.Play("DwarfSuccessEndLevel");
            }
            // Per-level record: [0] is set to 1 on a win, [1] holds the best score, [2] the best
            // star count, and [3] whether this run set a new best.
            Data.Instance.levelsData.levels[Data.Instance.levelsData.currentLevel][0] = 1;
            // Compared against the stored score; only a higher score replaces it.
            bool bestScore = Data.Instance.levelsData.currentScore > Data.Instance.levelsData.levels[Data.Instance.levelsData.currentLevel][1];
            GameAudio.Play(bestScore ? "HighScore" : "WithoutHighScore");
            if (bestScore)
                Data.Instance.levelsData.levels[Data.Instance.levelsData.currentLevel][1] = Data.Instance.levelsData.currentScore;
            // Stars come from the scoreForStars thresholds. With thresholds 100, 200 and 300, a
            // score of 250 gives 2 stars, and a win always gives at least 1. The stored value only
            // ever rises.
            int stars;
            if (Data.Instance.levelsData.currentScore >= Data.Instance.levelsData.scoreForStars[2])
                stars = 3;
            else if (Data.Instance.levelsData.currentScore >= Data.Instance.levelsData.scoreForStars[1])
                stars = 2;
            else
                stars = 1;
            
            if (stars > Data.Instance.levelsData.levels[Data.Instance.levelsData.currentLevel][2])
                Data.Instance.levelsData.levels[Data.Instance.levelsData.currentLevel][2] = stars;
            Data.Instance.levelsData.levels[Data.Instance.levelsData.currentLevel][3] = bestScore ? 1 : 0;
            Data.Instance.Save();
        }
        if (!outOfTimeOrSteps)
        {
            if (!isWin)
                GameAudio.Play("Loose");
            Transform prefab = (Resources.Load("Prefabs/PreGame") as GameObject).transform;
            if (showPostgame && prefab != null)
            {
                prefab = Instantiate(prefab) as Transform;
                prefab.GetComponent<tk2dSprite>().SetSprite(isWin ? "win" : "lose");
                prefab.GetComponent<EventDispatcher>().AddListener(gameObject);
            }
            else
            {
                OnEvent_PreGameClose(null);
            }
        }
        else
        {
            GameAudio.Play("TimeWarning");
            GameObject prefab = Instantiate(Resources.Load("Prefabs/interface_elements/OutOfTimeWindow")) as GameObject;
            if (prefab != null)
            {
                prefab.GetComponent<EventDispatcher>().AddListener(gameObject);
            }
        }
	}
	/// <summary>
	/// Declining the purchase ends the level with the post-game window.
	/// </summary>
	void OnEvent_OutOfTimeCloseWindow(GameObject sender)
	{
        FinnishGame(false, true, false); 
    }
	/// <summary>
	/// The window has already taken the gems; the bought moves or time are added and play goes on.
	/// </summary>
	void OnEvent_OutOfTimeBuy(GameObject sender)
	{
		gameInterfaceController.AddMovesOrTime();
		Resume();
		// FinnishGame left freeze set, so clearing it here lets the field steps run again.
		freeze = false;
	}
    /// <summary>
    /// Handles buttons whose parent's name starts with NotEnoughGoldWindow. The pressed button's
    /// object is destroyed; buyButton then opens the store window, and closeButton shows the losing
    /// final window.
    /// </summary>
    void HandleButtonPressedEvent (tk2dButton source)
    {
        if(source.transform.parent.name.Substring(0, "NotEnoughGoldWindow".Length) == "NotEnoughGoldWindow")
		{
			Destroy(source.gameObject);
			
			if (source.name == "buyButton")
			{
				GameObject prefab = Instantiate(Resources.Load("Prefabs/interface_elements/storeWindow")) as GameObject;
			}
			else if (source.name == "closeButton")
			{
				gameInterfaceController.ShowFinalWindow(false);				
			}
		}
    }
	/// <summary>
	/// Stops or restarts every tile tween. The paused flag also stops Update's field steps and
	/// DelColorBoxes.
	/// </summary>
	public void Pause()
	{
		paused = true;
		foreach (var c in boxes)
			iTween.Pause(c.Value.gameObject);
	}
	public void Resume()
	{
		paused = false;
		foreach (var c in boxes)
			iTween.Resume(c.Value.gameObject);
	}
	/// <summary>
	/// Reloads the current scene so that a new controller builds the level again. The static grid
	/// sizes keep their values until LoadXmlMap reassigns them.
	/// </summary>
	public void Restart()
	{
		Application.LoadLevel(Application.loadedLevel);
	}
	void OnEvent_PreGameClose(GameObject sender)
	{
		gameInterfaceController.ShowFinalWindow(isWin);
	}
    /// <summary>
    /// Reads level currentLevel + 1 from persistentDataPath/levels first, then from Resources; for
    /// example, currentLevel 4 reads level_005.xml. Root attributes set the star thresholds, up to
    /// three targets, the time or click limit, the rocket score, the sizes and the colour list.
    /// refiling_block children describe refill tiles, and block children describe cells. It must
    /// run before anything reads the sizes or targets, which is why GenerateBoxes calls it first.
    /// </summary>
    void LoadXmlMap()
    {
        XDocument doc = null;
        int level_num = Data.Instance.levelsData.currentLevel + 1;
		String filepath = Application.persistentDataPath + "/levels/level_"+string.Format("{0:000}", level_num)+".xml";
		print(filepath);
		if (File.Exists(filepath))
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			// With no resolver, the reader does not fetch external DTDs or entities.
			settings.XmlResolver = null;
			using (XmlReader fileReader = XmlReader.Create(filepath, settings))
				doc = XDocument.Load(fileReader);
		}
		else
		{
			print("levels/level_"+string.Format("{0:000}", level_num));
			TextAsset text = Resources.Load("levels/level_"+string.Format("{0:000}", level_num)) as TextAsset;
			if (text != null)
				doc = XDocument.Parse(text.text);
		}
        // Without a document, nothing is cleared or set, so the previous sizes, targets and refill
        // list stay in effect.
        if (doc == null || doc.Root == null)
            return;
        refiling_obj.Clear();
        Data.Instance.levelsData.currentTarget.Clear();
        Data.Instance.levelsData.targetParams.Clear();
        XElement root = doc.Root;
        XAttribute stars = root.Attribute("score_stars");
        XAttribute target = root.Attribute("target_type");
        XAttribute targetParams = root.Attribute("target_params");
        XAttribute secondTarget = root.Attribute("second_target_type");
        XAttribute secondTargetParams = root.Attribute("second_target_params");
        XAttribute thirdTarget = root.Attribute("third_target_type");
        XAttribute thirdTargetParams = root.Attribute("third_target_params");
        XAttribute target_rocket = root.Attribute("target_rocket_score");
        XAttribute refiling_active = root.Attribute("refilling");//Генерировать или использовать старую генераци
        XAttribute timer = root.Attribute("timer");
        XAttribute clickLimit = root.Attribute("click_limit");
        XAttribute limit_y = root.Attribute("max_y");
        XAttribute limit_x = root.Attribute("max_x");
        XAttribute gen_color = root.Attribute("use_generation_color");
        string[] values = new string[0];
        if (stars != null)
        {
            // Fills scoreForStars by position, so a value beyond its length would index past the
            // end and throw.
            values = stars.Value.Split(new char[] { ',' });
            for (int i = 0; i < values.Length; i++)
            {
                Data.Instance.levelsData.scoreForStars[i] = int.Parse(values[i]);
            }
        }
        if(target != null && targetParams != null)
        {
            // Each target adds its type to currentTarget and its parameters as a new list at the
            // same index, so targetParams[i] always belongs to currentTarget[i]. A target that
            // lacks either attribute is skipped entirely, which shifts the later targets down one
            // index.
            Data.Instance.levelsData.currentTarget.Add(int.Parse(target.Value));
            values = targetParams.Value.Split(new char[] { ',' });
            int target_index = Data.Instance.levelsData.targetParams.Count;
            Data.Instance.levelsData.targetParams.Add(new List<int>());
            for (int i = 0; i < values.Length; i++)
            {
                Data.Instance.levelsData.targetParams[target_index].Add(int.Parse(values[i]));
            }
        }
        if(secondTarget != null && secondTargetParams != null)
        {

            Data.Instance.levelsData.currentTarget.Add(int.Parse(secondTarget.Value));
            values = secondTargetParams.Value.Split(new char[] { ',' });
            int target_index = Data.Instance.levelsData.targetParams.Count;
            Data.Instance.levelsData.targetParams.Add(new List<int>());
            for (int i = 0; i < values.Length; i++)
            {
                Data.Instance.levelsData.targetParams[target_index].Add(int.Parse(values[i]));
            }
        }
        if (thirdTarget != null && thirdTargetParams != null)
        {

            Data.Instance.levelsData.currentTarget.Add(int.Parse(thirdTarget.Value));
            values = thirdTargetParams.Value.Split(new char[] { ',' });
            int target_index = Data.Instance.levelsData.targetParams.Count;
            Data.Instance.levelsData.targetParams.Add(new List<int>());
            for (int i = 0; i < values.Length; i++)
            {
                Data.Instance.levelsData.targetParams[target_index].Add(int.Parse(values[i]));
            }
        }
        
        //Level_Gen
        is_newmode = refiling_active != null && refiling_active.Value == "true";

        if (is_newmode)
        {
            // Entries need both type and probability. The type string decides which of the other
            // attributes are read, and a type outside 0-5 is dropped by the continue in the
            // default case.
            foreach (XElement _obj in doc.Root.Elements("refiling_block"))
            {
                XAttribute _type_refiling = _obj.Attribute("type");
                if (_type_refiling == null)
                {
                    continue;
                }
                XAttribute _probability = _obj.Attribute("probability");
                if (_probability == null)
                {
                    continue;
                }
                
                XAttribute _color = _obj.Attribute("color");
                XAttribute _glass = _obj.Attribute("glass");
                XAttribute _grass = _obj.Attribute("grass");
                XAttribute _lock = _obj.Attribute("lock");
                XAttribute _rune = _obj.Attribute("rune");
                XAttribute _multiplier = _obj.Attribute("multiplier");
                XAttribute _trapped = _obj.Attribute("trapped");
                XAttribute _destroylevel = _obj.Attribute("destroylevel");
                
                RefilingGen_Info info_box = new RefilingGen_Info();
                info_box.BlockType = (RefilingGen_Info.type_reffeling)(int.Parse(_type_refiling.Value));
                info_box.Probability_of_occurrence = int.Parse(_probability.Value);
                
                switch (_type_refiling.Value.ToString())
                {   
                    case "0":
                        if (_color != null)
                        {
                            info_box.Color = (color_map)(int.Parse(_color.Value));
                        }
                        if (_glass != null)
                        {
                            info_box.Glass = _glass.Value == "true";
                        }
                        if (_grass != null)
                        {
                            info_box.Grass = _grass.Value == "true";
                        }
                        if (_lock != null)
                        {
                            info_box.Locker = _lock.Value == "true";
                        }
                        if (_rune != null)
                        {
                            // Only the values 0 and 1 arm a rune; any other value leaves the block
                            // without one.
                            if(_rune.Value == "0" || _rune.Value == "1")
                            {
                                info_box.Rune = true;
                                info_box.TypeRune = (RefilingGen_Info.rune_type)(int.Parse(_rune.Value));
                                
                            }
                        }
                        if (_multiplier != null)
                        {
                            int Mult = int.Parse(_multiplier.Value);
                            // Multipliers of 1 or less are ignored, and the default stays in
                            // place.
                            if (Mult > 1)
                            {
                                info_box.Multiplier = Mult;
                            }
                        }
                        break;
                    case "1":
                        if (_trapped != null)
                        {
                            info_box.Trapped = true;
                            info_box.TrappedColor = (color_map)(int.Parse(_trapped.Value));//Цвет заключения
                        }
                        break;
                    case "2":
                        if (_destroylevel != null)
                        {
                            info_box.DestroyLevel = int.Parse(_destroylevel.Value);
                        }
                        break;
                    case "3":
                        if (_destroylevel != null)
                        {
                            info_box.DestroyLevel = int.Parse(_destroylevel.Value);
                        }
                        break;
                    case "4":
                         if (_glass != null)
                         {
                            info_box.Glass = _glass.Value == "true";
                         }
                        break;
                    case "5":
                        if (_color != null)
                        {
                            info_box.Color = (color_map)(int.Parse(_color.Value));
                        }
                        if (_glass != null)
                        {
                            info_box.Glass = _glass.Value == "true";
                        }
                        break;
                    default:
                        continue;
                }

                refiling_obj.Add(info_box);
            }
        }
        
        // A timer takes precedence over click_limit, and the unused limit is set to zero. With
        // neither attribute, both limits are zero.
        if (timer != null)
        {
            gameInterfaceController.timeLimit = int.Parse(timer.Value);
            gameInterfaceController.clickLimit = 0;
        }
        else if (clickLimit != null)
        {
            gameInterfaceController.clickLimit = int.Parse(clickLimit.Value);
            gameInterfaceController.timeLimit = 0;
        }
        else
        {
            gameInterfaceController.clickLimit = 0;
            gameInterfaceController.timeLimit = 0;
        }

        // Reset first, so a level without target_rocket_score has no rocket offer.
        score_view_rocket = 0;
        if(target_rocket != null)
        score_view_rocket = int.Parse(target_rocket.Value);

        if (limit_x != null)
        {
            boxesXSize = int.Parse(limit_x.Value);
            Debug.Log("Size X: "+boxesXSize);
        }

        if (limit_y != null)
        {
            boxesYSize = int.Parse(limit_y.Value);
            Debug.Log("Size Y: " + boxesYSize+" : " + limit_y.Value);
        }

        if (gen_color != null)
        {
            use_color_generation.Clear();
            string[] color_ids = gen_color.Value.Split(new char[] { ',' });
            foreach (string color_id in color_ids)
            {
                // Empty pieces, such as those from a trailing comma, are skipped.
                if (color_id != string.Empty)
                {
                    use_color_generation.Add(int.Parse(color_id));
                }
            }
        }

        // Cells missing x, y or id are logged and ignored. obstackle_granite is stored as
        // wall_solid with the granit flag. no_generation leaves the cell empty, and no_generation2
        // asks for a filler tile. Every other id keeps only the attributes that its block type
        // accepts.
        foreach (XElement _obj in doc.Root.Elements("block"))
        {
            XAttribute x = _obj.Attribute("x");
            XAttribute y = _obj.Attribute("y");
            XAttribute id = _obj.Attribute("id");
            InfoZone zone = new InfoZone();
            if (x == null || y == null || id == null)
            {
                Debug.Log("Nulled");
            }
            else
            {
                int _x = int.Parse(x.Value.ToString());
                int _y = int.Parse(y.Value.ToString());
                int block_id = 0;
                string name = id.Value;
                if (name == "obstackle_granite")
                {
                    name = "wall_solid";
                    zone.granit = true;
                }
                block_id = DataId.GetIdinName(name);
                zone.X = _x;
                zone.Y = _y;
                zone.ID = block_id;
                
                if (id.Value == "no_generation")
                {
                    zone.no_gen = true;
                    zone.no_gen2 = false;
                    loadxmldata.Add(new PositionZone(_x, _y), zone);
                }
                else if (id.Value == "no_generation2")
                {
                    zone.no_gen = true;
                    zone.no_gen2 = true;
                    loadxmldata.Add(new PositionZone(_x, _y), zone);
                }
                else
                {

                    XAttribute glass = _obj.Attribute("glass");
                    XAttribute grass = _obj.Attribute("grass");
                    XAttribute _lock = _obj.Attribute("lock");
                    XAttribute boosters = _obj.Attribute("boosters");
                    XAttribute texture_wall = _obj.Attribute("texture_wall");

                    XAttribute rune = _obj.Attribute("rune");
                    XAttribute vert = _obj.Attribute("vert");
                    XAttribute wooden_planks_level = _obj.Attribute("wooden_planks_level");
                    XAttribute destroy_level = _obj.Attribute("destroy_level");

                    XAttribute trapped_id = _obj.Attribute("trapped_id");
                    XAttribute attach_id = _obj.Attribute("attach_id");
                    XAttribute bigart_level = _obj.Attribute("bigart_icon");
                    XAttribute artefact = _obj.Attribute("art");
                    XAttribute _visible = _obj.Attribute("visible");

                    if (glass != null)
                    {
                        zone.Is_Glass = ((block_id <= BoxController.KEY_BOX_ID || (block_id >= BoxController.BOMBT_AND_TNT_ID && block_id < BoxController.GNOME_ID)) && glass.Value == "true");
                    }
                    if (grass != null)
                    {
                        zone.Is_Grass = block_id < BoxController.COLORS_COUNT && grass.Value == "true";
                    }
                    if (_lock != null)
                    {
                        zone.Is_Lock = (block_id < BoxController.COLORS_COUNT || block_id == BoxController.WALL_SOLID_ID) && _lock.Value == "true";
                    }
                    if (boosters != null && block_id < BoxController.COLORS_COUNT)
                    {
                        zone.Boosters = int.Parse(boosters.Value);
                    }
                    if (texture_wall != null)
                    {
                        zone.name_texture_wall = texture_wall.Value;
                        zone.Visible = true;
                    }

                    if (rune != null && vert != null && block_id < BoxController.COLORS_COUNT)
                    {
                        zone.Is_Rune = (rune.Value == "true");
                        zone.Vertec = InfoZone.state_vet.Horizontal;
                        if (vert.Value == "vertical")
                        {
                            zone.Vertec = InfoZone.state_vet.Vertival;
                        }
                    }
                    if (wooden_planks_level != null && block_id == BoxController.WOODEN_PLANK_ID)
                    {
                        zone.WoodePlank_Level = int.Parse(wooden_planks_level.Value);
                    }
                    if (destroy_level != null)
                    {
                        int lvl = int.Parse(destroy_level.Value);
                        if (block_id == BoxController.LAVA_ID)
                        {
                            zone.lava_level = lvl;
                        }
                        else if (block_id == BoxController.GLASS_ID)
                        {
                            zone.GLASS_LEVEL = lvl;
                        }
                    }
                    zone.ID_TRAPED = -1;
                    if (trapped_id != null && block_id == BoxController.GNOME_ID)
                    {
                        zone.ID_TRAPED = DataId.GetIdinName(trapped_id.Value);
                    }

                    if (attach_id != null && block_id == BoxController.BIG_ARTEFACT_ID)
                    {
                        zone.Attach_ID = int.Parse(attach_id.Value);
                        if (bigart_level != null)
                        {
                            zone.icon_gig_artefact = bigart_level.Value;
                        }
                    }

                    if (artefact !=  null)
                    {
                        Debug.Log("Art: " + artefact.Value + " : " + DataId.Artefact_Data_Base.ContainsKey(artefact.Value));
                    }
                    // Artefacts attach only to colour blocks whose artefact name Load_Artefact
                    // registered. The visible attribute sets the Visible flag on the registry's
                    // Info_Artefact entry.
                    if (artefact != null && block_id < BoxController.COLORS_COUNT && DataId.Artefact_Data_Base.ContainsKey(artefact.Value))
                    {
                        Info_Artefact artefact_info = DataId.Artefact_Data_Base[artefact.Value];
                        zone.Artefact_Info = artefact_info;
                        
                        if (_visible != null)
                        {
                            Debug.Log(artefact.Value);
                            artefact_info.Visible = (_visible.Value == "true");
                        }
                    }
                    
                    loadxmldata.Add(new PositionZone(_x, _y), zone);
                }
            }
        }
        // In refill mode the grid is one screen tall, so startYLevel becomes 0 and Pregenerator's
        // top row is the top of the field.
        if (is_newmode && boxesYSize > boxesYScreenSize)
        {
            boxesYSize = boxesYScreenSize;
        }
    }
    /// <summary>
    /// A linear scan comparing coordinates, so it does not depend on how PositionZone compares. It
    /// returns the first match, or null when the cell has no entry.
    /// </summary>
    public InfoZone GetZone(int x, int y)
    {
        foreach (PositionZone key in loadxmldata.Keys)
        {
            if (key.x == x && key.y == y)
            {
                return loadxmldata[key];
            }
        }
        return null;
    }
	/// <summary>
	/// Unlocks every locked tile, playing the key sound once, and removes the granite walls among
	/// them. Granite walls that were not locked stay.
	/// </summary>
	public void UnLockAllBoxes()
	{
        bool isListen = false;
        if (freeze) return;
        freeze = true;
        List<BoxController> del_box = new List<BoxController>();
		foreach (BoxController obj in boxes.Values)
		{
			if (obj.Set_Get_Lock)
			{
                if (!isListen)
                {
                    isListen = true;
                    GameAudio.Play("OpenKey");
                }
						obj.Set_Get_Lock = false;
                if (obj.granite)
                {
                    del_box.Add(obj);
                }
			}
		}
        // Takes del_box.Count before the loop and deletes from the front of the list that many
        // times.
        for (int i = del_box.Count, p = 0; p < i; p++)
        {
            DelBox(del_box[0]);
            del_box.RemoveAt(0);
        }
        freeze = false;
	}

	/// <summary>
	/// Builds every cell column by column, from the top row down, after LoadXmlMap has set the
	/// sizes and targets, and recomputes startYLevel from the new boxesYSize. Rows are placed
	/// relative to startYLevel, so with 18 rows row 9 sits at fieldOffset.y and row 17 at
	/// fieldOffset.y + 8 * 64. It then creates one finish tracker per target, scrolls fields taller
	/// than 18 rows, draws big artefact pictures and positions the border lines.
	/// </summary>
	private void GenerateBoxes() 
	{
        Debug.Log("Generate Boxes");
        box_glass.Clear();
		LoadXmlMap();
        startYLevel = boxesYScreenSize < boxesYSize ? boxesYSize - boxesYScreenSize : 0;
        Dictionary<string, BoxController> FindAttach_Art = new Dictionary<string, BoxController>();
        for (int i = 0; i < boxesXSize; i++)
        {
            for (int j = boxesYSize - 1; j >= 0; j--)
            {
                Transform NewBox = null;
                InfoZone zoneInfo = GetZone(i, j);
                // A cell with no description gets a normal tile with a random colour from
                // use_color_generation.
                if (zoneInfo == null)
                {
                    NewBox = Instantiate(boxPrefab) as Transform;
                }
                else
                {
                    if (zoneInfo.no_gen && !zoneInfo.no_gen2)
                    {   
                        continue;
                    }
                    else
                    {
                        if (zoneInfo.no_gen2)
                        {
                            // NoGen2 fillers are colour-typed but never movable, and vertical
                            // gravity can pass tiles through a run of them.
                            NewBox = Instantiate(fixElPrefab) as Transform;
                            NewBox.GetComponent<BoxController>().type = global::BoxController.BoxType.ColorBox;
                            NewBox.GetComponent<BoxController>().color = global::BoxController.BoxColor.NoGen2;
                            NewBox.Find("box_picture").gameObject.SetActive(false);
                            nogen2_pos.Add(new Position(i, j));
                        }
                        else
                        {

                            if (zoneInfo.ID == global::BoxController.GNOME_ID | zoneInfo.ID == global::BoxController.WALL_SOLID_ID)
                            {
                                if (zoneInfo.ID == global::BoxController.GNOME_ID)
                                {
                                    gnome_count++;
                                    NewBox = Instantiate(gnomePrefab) as Transform;
                                }
                                else if (zoneInfo.ID == global::BoxController.WALL_SOLID_ID)
                                {
                                    NewBox = Instantiate(fixElPrefab) as Transform;
                                    NewBox.Find("box_picture").gameObject.SetActive(zoneInfo.Visible);
                                    if (zoneInfo.Visible)
                                    {
                                        NewBox.Find("box_picture").GetComponent<tk2dSprite>().SetSprite(zoneInfo.name_texture_wall);
                                    }
                                }
                            }
                            else
                            {
                                NewBox = Instantiate(boxPrefab) as Transform;
                            }
                        }
					}
				}
				Vector3 pos = NewBox.position;
				NewBox.name = i + ":" + j;
				pos.x = this.fieldOffset.x + distance * i;
				pos.y = this.fieldOffset.y + distance * (j - startYLevel);
				NewBox.position = pos;
				NewBox.parent = transform; 
				BoxController box = NewBox.GetComponent<BoxController>();
				var newPos = new Position(i, j);
				box.boxPos = newPos;
                box.start_position = newPos;
                box.zone_box = zoneInfo;
                if (zoneInfo == null)
                {
                    int color_id = use_color_generation[UnityEngine.Random.Range(0, use_color_generation.Count)]; 
                    box.SetColor(color_id);
                }
                else
                {
                    if (!zoneInfo.no_gen2)
                    {
                        // Lava and ice levels are stored twice: once as the start value and once
                        // as the current value that moveBox lowers.
                        box.start_laval_level = box.lava_level = zoneInfo.lava_level;
                        box.start_glass_level = box.glass_level = zoneInfo.GLASS_LEVEL;
                        if (zoneInfo.ID != BoxController.WALL_SOLID_ID && zoneInfo.ID != BoxController.GNOME_ID && zoneInfo.ID != BoxController.WOODEN_PLANK_ID)
                        {
                            box.SetColor(zoneInfo.ID);
                        }
                        else
                        {
                            // Wooden planks take the hamer colour, the plank id and a hidden
                            // picture. Walls and gnomes keep their prefab's colour.
                            if (zoneInfo.ID == BoxController.WOODEN_PLANK_ID)
                            {
                                box.color = BoxController.BoxColor.hamer;
                                box.local_id = zoneInfo.ID;
                                box.transform.Find("box_picture").gameObject.SetActive(false);
                            }
                        }
                        box.artefact_use = zoneInfo.Artefact_Info;
                        box.set_get_trapped = zoneInfo.ID_TRAPED;
                        box.Set_Get_Grass = zoneInfo.Is_Grass;
                        box.SetGlassActive = zoneInfo.Is_Glass;
                        box.granite = zoneInfo.granit;
                        box.Set_Get_Lock = zoneInfo.Is_Lock;
                        box.Set_Get_Rune = zoneInfo.Is_Rune;
                        box.SetVerRune = zoneInfo.Vertec;
                        box.boosters = zoneInfo.Boosters;
                        if (zoneInfo.ID == BoxController.BIG_ARTEFACT_ID)
                        {
                            box.Attach_ID = zoneInfo.Attach_ID;
                            if (zoneInfo.icon_gig_artefact != string.Empty)
                            {
                                // Dictionary.Add throws if two cells name the same icon.
                                FindAttach_Art.Add(zoneInfo.icon_gig_artefact, box);
                            }
                            if (!attached_groups.ContainsKey(zoneInfo.Attach_ID))
                            {
                                attached_groups.Add(zoneInfo.Attach_ID, new List<BoxController>());
                            }
                            attached_groups[zoneInfo.Attach_ID].Add(box);
                        }
                        box.SetLevelWooden = zoneInfo.WoodePlank_Level;
                        if (box.color == BoxController.BoxColor.glass)
                        {
                            box_glass.Add(box);
                        }
                        if (box.color == BoxController.BoxColor.lava)
                        {
                            box_lava.Add(box);
                        }
                        if ((zoneInfo.Artefact_Info != null) && zoneInfo.Artefact_Info.Visible)
                        {
                            box.ShowArtefact_Optic();
                        }
                    }
                }
                box.game = this;
				boxes.Add(newPos, NewBox.GetComponent<BoxController>());
			}

		}
        // Trackers are indexed by target: one is always created, plus a second and third when
        // there are that many targets. total_blocks counts every created tile, including walls,
        // fillers and gnomes.
        blocks_finish_info.Clear();
        blocks_finish_info.Add(new BlockFinishInfo());
        blocks_finish_info[0].total_blocks = boxes.Count;
		if (Data.Instance.levelsData.currentTarget.Count >= 2)
        { 
            blocks_finish_info.Add(new BlockFinishInfo());
            blocks_finish_info[1].total_blocks = boxes.Count;
		}
		if (Data.Instance.levelsData.currentTarget.Count >= 3)
        {
            blocks_finish_info.Add(new BlockFinishInfo());
            blocks_finish_info[2].total_blocks = boxes.Count;
		}
        // Fields taller than 18 rows are scrolled further by the extra rows. For example, 20 rows
        // add 2 to currentYLevel and move the field down by 2 * 64. Start later assigns
        // currentYLevel = startYLevel.
        if (boxesYSize - 1 > 17)
        {
            Vector3 pos1 = transform.position;
            int extra_rows = boxesYSize - 1 - 17;
            currentYLevel += extra_rows;
            iTween.MoveTo(gameObject, iTween.Hash("y", pos1.y - distance * extra_rows, "oncomplete", "Unfreeze", "oncompletetarget", gameObject, "easetype", "easeInOutQuint", "speed", screenMoveDownSpeed));
        }
        
        // In each big artefact group, the tile that named an icon shows a sprite built from that
        // texture, loaded from persistent data or from Resources. The other members' sprites are
        // hidden, so the group reads as one picture.
        foreach (KeyValuePair<string, BoxController> items in FindAttach_Art)
        {
            tk2dSpriteCollectionSize tpk_size = tk2dSpriteCollectionSize.Explicit(2 * 240, 2 * 480);
            string path_art = Application.persistentDataPath + Data.MAPS_FOLDER + "/" + items.Key;
            string path_seach_rsc = "Data/Artefact/" + items.Key;
            Texture2D loadTexture = THHelper.LoadTexture(path_art, path_seach_rsc, false);
            if (loadTexture != null)
            {
                DestroyObject(items.Value.GetSprite.gameObject);
                Rect target_size = new Rect(0, 0, loadTexture.width, loadTexture.height);
                Vector2 anchor = new Vector2(distance / 2, (target_size.height - distance / 2) / 2);
                GameObject generated_sprite = tk2dSprite.CreateFromTexture(loadTexture, tpk_size, target_size, anchor);
                generated_sprite.name = "box_picture";
                generated_sprite.transform.parent = items.Value.transform;
                generated_sprite.transform.localPosition = Vector3.zero;
            }
            foreach (BoxController obj in attached_groups[items.Value.Attach_ID])
            {
                if (obj != items.Value)
                {
                    obj.GetSprite.renderer.enabled = false;
                }
            }
        }

        // Places the four border lines around the field based on its size; an even width or height
        // shifts the offsets by a fixed amount.
        GameObject _line = GameObject.Find("Line");
        if (_line != null)
        {
            LineRenderer t0 = _line.transform.Find("01").GetComponent<LineRenderer>();
            LineRenderer t1 = _line.transform.Find("02").GetComponent<LineRenderer>();
            LineRenderer t2 = _line.transform.Find("03").GetComponent<LineRenderer>();
            LineRenderer t3 = _line.transform.Find("04").GetComponent<LineRenderer>();
            float cx = boxesXSize / 2.0f * LevelsData.OFFSET_X+15;
            float cy = boxesYSize / 2.0f * LevelsData.OFFSET_Y+5;
            if (boxesXSize % 2 == 0)
            {
                cx -= 10;
            }
            if (boxesYSize % 2 == 0)
            {
                cy -= 5;
            }
            if (t0 != null)
            {
                t0.SetPosition(0, new Vector3(-cx - 3, -cy - 10, 0));
                t0.SetPosition(1, new Vector3(-cx - 3, cy, 0));
            }
            if (t1 != null)
            {
                t1.SetPosition(0, new Vector3(cx - 5 , -cy - 10, 0));
                t1.SetPosition(1, new Vector3(cx - 5 , cy, 0));
            }
            if (t2 != null)
            {
                t2.SetPosition(0, new Vector3(cx, cy, 0));
                t2.SetPosition(1, new Vector3(-cx - 8, cy, 0));
            }
            if (t3 != null)
            {
                t3.SetPosition(0, new Vector3(cx, -cy - 10, 0));
                t3.SetPosition(1, new Vector3(-cx - 8, -cy - 10, 0));
            }
        }
    }
    /// <summary>
    /// Only the visible window is addressable. For any cell outside the grid columns or outside
    /// rows currentYLevel to currentYLevel + boxesYScreenSize - 1, it returns
    /// GetComponent&lt;BoxController&gt;() of this object instead of a tile. Inside the window,
    /// null means an empty cell. Every row and column scan relies on this, so tiles above the
    /// screen are invisible to those scans.
    /// </summary>
    public BoxController GetBox(int x, int y)
	{
        if (y < currentYLevel || y >= currentYLevel + boxesYScreenSize || x < 0 || x >= boxesXSize)
			return GetComponent<BoxController>();
		var pos = new Position(x,y);
		if (boxes.ContainsKey(pos))
			return boxes[pos];
		else
			return null;
	}
    /// <summary>
    /// Plays the target sound once per target as each one becomes met; targets already complete
    /// are skipped.
    /// </summary>
    void CheckComplead()
    {
        for (int i = 0; i < Data.Instance.levelsData.currentTarget.Count; i++)
        {
            if (complead.Contains(i))
                continue;

            bool is_next = false;
            if (Data.Instance.levelsData.currentTarget[i] == LevelsData.TARGET_SCORE)
            {
                is_next = Data.Instance.levelsData.currentScore >= Data.Instance.levelsData.targetParams[i][0];
            }
            else if (Data.Instance.levelsData.currentTarget[i] == LevelsData.TARGET_BLOCKS_COUNT_OF_COLOR)
            {
                is_next = blocks_finish_info[i].blocks_count_of_color >= Data.Instance.levelsData.targetParams[i][0];
            }
            else if (Data.Instance.levelsData.currentTarget[i] == LevelsData.TARGET_BLOCKS_PERCENT)
            {
                int percents = blocks_finish_info[i].collect_blocks * 100 / blocks_finish_info[i].total_blocks;
                is_next = percents >= Data.Instance.levelsData.targetParams[i][0];
            }
            else if (Data.Instance.levelsData.currentTarget[i] == LevelsData.TARGET_TREASURES_COUNT)
            {
                is_next = blocks_finish_info[i].treasures_collected >= Data.Instance.levelsData.targetParams[i][0];
            }
            else if (Data.Instance.levelsData.currentTarget[i] == LevelsData.TARGET_GNOMES_COUNT)
            {
                is_next = blocks_finish_info[i].gnomes_collected >= Data.Instance.levelsData.targetParams[i][0];
            }
            else if (Data.Instance.levelsData.currentTarget[i] == LevelsData.TARGET_GNOMES_AND_ARTEFACTS_COUNT)
            {
                is_next = (blocks_finish_info[i].treasures_collected + blocks_finish_info[i].gnomes_collected) >= Data.Instance.levelsData.targetParams[i][0];
            }
            else
            {
                is_next = false;
            }

            if (is_next)
            {
                complead.Add(i);
                GameAudio.Play("SuccesfullTarget");
            }
        }   
    }
    /// <summary>
    /// The single removal path. A missing tile, or one already removed, is ignored, so deleting
    /// twice does nothing. Gnome objects are left alive and only uncounted; DelGnomes starts their
    /// finish animation before calling this. Outside DelColorBoxes each tile scores BOX_PRIZE times
    /// its boosters. Every tracker is updated, targets are checked, and emptying boxes adds the
    /// clear-all prize. No tile is moved here; a later gravity pass fills the gap.
    /// </summary>
    public void DelBox(BoxController box)
    {
		if (box == null)
			return;
		if (box.boxPos == null)
			return;

		if (!boxes.ContainsKey(box.boxPos))
			return;


		boxes.Remove(box.boxPos);
        if (box.type != BoxController.BoxType.Gnome)
        {
            Destroy(box.gameObject);
        }
        else
        {
            gnome_count--;
        }
        if (!is_color_delete)
        {
            Data.Instance.levelsData.AddScore(ProfileData.BOX_PRIZE * box.boosters);
        }

        for (int i = 0; i < blocks_finish_info.Count; i++)
        {
            blocks_finish_info[i].KillBoxes(box, i);
        }

        CheckComplead();
        if (boxes.Count <= 0)
        {
            Data.Instance.levelsData.AddScore(ProfileData.PRIZE_CLEAR_ALL_LEVEL);
        }
    }
    /// <summary>
    /// Handles a click on a tile. The group from SameColorNeighbors is processed tile by tile, and
    /// only plain tiles are removed and scored. Clicks below the window, or while the field is
    /// frozen or paused, are ignored. A plank with find_wooden_checker set only clears that flag.
    /// Artefact tiles reveal their artefact, locked tiles are skipped, glass tiles stay in place,
    /// and grass tiles lose their grass after the loop instead of being removed.
    /// </summary>
    public void DelColorBoxes(BoxController box)
    {
		if (box.boxPos.y < currentYLevel)
			return;
		if (freeze || paused)
			return;
        iskey = true;
		freeze = true;

        is_color_delete = true;

        List<BoxController> neighbors = box.SameColorNeighbors();
        List<BoxController> grass_boxes = new List<BoxController>();
        int cleared_count = 0;
        int multiplier_sum = 0;
        bool is_scissors = false;
        foreach (BoxController nebbox in neighbors)
        {
            if (nebbox.find_wooden_checker && nebbox.SetLevelWooden > 0)
            {
                nebbox.find_wooden_checker = false;
            }
            else
            {

                if (nebbox.artefact_use != null)
                {
                    nebbox.Checked = false;
                    nebbox.ShowArtefact();
                }
                else
                {
                    if (!nebbox.Set_Get_Lock)
                    {
                        if (nebbox.SetGlassActive == true)
                        {
                            nebbox.Checked = false;
                        }
                        else
                        {
                            if (nebbox.Set_Get_Grass)
                            {
                                if (is_scissors == false)
                                    GameAudio.Play("scissors");
                                is_scissors = true;
                                nebbox.Checked = false;
                                grass_boxes.Add(nebbox);
                            }
                            else
                            {
                                cleared_count++;
                                if (nebbox.boosters > 1)
                                {
                                    multiplier_sum += nebbox.boosters;
                                }
                                DelBox(nebbox);
                            }
                        }
                    }
                }
            }
        }
        // Removing more than six tiles plays the big-group sound instead of the normal one.
        if (cleared_count > 6)
        {
            GameAudio.Play("ClickBigGroupCube");
        } else
        {
            GameAudio.Play("ClickGroupCube");
        }
        foreach (BoxController boxnode in grass_boxes)
        {
            boxnode.Set_Get_Grass = false;
        }
        // multiplier_sum is the sum of multipliers above 1, or 1 if there are none. Clearing 5 tiles where
        // two carry x2 and x3 scores 5 * BOX_PRIZE * 5.
        if (multiplier_sum == 0)
        {
            multiplier_sum = 1;
        }
        Data.Instance.levelsData.AddScore(cleared_count * ProfileData.BOX_PRIZE * multiplier_sum);
        gameInterfaceController.UpdateInfo();
        Debug.Log("Score: " + Data.Instance.levelsData.currentScore);
        is_color_delete = false;
        freeze = false;
	}
    /// <summary>
    /// Used by move_attach with (0,-1) for falling and (-1,0) for sliding. Locked tiles never move,
    /// and tiles outside a group always may. For a leftward move, a group tile needs the cell below
    /// to be fixed or in its group. Unless the tile is on the bottom visible row, it also needs the
    /// cell below-left to be empty, fixed or in its group. Finally, the cell in the move direction
    /// must be empty or in the same group.
    /// </summary>
    bool boxIsMovableVertical(BoxController box, Position vect)
    {
        if (box != null)
        {
            if (box.Set_Get_Lock)
                return false;
        }
        
        if (box.Attach_ID == -1)
        {
            return true;
        }

        if (vect.x == -1)
        {
            BoxController target = GetBox(box.boxPos.x+0, box.boxPos.y-1);
            BoxController target_2 = GetBox(box.boxPos.x - 1, box.boxPos.y - 1);
            if (!(boxIsFix(target) || (target != null && target.Attach_ID == box.Attach_ID)) || (!(target_2 == null || boxIsFix(target_2) || (target_2 != null && target_2.Attach_ID == box.Attach_ID))) && box.boxPos.y != currentYLevel)
            {
                return false;
            }
        }
        bool box_movable = false;
        BoxController target_begin = GetBox(box.boxPos.x + Convert.ToInt32(vect.x), box.boxPos.y + Convert.ToInt32(vect.y));
        if (target_begin != null && target_begin.Attach_ID == box.Attach_ID)
        {
            box_movable = true;
        }
        else if (target_begin == null)
        {
            box_movable = true;
        }
        else
        {
            box_movable = false;
        }
        return box_movable;
    }

    /// <summary>
    /// Follows a run of NoGen2 fillers downward from (x, y) and returns its length when the run
    /// ends in an empty cell. It returns 0 when the start cell or any cell under the run is a
    /// normal tile. For example, two fillers over an empty cell give 2, and one filler over a tile
    /// gives 0. Every filler visited is added to _movbox_veritcal_check so that no tile lands on
    /// it.
    /// </summary>
    int getdownoffset(int x, int y)
    {
        BoxController box = GetBox(x, y);
        int off_set = 0;
        int iter_offset = 0;
        while (box != null)
        {
            if (box.color != BoxController.BoxColor.NoGen2)
            {
                off_set = 0;
                break;
            }
            if (!_movbox_veritcal_check.Contains(box.boxPos))
            {
                _movbox_veritcal_check.Add(box.boxPos);
            }
            BoxController box_below = GetBox(x, y - iter_offset - 1);
            if (box_below == null)
            {
                off_set++;
                break;
            }
            if (box_below.color != BoxController.BoxColor.NoGen2)
            {
                off_set = 0;
                break;
            }
            if (!_movbox_veritcal_check.Contains(box_below.boxPos))
            {
                _movbox_veritcal_check.Add(box_below.boxPos);
            }
            off_set++;
            iter_offset++;
            box = GetBox(x, y - iter_offset);
        }
        return off_set;
    }
    /// <summary>
    /// Plans falls into moves. The claimed-cell list is first seeded with the landing cells of
    /// moves already pending. Each movable tile in the window over a gap then gets a downward move,
    /// together with the movable stack above it. move_attach finally adds whole big artefact groups
    /// that can drop one row.
    /// </summary>
    void checkVerticalMotions()
    {
        _movbox_veritcal_check.Clear();
        foreach (KeyValuePair<Position,Position> move in moves)
        {
            int target_x = move.Key.x + move.Value.x;
            int target_y = move.Key.y + move.Value.y;
            Debug.Log("Move: " + move.Value.x + ":"+ move.Value.y + " > "+target_x + ":" + target_y);
            _movbox_veritcal_check.Add(new Position(target_x, target_y));
        }
        
        // Scans bottom-up within the window. offset counts the empty cells under a movable tile,
        // passing through a run of NoGen2 fillers only when the run ends in an empty cell.
        // skip_perform records the offset reached after each such run.
        for (int y = currentYLevel; y < currentYLevel + boxesYScreenSize; y++)
                for (int x = 0; x < boxesXSize; x++)
                {
                    BoxController box = GetBox(x, y);
                    if (!boxIsMovable(box))
                        continue;
                    BoxController targetBox;
                    int offset = 0;
                    int offset2 = 0;
                    List<int> skip_perform = new List<int>();
                    do
                    {
                        targetBox = GetBox(x, y - 1 - offset);
                        BoxController toPullBox_s = GetBox(x, y - 2 - offset);
                        if (targetBox == null || (targetBox.color == BoxController.BoxColor.NoGen2 && (toPullBox_s == null || toPullBox_s.color == BoxController.BoxColor.NoGen2)))
                        {
                            if (targetBox != null && targetBox.color == BoxController.BoxColor.NoGen2)
                            {
                                targetBox = null;
                                offset2++;
                                int skip = getdownoffset(x, y - 1 - offset);
                                if (skip == 0)
                                {
                                    break;
                                }
                                else
                                {
                                    offset += skip;
                                    skip_perform.Add(offset);
                                }
                            }
                            else
                            {
                                offset++;
                            }
                        }
                    } while (targetBox == null);
                    // The tile and the movable stack above it, with gaps allowed, all get the same
                    // drop. A pending move from an earlier pass is merged by taking its vector and
                    // lowering y. A tile whose landing cell is already claimed keeps its row. For
                    // example, a tile at row 5 over two empty cells gets (0,-2) and claims row 3.
                    if (offset != 0)
                    {
                        int skip_pos = 0;

                        do
                        {
                            if (box != null)
                            {
                                if (box.color != BoxController.BoxColor.NoGen2)
                                {
                                    if (box.Set_Get_Lock)
                                        break;
                                    Position value;
                                    if (moves.ContainsKey(box.boxPos))
                                    {
                                        value = moves[box.boxPos];
                                        moves.Remove(box.boxPos);
                                    }
                                    else
                                        value = new Position(0, 0);

                                    int real = offset;

                                    if (offset2 > 0)
                                    {
                                        if (skip_perform.Count > 0)
                                        {
                                            
                                            // When fillers were passed, a tile whose stack index
                                            // skip_pos exceeds the first recorded offset drops by
                                            // that offset instead of the full one, and the record
                                            // is used up.
                                            if (skip_pos > skip_perform[0])
                                            {
                                                real = skip_perform[0];
                                                skip_perform.RemoveAt(0);
                                            }
                                        }
                                    }
                                    value.y -= real;
                                    Position landing_pos = new Position(box.boxPos.x + value.x, box.boxPos.y + value.y);
                                    if (ContainsPosition(_movbox_veritcal_check, landing_pos))
                                    {
                                        value.y = 0;
                                    }
                                    else
                                    {
                                        _movbox_veritcal_check.Add(landing_pos);
                                    }
                                    moves.Add(box.boxPos, value);
                                }
                            }
                            skip_pos++;
                            box = GetBox(x, y + skip_pos);
                        } while (box == null || boxIsMovable(box));
                    }
                }
        move_attach(new Position(0, -1));
    }

    /// <summary>
    /// Compares by value, iterating over a copy of the list.
    /// </summary>
    public bool ContainsPosition(List<Position> _pos, Position find)
    {
        foreach (Position o in new List<Position>(_pos))
        {
            if (o.x == find.x && o.y == find.y)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Sorts each group by x, then y, and adds move_vector for every member only if all members
    /// pass boxIsMovableVertical, so a partly blocked group does not move at all. moves.Add throws
    /// if a member already has a move.
    /// </summary>
    void move_attach(Position move_vector)
    {
        foreach (int key in attached_groups.Keys)
        {
            List<BoxController> box_search = attached_groups[key];
            box_search.Sort(delegate(BoxController a, BoxController b)
            {
                int val = a.boxPos.x.CompareTo(b.boxPos.x);
                if (val != 0)
                {
                    return val;
                }
                else
                {
                    return a.boxPos.y.CompareTo(b.boxPos.y);
                }
            });
            int movable_count = 0;
            foreach (BoxController box in box_search)
            {
                if (boxIsMovableVertical(box, move_vector))
                {
                    movable_count++;
                }
            }
            if (movable_count == attached_groups[key].Count)
            {
                foreach (BoxController box in box_search)
                {
                    moves.Add(box.boxPos, move_vector);
                }
            }
        }
    }
    /// <summary>
    /// Plans moves of (-1,0) into empty cells to the left. Above the bottom visible row, a tile
    /// slides alone, and only when the cell below it is fixed and the cell below-left is empty or
    /// fixed. On the bottom row, the first gap starts a block slide: each column from the tile
    /// rightward moves left as a stack. A stack tile moves only if its left cell is empty or
    /// already planned to move, and the slide stops at a lock or an empty column; the rest of that
    /// row is then skipped.
    /// </summary>
    void checkHorizontalMotions() //Гравитация кубов 
	{
		for (int y = currentYLevel; y < currentYLevel + boxesYScreenSize; y++)
			for (int x = 0; x < boxesXSize; x++)
			{
				BoxController box = GetBox(x, y);
				BoxController targetBox = GetBox(x - 1, y);
				BoxController topBox = GetBox(x, y - 1);
				BoxController topTargetBox = GetBox(x - 1, y - 1);
				if (!boxIsMovable(box))
					continue;
				if (targetBox != null)
					continue;
				if (!(boxIsFix(topBox) && (topTargetBox == null || boxIsFix(topTargetBox))) && box.boxPos.y != currentYLevel)  //Если наверху есть кубики, то не двигается, кроме идущих сверху.  
					continue;
				if (boxIsFix(topBox) && box.boxPos.y != currentYLevel)
				{
					if (topTargetBox == null || boxIsFix(topTargetBox)) //Перетаскивание кубов по причине искоренения воздуха под ними
					{
						if (moves.ContainsKey(box.boxPos))
							moves.Remove(box.boxPos);
						moves.Add(box.boxPos, new Position(-1, 0));
						continue;
					}
				}
				int offset = 0;
				BoxController colBox = GetBox(box.boxPos.x + offset, box.boxPos.y);
				while (colBox != null)
				{
					if (colBox != null && colBox.boxPos != null)
					{
						if (colBox.Set_Get_Lock)
							break;
						int offsetCol = 0;
						BoxController targetBoxCol = GetBox(box.boxPos.x + offset, box.boxPos.y + offsetCol);
						while (targetBoxCol != null && boxIsMovable(targetBoxCol))
						{
							if (targetBoxCol != null && targetBoxCol.boxPos != null && targetBoxCol.type != BoxController.BoxType.FixElement)
							{
                                if (moves.ContainsKey(new Position(targetBoxCol.boxPos.x - 1, targetBoxCol.boxPos.y)))
                                {
                                }
                                else if(GetBox(targetBoxCol.boxPos.x - 1, targetBoxCol.boxPos.y) != null)
                                {
                                    break;
                                }
								offsetCol++;
                                if (moves.ContainsKey(targetBoxCol.boxPos))
							    {
								    moves.Remove(targetBoxCol.boxPos);
							    }
							    moves.Add(targetBoxCol.boxPos, new Position(-1, 0));
								targetBoxCol = GetBox(box.boxPos.x + offset, box.boxPos.y + offsetCol);
							}
							else
							{
								break;
							}

						}
						offset++;
						colBox = GetBox(box.boxPos.x + offset, box.boxPos.y);
					}
					else
					{
						break;
					}
				}
				break;
			}
        // Big artefact groups slide only as a whole.
        move_attach(new Position(-1, 0));
	}
    /// <summary>
    /// Border and fixed-element tiles count as support; an empty cell does not.
    /// </summary>
    bool boxIsFix(BoxController box)
    {
        return box != null && (box.type == BoxController.BoxType.Border || box.type == BoxController.BoxType.FixElement);
    }
    /// <summary>
    /// Only colour tiles and gnomes move. Planks, NoGen2 fillers, locked tiles and big artefact
    /// pieces never move here; big artefact pieces move only through move_attach.
    /// </summary>
    bool boxIsMovable(BoxController box)
    {
        if (box != null)
        {
            if ((box.local_id == BoxController.WOODEN_PLANK_ID || box.color == BoxController.BoxColor.NoGen2) || box.Set_Get_Lock)
            {
                return false;
            }
        }
        return box != null && box.local_id != BoxController.BIG_ARTEFACT_ID && (box.type == BoxController.BoxType.ColorBox || box.type == BoxController.BoxType.Gnome);
	}
	/// <summary>
	/// Applies every planned move and then clears the list. An exception from one move silently
	/// stops the rest of that batch.
	/// </summary>
	void moveBoxes()
	{
		try
		{
			foreach (var move in moves)
				moveBox(move.Key, move.Value);
		}
		catch
		{
		}
		moves.Clear();
	}
    /// <summary>
    /// A rune fires only on a neighbour in line with its direction: the same column for vertical
    /// runes and the same row for horizontal ones.
    /// </summary>
    bool IsRuneDestr(BoxController rune_box, BoxController neighbor)
    {
        if (rune_box.Set_Get_Rune)
        {
            if (rune_box.SetVerRune == InfoZone.state_vet.Vertival && neighbor.boxPos.x == rune_box.boxPos.x)
            {
                return true;
            }
            else if (rune_box.SetVerRune == InfoZone.state_vet.Horizontal && neighbor.boxPos.y == rune_box.boxPos.y)
            {
                return true;
            }
        }
        return false;
    }
	/// <summary>
	/// Updates the model at once and animates afterwards. The tile is re-keyed to its new position
	/// before its tween starts, so any rule that reads boxes sees the final layout while the tile
	/// is still moving. When the move has a horizontal component, its y part is ignored. Each tween
	/// adds one to iTweenCnt, and its callback subtracts one.
	/// </summary>
	void moveBox(Position boxPos, Position move) // Перемещение кубов визуально
	{
        
		if (!boxes.ContainsKey(boxPos) || boxes.ContainsKey(move))
			return;
		var box = boxes[boxPos];

		// Removed before the shared Position object is changed, then re-added under the new
		// coordinates at the end.
		boxes.Remove(box.boxPos);
        // Lava above level zero loses one level each time it moves vertically. DelLavaBlock
        // removes it once the level reaches zero.
        if (box.color == BoxController.BoxColor.lava && move.y != 0 && box.lava_level > 0)
        {
            GameAudio.Play("LavaGone");
            box.lava_level--;
            GameAudio.Play("LavaGone");
            box.SetColor(box.local_id);
        }
        if (move.y != 0)
        {
            // The tile under the landing cell, found before boxPos changes. Ice there loses one
            // level for each tile that lands on it.
            BoxController box_below = GetBox(boxPos.x, boxPos.y + move.y - 1);
            if (box_below != null)
            {
                if (box_below.color == BoxController.BoxColor.glass && box_below.glass_level > 0)
                {
                    GameAudio.Play("IceBlockCrack");
                    box_below.glass_level--;
                    box_below.SetColor(box_below.local_id);
                }
            }
        }
		if (move.x != 0) //Гравитационное сдвигание в сторону
		{
			boxPos.x += move.x;
            iTweenCnt++;
			iTween.MoveTo(box.gameObject, iTween.Hash("x", fieldOffset.x + distance * boxPos.x,"oncomplete","onHorMoveComplete", "oncompletetarget", gameObject, "easetype", "easeInOutQuint", "isLocal", true, "speed", slidingSpeed));
		}
		else if (move.y != 0) //Гравитационное опускание вниз
		{
			boxPos.y += move.y;
            BoxController downbox = GetBox(boxPos.x, boxPos.y - 1);
            if (downbox != null)
            {
                // Landing on a fixed element or a plank breaks the falling tile's own glass
                // coating.
                if (downbox.type == BoxController.BoxType.FixElement || downbox.local_id == BoxController.WOODEN_PLANK_ID)
                {
                    if (box.SetGlassActive)
                    {
                        Debug.Log("Glas");
                        GameAudio.Play("GlassCubeBroke");
                        box.SetGlassActive = false;
                    }
                }
            }
            iTweenCnt++;
			iTween.MoveTo(box.gameObject, iTween.Hash("y", fieldOffset.y + distance * (boxPos.y - startYLevel), "oncomplete", "onVertMoveComplete", "oncompletetarget", gameObject, "easetype", "easeOutBounce", "isLocal", true, "speed", fallingSpeed));
		}
		box.boxPos = boxPos;
		boxes.Add(boxPos, box);
	}
    /// <summary>
    /// True if any tile in the window has a matching neighbour.
    /// </summary>
    bool HasVisibleMove()
    {
        for (int y = currentYLevel; y < currentYLevel + boxesYScreenSize; y++)
            for (int x = 0; x < boxesXSize; x++)
            {
                BoxController box = GetBox(x, y);
                if (box != null)
                {
                    if (box.NeighborsCount() > 0)
                    {
                        return true;
                    }
                }
            }
        return false;
    }
    /// <summary>
    /// Called when a gravity chain settles. If the field is above the bottom and the top visible
    /// row has no movable tile or big artefact piece, the view scrolls down; otherwise Unfreeze
    /// releases freeze.
    /// </summary>
    private void CheckCameraPosition()
    {
        if (currentYLevel > 0)
        {
            if (HorizontalLineEmpty(currentYLevel + boxesYScreenSize - 1))
            {
                MoveCam();
                return;
            }
        }
        Unfreeze();
    }
    /// <summary>
    /// Scrolls over every empty top row while currentYLevel minus the rows scrolled stays above
    /// zero, removing each row's leftover non-group tiles; the sound plays for the first row only.
    /// For example, two empty top rows with currentYLevel 5 scroll by 2, leaving 3. When no top row
    /// is empty and the window has no match, it scrolls one row anyway. currentYLevel changes at
    /// once, and the tween's Unfreeze callback releases freeze.
    /// </summary>
    bool MoveCam()
    {
        int removed_rows = 0;
        int top_row = currentYLevel + boxesYScreenSize - 1;
        int scroll_rows = 0;
        while (HorizontalLineEmpty(top_row - scroll_rows) && ((currentYLevel - scroll_rows) > 0))
        {
            if (RemoveLine(top_row - scroll_rows, removed_rows == 0))
            {
                removed_rows++;
            }
            scroll_rows++;
        }
        if (scroll_rows == 0 && !HasVisibleMove())
        {
            scroll_rows++;
        }
        if (scroll_rows == 0)
        {
            return false;
        }
        Vector3 pos1 = transform.position;
        currentYLevel -= scroll_rows;
        // For fields smaller than nine cells, the transform is offset by half the size of the
        // missing cells. For example, boxesXSize 7 gives (9 - 7) * OFFSET_X / 2 = OFFSET_X. ch0 is
        // added to y on every scroll.
        float ch0 = (9 - boxesYSize)* LevelsData.OFFSET_Y/2;
        float cw0 = (9 - boxesXSize)* LevelsData.OFFSET_X/2;
        if (boxesYSize > 9)
        {
            Debug.Log("000");
            ch0 = 0;
        }
        if (boxesXSize > 9)
        {
            cw0 = 0;
        }
        pos1.x = cw0;
        pos1.y += ch0;
        transform.position = pos1;
        iTween.MoveTo(gameObject, iTween.Hash("y", pos1.y + distance * scroll_rows, "x", pos1.x, "oncomplete", "Unfreeze", "oncompletetarget", gameObject, "easetype", "easeInOutQuint", "speed", screenMoveDownSpeed));
        return true;
    }

    /// <summary>
    /// Vertical moves are planned first, and horizontal ones only when nothing falls. When moves
    /// start, the early return keeps freeze set until the tween callbacks release it. With no
    /// moves, or after an exception, freeze is released here.
    /// </summary>
    void CheckForBoxesMotions()//Проверка на ход_N
    {
        if (freeze) return;
        freeze = true;
        moves.Clear();
        try
        {
            checkVerticalMotions();
            if (moves.Count > 0)
            {
                moveBoxes();
                return;
            }
            else
            {
                moves.Clear();
                checkHorizontalMotions();
                if (moves.Count > 0)
                {
                    moveBoxes();
                    return;
                }
            }
        }
        catch
        {
            freeze = false;
        }
        freeze = false;
    }
	/// <summary>
	/// When the last slide ends, looks for new falls. Together with onVertMoveComplete this
	/// alternates passes until one plans nothing; freeze is then cleared and the view checked for
	/// scrolling.
	/// </summary>
	void onHorMoveComplete() 
	{
		iTweenCnt--;
		if (iTweenCnt == 0) 
		{
            checkVerticalMotions();
            if (moves.Count > 0)
            {
                moveBoxes();
            }
            else
            {

                freeze = false;
                CheckCameraPosition();
            }
        }
    }
    /// <summary>
    /// When the last fall ends, looks for slides, mirroring onHorMoveComplete.
    /// </summary>
    void onVertMoveComplete()
    {
        iTweenCnt--;
        if (iTweenCnt == 0)
        {
            checkHorizontalMotions();
            if (moves.Count > 0)
            {
                moveBoxes();
            }
            else
            {

                freeze = false;
                CheckCameraPosition();
            }
        }
    }
    /// <summary>
    /// Runs at the end of a scroll or a settled gravity chain. It restarts the interface timer and
    /// removes any big artefact group that has a tile above the top visible row whose cell below,
    /// as GetBox reports it, is not in the same group. It then clears freeze.
    /// </summary>
    void Unfreeze()
    {
        gameInterfaceController.StartTimer();
        List<int> groups_to_remove = new List<int>();
        foreach (int key in attached_groups.Keys)
        {
            foreach (BoxController box in attached_groups[key])
            {
                if (box.boxPos.y > currentYLevel + boxesYScreenSize - 1)
                {
                    BoxController box_below = GetBox(box.boxPos.x, box.boxPos.y - 1);
                    if (box_below != null && box_below.Attach_ID == box.Attach_ID)
                    {
                        continue;
                    }
                    else
                    {
                        if (!groups_to_remove.Contains(key))
                        {
                            groups_to_remove.Add(key);
                        }
                    }
                }
                else
                {
                    continue;
                }
            }
        }
        foreach (int key in groups_to_remove)
        {
            // Takes the group's count before the loop and deletes the first member that many
            // times.
            for (int i = attached_groups[key].Count, p = 0; p < i; p++)
            {
                DelBox(attached_groups[key][0]);
                attached_groups[key].RemoveAt(0);
            }
            attached_groups.Remove(key);
        }
		freeze = false;
	}
	/// <summary>
	/// A row outside the window counts as not empty. Inside the window, walls, planks, fillers and
	/// locked tiles do not make a row non-empty, but movable tiles and big artefact pieces do.
	/// </summary>
	bool HorizontalLineEmpty(int y)
	{
		if (y<currentYLevel || y > (currentYLevel+boxesYScreenSize-1))
			return false;
		for (int x = 0; x < boxesXSize; x++)
		{
			Position pos = new Position(x,y);
			if (boxes.ContainsKey(pos))
            {
                if ((boxIsMovable(boxes[pos]) || boxes[pos].local_id == BoxController.BIG_ARTEFACT_ID))
                    return false;
            }
		}
		return true;
	}
	/// <summary>
	/// Removes every tile of a window row except big artefact group members and returns whether any
	/// tile was removed. The sound plays only when isplayesound is set.
	/// </summary>
	bool RemoveLine(int y, bool isplayesound)
	{
		if (y<currentYLevel || y > (currentYLevel+boxesYScreenSize-1))
			return false;
		bool boxDestroyed = false;
		for (int x = 0; x < boxesXSize; x++)
		{
			Position pos = new Position(x,y);
			if (boxes.ContainsKey(pos))
            {
                BoxController box = boxes[pos];
                if (box.Attach_ID != -1)
                {
                    continue;
                }
        		boxDestroyed = true;
        		DelBox(box);
            }
		}
		if (boxDestroyed && isplayesound)
			GameAudio.Play("screen");
		return boxDestroyed;
	}
    /// <summary>
    /// Row contents within the window only; the list is empty for rows outside it.
    /// </summary>
    List<BoxController> GetBoxLine(int y)
    {
        if (y < currentYLevel || y > currentYLevel + boxesYScreenSize - 1)
        {
            return new List<BoxController>();
        }
        List<BoxController> line_boxes = new List<BoxController>();
        for (int x = 0; x < boxesXSize; x++)
        {
            Position pos = new Position(x, y);
            if (boxes.ContainsKey(pos))
            {
                line_boxes.Add(boxes[pos]);
            }
        }
        return line_boxes;
    }
    /// <summary>
    /// Column contents within the window, taken through GetBox.
    /// </summary>
    List<BoxController> GetBoxLineX(int x)
    {
        List<BoxController> line_boxes = new List<BoxController>();
        for (int y = currentYLevel; y < currentYLevel + boxesYScreenSize; y++)
        {
            BoxController box = GetBox(x,y);
            if (box != null)
            {
                line_boxes.Add(box);
            }
        }
        return line_boxes;
    }
	/// <summary>
	/// Counts movable tiles and big artefact pieces in every row, on screen or not. Update's
	/// automatic finish check fires when this is zero.
	/// </summary>
	int boxCount()
	{
		int c = 0;
		foreach (var kp in boxes)
        {
			if (kp.Value != null)
			{
                BoxController box = kp.Value.GetComponent<BoxController>();
				if (boxIsMovable(box) || (box != null && box.local_id == BoxController.BIG_ARTEFACT_ID))
                {
					c++;
                }
			}
        }
		return c;
	}
	void DebugField()
	{
		// Logs the window from the top row down, one line per row, showing each cell's colour or
		// null.
		for (int y = currentYLevel + boxesYScreenSize - 1; y >= currentYLevel; y--)
		{
			String l = "";
			for (int x = 0; x < boxesXSize; x++)
			{
				l+=" ";
				BoxController box = GetBox(x, y);
				if (box==null)
					l+="null";
				else
					l+=box.color;
			}
            Debug.Log(l);
		}
        Debug.Log(" ");
	}
	/// <summary>
	/// Acts when the window has no matching pair. Above the bottom, the top row's movable tiles are
	/// removed and the view re-checked. At the bottom, artefact tiles are cleared, the game ends
	/// when no colour tile or artefact is left, or play resumes when a bomb or TNT remains. In any
	/// other case freeze stays set, and Update's no-group check may then end the level.
	/// </summary>
	void CheckForAvailableMoves()
	{
        if (freeze || paused)
			return;
		if (!AvailableMovesExist())  // Проверка ходов 
		{
              
			freeze = true; 
			if (currentYLevel > 0)
			{
				RemoveTopTile();
				CheckCameraPosition();
			}
			else if (ArtefactsExist()) // Артефакты 
			{
				DelTreasures();
				freeze = false;
			}
            else if (!ColorBoxesExist() && !ArtefactsExist())  // Нет цветных блоков, нет артефактов - значит игра выиграна 
			{
                freeze = false;
                FinnishGame(false, true);
			}
            else if (DynamitesAndBombsExist())
            {
                freeze = false;
            }
		}
	}
	/// <summary>
	/// Loops over every row, but GetBox only yields tiles inside the window.
	/// </summary>
	bool AvailableMovesExist()
	{
		for (int y = 0; y < boxesYSize; y++)
			for (int x = 0; x < boxesXSize; x++)
			{
				BoxController box = GetBox(x, y);
				if (box != null)
					if (box.NeighborsCount() > 0)
						return true;
			}
		return false;
	}
	/// <summary>
	/// True if any tile, on screen or not, shows an artefact.
	/// </summary>
	bool ArtefactsExist()
	{
        foreach (var kp in boxes)
        {
            if (kp.Value.show_art)
            {
                return true;
            }
        }
        return false;
	}
	bool ColorBoxesExist()
	{
		foreach (var kp in boxes) 
		{
			if (kp.Value.type == BoxController.BoxType.ColorBox) 
				return true;
		}
		return false;
	}
    bool DynamitesAndBombsExist()
    {
        foreach (var kp in boxes)
        {
            if (kp.Value.color == BoxController.BoxColor.bomb_tnt)
                return true;
        }
        return false;
    }
	/// <summary>
	/// Removes the movable tiles of the top visible row; walls and other fixed tiles stay.
	/// </summary>
	void RemoveTopTile()
	{
		int y = (currentYLevel + boxesYScreenSize - 1);
		BoxController box;
		
		for (int x = 0; x < boxesXSize; x++)
		{
			box = GetBox(x, y);
			if (boxIsMovable(box))
            {
				DelBox(box);
            }
		}
	}
    /// <summary>
    /// Current number of gnomes on the field. It rises when GenerateBoxes or Pregenerator places a
    /// gnome and falls in DelBox.
    /// </summary>
    public int GetGnomeCount
    {
        get { return gnome_count; }
    }
    int gnome_count = 0;//Счётчик количества гномов в игре
    /// <summary>
    /// Acts only when the bottom of the field is on screen and nothing holds freeze. Every
    /// untrapped gnome in row 0 is rescued: the score rises, its finish animation starts and it is
    /// removed. A big artefact piece in row 0 raises event_used_art with the tile's name, and its
    /// whole group is deleted.
    /// </summary>
    void DelGnomes()
    {
        if (currentYLevel != 0)
        {
            return;
        }
        if (freeze)
        {
            return;
        }
        freeze = true;
        for (int i = 0; i < boxesXSize; i++)
        {
            BoxController box = GetBox(i, 0);
            if (box != null && box.type == BoxController.BoxType.Gnome && box.set_get_trapped == -1)
            {
                Data.Instance.levelsData.AddScore(ProfileData.PRIZE_GNOME_SAVED);
				gameInterfaceController.UpdateInfo();
                Transform picture = box.transform.Find("box_picture");
                if (picture != null)
                {
                    picture.GetComponent<GnomeAnimatedController>().PlayFinishAnim(ongnomeanim);
                }
                DelBox(box);
            }
            if (box != null && box.local_id == BoxController.BIG_ARTEFACT_ID)
            {
                if (event_used_art != null)
                {
                    event_used_art(box.name);
                }
                Debug.Log("Used Big Art:" + box.name);
                int attach_id = box.Attach_ID;
                // attached_groups must still contain this group's ID. If Unfreeze already removed the
                // group, this indexer throws.
                for (int count = attached_groups[box.Attach_ID].Count, p = 0; p < count; p++)
                {
                    DelBox(attached_groups[attach_id][0]);
                    attached_groups[attach_id].RemoveAt(0);
                }
                attached_groups.Remove(attach_id);
            }

        }
        freeze = false;
    }
    /// <summary>
    /// Raised by DelGnomes with the name of a big artefact tile that reached row 0.
    /// </summary>
    public delegate void onbig_art_use(string name_art);
    public event onbig_art_use event_used_art;
    /// <summary>
    /// Empty completion callback passed to PlayFinishAnim.
    /// </summary>
    void ongnomeanim()
    {
        
    }
}
