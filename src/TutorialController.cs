/*
 * Drives a step-by-step tutorial overlay for the current level. Start picks the LevelTutorial
 * whose level text equals the one-based level number, or destroys the object. Each NextStep
 * destroys the previous step's overlays, advances the step index and sets the dialog text. It then
 * shows only the dialog with the fade, darkens every visible cell except highlighted blocks or tap
 * cells, or places a custom shadow prefab. Steps advance from the "TutorialNextStep" event, a
 * mouse-up on this object's collider, or a tap inside a custom shadow's "tapRegion" collider,
 * which Update polls.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Core.Helpers;
using System.Linq;

public class TutorialController : MonoBehaviour {
	[System.Serializable]
	public class LevelTutorial
	{
		/// <summary>
		/// Compared as text with the one-based level, e.g. currentLevel 2 matches "3".
		/// </summary>
		public string level;
		public List<TutorialStep> steps = new List<TutorialStep>();
	}
	
	[System.Serializable]
	public class TutorialStep
	{
		public string text = string.Empty;
		/// <summary>
		/// Grid (column, row) positions left unshadowed; they are compared exactly with integer
		/// loop indices, so only whole-number values match.
		/// </summary>
		public Vector2[] tapCells;
		public Vector2 dialogOffset;
		/// <summary>
		/// A known color or type, or either light flag, selects block highlighting, which takes
		/// precedence over customShadow and tapCells.
		/// </summary>
		public BlockData.BLOCK_COLOR color = BlockData.BLOCK_COLOR.UNKNOWN;
		public BlockData.BLOCK_TYPE type = BlockData.BLOCK_TYPE.UNKNOWN;
		public GameObject customShadow;
		public bool lightGlassCube;
		public bool lightGrassCube;

		public bool tapAnyWhere;
	}
	
	[SerializeField]
	public GameObject shadow;
	[SerializeField]
	public List<LevelTutorial> levelTutorials;
	
	private LevelTutorial lt = null; 
	
	/// <summary>
	/// Index into lt.steps; it is -1 until the first NextStep, which increments it before reading.
	/// </summary>
	private int step = -1;

    /// <summary>
    /// Static, so other code can check whether a tutorial step is showing without holding a
    /// reference.
    /// </summary>
    public static bool isActive = false;

	List<GameObject> tapCellsObj = new List<GameObject>();
	
	private GameObject custShadow;
	private BoxCollider custShadowTapRegion;

	// Use this for initialization
	void Start () {
        isActive = false;
		EventManager.CreateEvent("SetStatusGnome", true);
		
		EventManager.ListenEvent("TutorialNextStep", NextStep);
		
		if (! Data.Instance.tutorial_enabled || levelTutorials == null)
		{
			Destroy(gameObject);
			return;
		}
		
		// currentLevel is zero-based, so adding 1 gives the number used in LevelTutorial.level.
		int curLvl = Data.Instance.levelsData.currentLevel + 1;
		
		LevelTutorial needLt = (from lvls in levelTutorials where lvls.level == curLvl.ToString() select lvls).FirstOrDefault();
		if (needLt == null)
		{
			Destroy(gameObject);
			return;
		}
		
		lt = needLt;
		if (lt == null)
		{
			Destroy(gameObject);
			return;
		}

		if (curLvl == 4) {
			BoostManager.GetBoostManager().ActiveRocket(false);
		}

		NextStep();
	}
	
	void NextStep(object obj)
	{
		NextStep();
	}
	
	void NextStep()
	{
		// The previous step's overlays are removed first so that shadows from consecutive steps
		// never stack.
		if (tapCellsObj != null && tapCellsObj.Count > 0)
		{
			foreach (GameObject obj in tapCellsObj)
			{
				Destroy(obj);
			}
			tapCellsObj.Clear();
		}
		
		if (custShadow != null)
		{
			Destroy(custShadow);
			custShadow = null;	
		}
		
		// Cleared so that Update looks up the tapRegion of the new custom shadow, if there is one.
		custShadowTapRegion = null;
		
		step++;
		// When the steps run out it plays the popup sound, sends SetStatusGnome false and destroys
		// the object; OnDestroy then clears isActive.
		if (lt == null || step >= lt.steps.Count)
		{
			GameAudio.Play("popup");
			EventManager.CreateEvent("SetStatusGnome", false);
			Destroy(gameObject);
			return;
		}

        isActive = true;

		// заменяем подпись
		GameObjectHelper.SetText(this.transform.FindChild("dialog/text"), lt.steps[step].text);
		
		// выставляем тенючку
		Transform fade = this.transform.FindChild("fade");
		if (fade != null)
		{
			fade.renderer.enabled = true;
		}
		// The fade and collider are re-enabled on every step, so a dialog-only step is dimmed and
		// can be dismissed with a tap.
		if (this.GetComponent<BoxCollider>() != null)
		{
			this.GetComponent<BoxCollider>().enabled = true;
		}
		
		// тени для тайлов
		GameObject darkShadowTilePrefab = lt.steps[step].customShadow;
		Vector2[] tapCells = lt.steps[step].tapCells;
		BlockData.BLOCK_COLOR color = lt.steps[step].color;
		BlockData.BLOCK_TYPE type = lt.steps[step].type;
		bool tapAnywhere = lt.steps[step].tapAnyWhere;
		bool lightGlassCube = lt.steps[step].lightGlassCube;
		bool lightGrassCube = lt.steps[step].lightGrassCube;
			
		// Tap cells count only when the shadow prefab is set; the return also skips the
		// dialogOffset move at the end.
		if ((tapCells == null || tapCells.Length == 0 || shadow == null) && 
		    (darkShadowTilePrefab == null) && 
		    (color == BlockData.BLOCK_COLOR.UNKNOWN) && 
		    (type == BlockData.BLOCK_TYPE.UNKNOWN) && (! lightGlassCube) && (! lightGrassCube))
		{				
			// no tap cells and no block to show and no custom shadow prefab - only dialog object
			return;
		}
		
		// выключаем
		if (fade != null)
		{
			fade.renderer.enabled = false;
		}
		
		// Without tapAnyWhere the collider is off, so OnMouseUp no longer fires and the step must
		// advance some other way.
		if (this.GetComponent<BoxCollider>() != null && ! lt.steps[step].tapAnyWhere)
		{
			this.GetComponent<BoxCollider>().enabled = false;
		}
		
		Transform tutorialPlace = this.transform.FindChild("shadow");
		
		if (color != BlockData.BLOCK_COLOR.UNKNOWN || type != BlockData.BLOCK_TYPE.UNKNOWN || lightGlassCube || lightGrassCube)
		{
			// тени для тайлов определенного цвета или типа
			int offsetHeight = 0;
			GameProcessController GPC = null;
			GameObject GameField = GameObject.Find("GameField");
			
			if (GameField != null)
			{
				GPC = GameField.GetComponent<GameProcessController>();
				// Taller fields are offset, e.g. a field three rows taller than the visible height
				// makes row j check field row j+3.
				if (GPC.lvlSettings.field_height > LevelsData.GAME_FIELD_VISIBLE_HEIGHT)
				{
					offsetHeight = GPC.lvlSettings.field_height - LevelsData.GAME_FIELD_VISIBLE_HEIGHT;
				}
			}
			
			if (GPC != null)
			{			
				for (int j = 0; j < LevelsData.GAME_FIELD_VISIBLE_HEIGHT; j++)
				{
					for (int i = 0; i < LevelsData.GAME_FIELD_VISIBLE_WIDTH; i++)
					{
						Position pos = new Position(i, j + offsetHeight);
						// Empty cells and blocks that fail every highlight test get a shadow tile;
						// matching blocks are skipped and stay lit.
						if (GPC.blocksData.ContainsKey(pos))
						{
							GameObject block = GPC.blocksData[pos].gameObject;
							BaseBlock baseBlock = block.GetComponent<BaseBlock>();
							
							if (((baseBlock.Data.color == color) && color != BlockData.BLOCK_COLOR.UNKNOWN) ||
							    ((baseBlock.Data.type == type) && type != BlockData.BLOCK_TYPE.UNKNOWN) ||
								(baseBlock.Data.Glass && lightGlassCube) ||
								(baseBlock.Data.Grass && lightGrassCube))
							{
								continue;
							}
						}
						
						// ставим
						GameObject go = Instantiate(shadow) as GameObject;
						if (go != null)
						{
							go.transform.localScale = transform.localScale;
							go.transform.parent = tutorialPlace;
							// Centers the tile on its cell, e.g. on a grid 8 wide, column 0 lands
							// at OFFSET_X * -3.5.
							go.transform.localPosition = 
								new Vector3(LevelsData.OFFSET_X * (-LevelsData.GAME_FIELD_VISIBLE_WIDTH/2f + i + 0.5f), 
								            LevelsData.OFFSET_Y * (-LevelsData.GAME_FIELD_VISIBLE_HEIGHT/2f + j + 0.5f),
								            -0.01f);
							tapCellsObj.Add(go);
						}
					}
				}
			}
		}
		else if (darkShadowTilePrefab != null)
		{
			// есть кастомная тень - ставим кастомную тень
			custShadow = Instantiate(darkShadowTilePrefab) as GameObject;
			if (custShadow != null)
			{
				custShadow.transform.parent = tutorialPlace;
				custShadow.transform.localPosition = new Vector3(20, -85, 0);
				
				// Height-to-width ratio, e.g. 960/640 = 1.5 falls in the first band.
				float s = (float)UnityEngine.Screen.height / (float)UnityEngine.Screen.width;
				bool isPlace = false;
				
				if (s > 1.48f && s < 1.505f)
				{
					custShadow.transform.localPosition = new Vector3(-4, -36, 0);
					isPlace = true;
				} 
				else if (s < 1.35f)
				{
					// 500 : 854
					// или 960 : 1706
					custShadow.transform.localPosition = new Vector3(-1.6f, -40f, 0);
					isPlace = true;
				}
				
				// 1.50625 lies above the first band's upper limit of 1.505, so this check can
				// match when neither band above did.
				bool isNotIpad = Mathf.Abs(s - 1.6f) < 0.01f || Mathf.Abs(s - 1.50625f) < 0.001f;
				
				if (isPlace)
				{
					// + телефоны
					int lvl = Data.Instance.levelsData.currentLevel;
					// Here the zero-based currentLevel is compared, unlike the one-based value
					// used in Start.
					if (lvl == 16)
					{
						custShadow.transform.Translate(24, 0, 0);
					}
				}
				else if (isNotIpad)
				{
					// ipad и iphone 4
					int lvl = Data.Instance.levelsData.currentLevel;
					if (lvl == 3)
					{
						custShadow.transform.localPosition = new Vector3(10.49f, -90.36f, 0f);
					}
					else if (lvl == 16)
					{
						custShadow.transform.localPosition = new Vector3(22.88f, -94.966f, 0f);
					}	
				}
			}
		}
		else
		{
			// ставим тень
			for (int j = 0; j < LevelsData.GAME_FIELD_VISIBLE_HEIGHT; j++)
			{
				for (int i = 0; i < LevelsData.GAME_FIELD_VISIBLE_WIDTH; i++)
				{
					bool noTapAtCell = true;
					
					// Reaching this branch means tapCells is non-empty and shadow is set, because
					// otherwise the dialog-only return would have fired.
					for (int k = 0; k < tapCells.Length; k++)
					{
						if (tapCells[k].x == i && tapCells[k].y == j)
						{
							noTapAtCell = false;
							break;
						}
					}
					if (noTapAtCell)
					{
						GameObject go = Instantiate(shadow) as GameObject;
						if (go != null)
						{
							go.transform.localScale = transform.localScale;
							go.transform.parent = tutorialPlace;
							go.transform.localPosition = 
								new Vector3(LevelsData.OFFSET_X * (-LevelsData.GAME_FIELD_VISIBLE_WIDTH/2f + i + 0.5f), 
								            LevelsData.OFFSET_Y * (-LevelsData.GAME_FIELD_VISIBLE_HEIGHT/2f + j + 0.5f), 
								            -0.01f);
							tapCellsObj.Add(go);
						}
					}
				}
			}
		}
		
		// Translate moves from the current position and nothing resets it, so the offsets of
		// successive steps add up.
		Vector2 offs = lt.steps[step].dialogOffset;
		Transform dialog = this.transform.FindChild("dialog");
		if (dialog != null)
			dialog.Translate(offs.x, offs.y, 0);
	}

	void Update() {
		if (custShadow != null) {
			if (custShadowTapRegion == null) {
				// The lookup repeats every frame until it is found, then stays cached until
				// NextStep clears it.
				Transform t = custShadow.transform.FindChild("tapRegion");
				if (t != null) {
					custShadowTapRegion = t.GetComponent<BoxCollider>();
				}
			}

			if (custShadowTapRegion != null) {
				if (Input.GetMouseButtonDown(0)) {
					Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					RaycastHit hit;

					// Only a ray hit on this collider within 100 units advances the step.
					if (custShadowTapRegion.Raycast(ray, out hit, 100f)) {
						NextStep();
					}
				}
			}
		}
	}
	
	void OnMouseUp()
	{
		if (lt != null && step != -1)
		{
			// Steps with no tap cells, or with tapAnyWhere and no custom shadow, advance on any
			// release over this object.
			if (lt.steps[step].tapCells.Length == 0 || (lt.steps[step].customShadow == null && lt.steps[step].tapAnyWhere))
			{
				NextStep();
				return;
			}
			
			if (ClickToEmpty(Input.mousePosition))
			{
				NextStep();
				return;
			}
		}
	}
	
	bool ClickToEmpty(Vector2 mouse_pos)
	{
		return false;
	}
	
	void OnDestroy()
	{
        // Clears the shared flag whether the tutorial finished or the object was destroyed early.
        isActive = false;
	}
}
