/*
 * Drives one cell of a match grid: a box that shows a colored jewel, an obstacle (lava, glass,
 * wooden plank, granite), a key, a bomb or TNT, a trapped gnome, or a hidden artefact, with
 * overlays for grass, lock, rune and booster that it switches on and off. Each overlay property
 * stores its flag and turns the matching child object on or off, so Awake reapplies the stored
 * values. SetColor maps a numeric id to a sprite and a BoxColor. A button press goes to
 * OnEventButtonPressed, which picks a GameplayController action. Match search walks the four
 * direct neighbours through game.GetBox and marks visited boxes with Checked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BoxController : MonoBehaviour
{
	/// <summary>
	/// Picks which of three art variants (0, 1 or 2) the grass, lock, lava, glass and granite
	/// sprites use; it is fixed once per box in the constructor.
	/// </summary>
	int sprite_variant;
	/// <summary>
	/// One generator is shared by every box, so boxes created one after another draw different
	/// variants instead of repeating a seed.
	/// </summary>
	static System.Random variants = new System.Random();

	public UnityEngine.Transform art_icon;

	public bool granite;

	public Info_Artefact artefact_use;

	public enum BoxType
	{
		Border = -1,
		ColorBox = 0,
		FixElement = 1,
		Gnome = 2
	}	
	
	public enum BoxColor
	{
		None = -1,
		Red = 0,
		Green = 1,
		Yellow = 2,
		Blue = 3,
		Deep_Blue = 4,
		Pink = 5,

		key = 6,
		lava = 7,
		glass = 8,
		big_art = 9,
		hamer = 10,
		bomb_tnt = 11,
		NoGen2 = 12
	}
	
	public enum tnt_color
	{
		tnt_red = 0,
		tnt_green = 1,
		tnt_yellow = 2,
		tnt_blue = 3,
		tnt_deep_blue = 4,
		tnt_pink = 5,
		
		bomb = 6
	}			
	public tk2dButton btn;

	public GameplayController.Position start_position;

	public InfoZone zone_box;
	
	/// <summary>
	/// The ids below are indexes into picts: 0–5 are plain colors, 6–11 are trapped gnomes, and
	/// 16–22 are the TNT colors plus the bomb.
	/// </summary>
	public static readonly int COLORS_COUNT = 6;
	public static readonly int TRAPPED_ENTER_ID = 6;
	public static readonly int TRAPPED_EXIT_ID = 11;
	public static readonly int KEY_BOX_ID = 12;
	public static readonly int LAVA_ID = 13;
	public static readonly int GLASS_ID = 14;
	public static readonly int BIG_ARTEFACT_ID = 15;
	public static readonly int BOMBT_AND_TNT_ID = 16;
	public static readonly int GNOME_ID = 23;
	public static readonly int WALL_SOLID_ID = 24;
	public static readonly int WOODEN_PLANK_ID = 25;

	public bool IS_KEY;

	public bool find_wooden_checker;
	
	public int Attach_ID = -1;
	
	int local_booster = 1;
	/// <summary>
	/// A value of 2 shows the icon sprite "multiplier_2"; any higher value shows the text child
	/// instead, for example 3 becomes "X3"; 1 or less hides both children.
	/// </summary>
	public int boosters{
		get{ return local_booster; }
		set{
			local_booster = value;

			Transform primTransform = transform.Find( "icon_boosters" );
			Transform multiTransform = transform.Find( "text_boosters" );
			
			if ( value > 1 )
			{				
				if ( value == 2 )
				{
					if ( primTransform != null )
					{
						primTransform.gameObject.SetActive( true );
						multiTransform.gameObject.SetActive( false );
						
						tk2dSprite multiSprite = primTransform.GetComponent< tk2dSprite >();
						multiSprite.SetSprite( "multiplier_" + value );
						multiSprite.ForceBuild();
					}
				}
				else
				{
					if ( multiTransform != null )
					{
						primTransform.gameObject.SetActive( false );
						multiTransform.gameObject.SetActive( true );
						tk2dTextMesh text_mesh = multiTransform.GetComponent< tk2dTextMesh >();
						text_mesh.text = "X" + value;

						text_mesh.ForceBuild();
					}
				} 
			}
			else
			{
				if ( primTransform != null )
				{
					primTransform.gameObject.SetActive( false );
				}
				
				if ( multiTransform != null )
				{
					multiTransform.gameObject.SetActive( false );
				}
			}

			local_booster = value;
		}
	}

	public BoxType type;
	public BoxColor color;
	public GameplayController.Position boxPos;

	public GameplayController game;

	public bool Checked;

	public bool show_art;

	tk2dSprite cache_art;
	tk2dSprite cache;

	/// <summary>
	/// Offsets to the left, right, up and down neighbours, read by both same-color searches; Start
	/// sets them again to these four values.
	/// </summary>
	public UnityEngine.Vector2[] hand = new Vector2[]{ new UnityEngine.Vector2(-1, 0), new UnityEngine.Vector2(1, 0), new UnityEngine.Vector2(0, 1), new UnityEngine.Vector2(0, -1) };


	#region TEST AND FIX

	int select_traped = -1;
	/// <summary>
	/// Sprite names by id. Plain colors and trapped entries get a suffix added in SetColor, and
	/// lava and ice get a level and a variant.
	/// </summary>
	string[] picts = new string[]{ "jewel_red_0", "jewel_green_0", "jewel_yellow_0", "jewel_cyan_0", "jewel_blue_0", "jewel_purple_0", 

		"trapped_0", "trapped_1", "trapped_2", "trapped_3", "trapped_4", "trapped_5", 

		"lock_key", "lava_", "ice_", "bigartefact", 
		"tnt_red", "tnt_green", "tnt_yellow", "tnt_blue", "tnt_deep_blue", "tnt_pink", "bomb" 
	};

	/// <summary>
	/// Count of art variants for a plain jewel; SetColor adds a suffix from 1 up to this value.
	/// </summary>
	int sameColorSprites = 3;
	#endregion

	public int start_laval_level;
	public int lava_level;

	public int start_glass_level;
	public int glass_level;

	public int local_id;


	public InfoZone.state_vet SetVerRune{ get; set; }
	bool rune_box;
	/// <summary>
	/// Only a ColorBox keeps the flag; for any other type the assignment is ignored. The sprite is
	/// the vertical one unless SetVerRune is Horizontal, so SetVerRune has to be set before this.
	/// </summary>
	public bool Set_Get_Rune{
		get{ return rune_box; }
		set{ 
			if ( type == BoxType.ColorBox )
			{
				rune_box = value;

				Transform icon_rube = transform.Find( "box_picture_rune" );
				if ( icon_rube != null )
				{
					icon_rube.gameObject.SetActive( value );
					if ( value )
					{
						string nameRune = "jewel_magic_cube_vertical_01";
						if ( SetVerRune == InfoZone.state_vet.Horizontal )
							nameRune = "jewel_magic_cube_horizontal_01";

						icon_rube.GetComponent< tk2dSprite >().SetSprite( nameRune );
					}
				}
			}
		}
	}

	bool is_grass;
	/// <summary>
	/// Only a ColorBox takes grass. While grass is on, the box can't be clicked for a match and
	/// isn't counted as a neighbour.
	/// </summary>
	public bool Set_Get_Grass{
		get{ return is_grass; }
		set{ 
			if ( type == BoxType.ColorBox ) 
			{
				is_grass = value;

				Transform icon_grass = transform.Find( "box_picture_grass" );
				if ( icon_grass != null )
				{
					if ( value )
						icon_grass.GetComponent< tk2dSprite >().SetSprite( "grass_"+sprite_variant );
					icon_grass.gameObject.SetActive( value );
				}
			}
		}
	}

	bool is_lock;
	/// <summary>
	/// A lock can be set on a ColorBox or a FixElement, and its sprite uses this box's art variant.
	/// </summary>
	public bool Set_Get_Lock{
		get{ return is_lock; }
		set{
			if ( type == BoxType.ColorBox || type == BoxType.FixElement )
			{
				is_lock = value;

				Transform icon_lock = transform.Find( "box_picture_lock" );
				if ( icon_lock != null )
				{
					icon_lock.gameObject.SetActive( value );

					if ( value )
					{
						string name = "lock_box_"+sprite_variant;
						icon_lock.gameObject.GetComponent< tk2dSprite >().SetSprite( name );
					}
				}
			} 
		}
	}

	bool status_glass = false;
	public bool SetGlassActive{
		get{ return status_glass; }
		set{
			if ( type == BoxType.ColorBox ) 
			{
				status_glass = value;

				Transform icon_glass = transform.Find( "box_picture_glass" );
				if ( icon_glass != null ) 
					icon_glass.gameObject.SetActive( value );
			}
		}
	}
	

	int wooden_level;
	/// <summary>
	/// The sprite number counts up as the level goes down: level 3 shows "wooden_planks_0" and
	/// level 1 shows "wooden_planks_2". Level 0 hides the plank.
	/// </summary>
	public int SetLevelWooden{
		get{ return wooden_level; }
		set{ 
			wooden_level = value;

			Transform plang = transform.Find( "box_picture_wodeplank" );
			if ( plang != null )
			{
				if ( wooden_level == 0 )
					plang.gameObject.SetActive( false );
				else
				{
					plang.GetComponent< tk2dSprite >().SetSprite( "wooden_planks_"+( 3 - wooden_level ) );
					plang.gameObject.SetActive( true );
				}
			}
		}
	}

	/// <summary>
	/// The getter returns -1 for any value outside 6–11. The setter also sets color from the id, so
	/// 8 gives Yellow (8 − 6 = 2) and the sprite "trapped_2", but only when the child object
	/// exists.
	/// </summary>
	public int set_get_trapped{
		get{ if ( select_traped >= TRAPPED_ENTER_ID && select_traped <= TRAPPED_EXIT_ID )
				return select_traped; 
			else
				return -1;
		}
		set{ select_traped = value;

			Transform trapped = transform.Find( "box_picture_trapped" );
			if ( trapped != null )
			{
				if ( select_traped >= TRAPPED_ENTER_ID && select_traped <= TRAPPED_EXIT_ID )
				{
					color = (BoxColor)( value - TRAPPED_ENTER_ID );
					trapped.gameObject.SetActive( true );
					trapped.GetComponent< tk2dSprite >().SetSprite( picts[ value ] );
				}
				else
					trapped.gameObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// Random.Next excludes its upper bound, so the variant is 0, 1 or 2.
	/// </summary>
	public BoxController()
	{
		sprite_variant = variants.Next( 0, 3 );
	}

	/// <summary>
	/// Passes each stored overlay value back through its setter, so the child objects match the
	/// fields before the first frame.
	/// </summary>
	void Awake()
	{
		Set_Get_Grass = is_grass;
		SetGlassActive = status_glass;
		Set_Get_Lock = is_lock;
		Set_Get_Rune = rune_box;
		SetLevelWooden = wooden_level;
		set_get_trapped = select_traped;

		art_icon = transform.Find("box_picture_artefact");
	}

	void Start()
	{
		// Applied in Start instead of Awake, so a value assigned between the two still ends up
		// showing the right booster child.
		boosters = local_booster;

		hand = new Vector2[]{ new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, -1) };

		// Only color boxes get their button wired to OnEventButtonPressed; other types never
		// respond to clicks.
		if ( type == BoxType.ColorBox )
		{
			Transform btn_gm = transform.Find( "box_button" );
			if ( btn_gm != null )
			{
				btn = btn_gm.GetComponent< tk2dButton >();
				btn_gm.GetComponent< tk2dButton >().ButtonPressedEvent += OnEventButtonPressed;
			}
		}

		if ( granite )
		{
			Transform icon_granite = transform.FindChild( "box_picture" );
			if ( icon_granite != null )
			{
				string g_name = "obstackle_granite_"+sprite_variant; 
				Debug.Log( g_name+" : "+boxPos.x+" : "+boxPos.y );
				icon_granite.GetComponent< tk2dSprite >().SetSprite( g_name );
			}
		}
	}

	/// <summary>
	/// Runs once per box while show_art is false. Setting color to None takes the box out of color
	/// matches, because NeighborsCount returns 0 for None. show_art only becomes true when the
	/// box_picture child exists.
	/// </summary>
	public void ShowArtefact(){

		if ( !show_art )
		{
			Debug.Log( artefact_use.NameArtefact + " : " + artefact_use.Visible + " : " +artefact_use.patchfile );
			color = BoxColor.None;

			Transform icon = transform.Find( "box_picture" );
			if ( icon != null )
			{
				icon.gameObject.SetActive( false );

			
				tk2dSprite spr = LoadArtefactIcon();
				if ( spr != null )
					spr.color = Color.white;
				show_art = true;
			}

			if ( art_icon != null )
			{
				art_icon.gameObject.SetActive( false );
			}
		}
	}


	/// <summary>
	/// Builds the icon sprite once; null when the artefact has no image.
	/// </summary>
	public tk2dSprite LoadArtefactIcon()
	{
		if ( cache_art != null ) 
			return cache_art;

		// The 480 × 960 collection size and the sprite's pivot at the texture's center set its
		// scale and placement on the box.
		tk2dSpriteCollectionSize sizeOP = tk2dSpriteCollectionSize.Explicit( 480, 960  );
		
		string localPath = Application.persistentDataPath + Data.MAPS_FOLDER + "/" + artefact_use.patchfile;
		string resourcesPath = "Data/Artefact/" + artefact_use.patchfile;
	
		Texture2D texture_source = THHelper.LoadTexture( localPath, resourcesPath, false );
		Debug.Log( localPath+" : "+resourcesPath+" : "+(texture_source!=null) );
		// No sprite is cached when the texture fails to load, so a later call tries again.
		if ( texture_source != null )
		{
			Rect rect = new Rect( 0, 0, texture_source.width, texture_source.height );
			// The pivot is the texture's center, so a 128 × 64 texture gets the pivot (64, 32).
			Vector2 punktOfCenter = new Vector2( rect.width/2, rect.height/2 );
			GameObject go = tk2dSprite.CreateFromTexture( texture_source, sizeOP, rect, punktOfCenter );
			go.name = "art_"+artefact_use.NameArtefact;
			go.transform.parent = transform;
			// The negative z places the sprite in front of the box art on the same cell.
			go.transform.localPosition = new Vector3( 0, 0, -0.5f);

			cache_art = go.GetComponent< tk2dSprite >();
			return cache_art;
		}
		else
			return null;
	}

	/// <summary>
	/// Shows the artefact at half opacity through the optic child, a preview that the full reveal
	/// in ShowArtefact replaces.
	/// </summary>
	public void ShowArtefact_Optic(){
		if ( art_icon != null && artefact_use != null )
		{
			art_icon.gameObject.SetActive( true );
			tk2dSprite spr = LoadArtefactIcon();

			Color col = spr.color;
			col.a = 0.5f;
			spr.color = col;
		}
	}

	/// <summary>
	/// Lazily finds the box_picture sprite; while the child is missing it returns null and searches
	/// again on the next read.
	/// </summary>
	public tk2dSprite GetSprite{
		get{
			if ( cache == null )
			{
				Transform icon_box = transform.Find( "box_picture" );
				if ( icon_box != null )
					cache = icon_box.GetComponent< tk2dSprite >();
			}
			
			return cache;
		}
	}

	/// <summary>
	/// The order of checks decides what a click does. A frozen game ignores the click. On an
	/// uncovered box, bombs and TNT come first, then any active tool in turn: TNT, drill, rocket
	/// drill, color, hammer and color replace. After that come revealed artefacts, then keys, and
	/// last a normal color match.
	/// </summary>
	public void OnEventButtonPressed( tk2dButton btn )
	{
		{
			if ( game.freeze )
				return;

			if ( !Set_Get_Grass && !SetGlassActive && !Set_Get_Lock )
			{
				if ( local_id >= BOMBT_AND_TNT_ID && local_id < GNOME_ID )
				{
					// Subtracting the TNT base id gives the tnt_color: id 18 gives tnt_yellow (2),
					// which becomes BoxColor.Yellow and clears that color, while id 22 gives bomb.
					tnt_color colorTNT = (tnt_color)( local_id - BOMBT_AND_TNT_ID );

					if ( colorTNT == tnt_color.bomb )
						game.OnTNT( this, colorTNT );
					else
					{
						BoxColor colorFix = (BoxColor)( colorTNT );
						game.OnColor( this, colorFix );
					}
					return;
				}
			
				if ( game.Is_TNT_ACTIVE )
				{
					game.OnTNT( this, tnt_color.bomb );
					return;
				}

				if ( game.Is_Drill_Active )
				{				
					game.OnDrill( this, btn );

					return;
				}


				if ( game.is_Rocket_Drill_Active )
				{
					game.ONRocketDrill( this, btn );
					return;
				}

				if ( game.is_Color_Active )
				{
					game.OnColor( this, color );
					return;
				}

				if ( game.is_Hammer_Active )
				{
					game.OnHammer( this, btn );
					return;
				}
				
				// Color replace mode takes the click and does nothing with it.
				if ( game.is_Color_Replace ){
					return;
				}

			}

			if ( local_id == BIG_ARTEFACT_ID )
				return;

			GameInterfaceController gameInterfaceController = GameObject.Find( "Interface" ).GetComponent<GameInterfaceController>();

			if ( show_art == true )
			{
				gameInterfaceController.DecClick();
				GameAudio.Play( "TakeTreasure" );

				// The artefact is looked up by name, used and dropped before the box is deleted,
				// and show_art is cleared so it can't be taken again.
				DataId.Artefact_Data_Base[ artefact_use.NameArtefact ].OnUse();

				artefact_use = null;
				game.DelBox( this );
				show_art = false;
			}
			else
			{
				// A plank that still has levels left can't be clicked; only a match next to it
				// wears it down.
				if ( SetLevelWooden > 0 )
					return; 	
		
				//active the key
				if ( IS_KEY && !SetGlassActive  )
				{
					if ( game.freeze )
						return;

					game.UnLockAllBoxes();
				
					game.DelBox( this );

					// Counted after the move, as the last move may end the level.
					gameInterfaceController.DecClick();
				} 
				else
				{
					// A match needs at least one uncovered neighbour of the same color, so a
					// single box can't be cleared on its own.
					int count = NeighborsCount();
					if ( !Set_Get_Grass && !SetGlassActive && count > 0 && !Set_Get_Lock && color != BoxColor.lava && color != BoxColor.glass && type == BoxType.ColorBox )
					{
						game.DelColorBoxes( this );
						gameInterfaceController.DecClick();
					}
				}
			
				
			}
		}
	}

	void Update()
	{
	}



	/// <summary>
	/// Sets the id, the BoxColor and the sprite together. Most ids cast straight to BoxColor, and
	/// lava, glass, the big artefact and the TNT range then replace that with their own color.
	/// </summary>
	public void SetColor( int color_id )
	{
		local_id = color_id;

		if ( color_id == KEY_BOX_ID )
			IS_KEY = true;
		
		string name = picts[ color_id ];
		Transform icon = transform.Find( "box_picture" );
		color = (BoxColor)color_id;

		if ( color_id != KEY_BOX_ID )
		{
			if ( color_id == LAVA_ID )
			{
				color = BoxColor.lava;
				// The sprite step is how much the level has dropped from its start: start 3 and
				// level 1 give "lava_2_" plus the variant, for example "lava_2_1". Below zero it
				// is held at 0.
				int lava_level_int = start_laval_level - lava_level;
			

				if ( lava_level_int < 0 )
					lava_level_int = 0;
				name = name + lava_level_int + "_" + sprite_variant;
			}
			else if ( color_id == GLASS_ID )
			{
				color = BoxColor.glass;
				int glass_level_int = start_glass_level - glass_level;
			
				if ( glass_level_int < 0 )
					glass_level_int = 0;
				name = name + glass_level_int + "_" + sprite_variant;
			}
			else if ( color_id == BIG_ARTEFACT_ID )
			{
				color = BoxColor.big_art;
			}
			else if ( color_id >= BOMBT_AND_TNT_ID && color_id < GNOME_ID )
			{
				color = BoxColor.bomb_tnt;
			}
			else
				name = name + ( ( UnityEngine.Random.Range( 0, sameColorSprites ) )+1 );
		}
		icon.GetComponent< tk2dSprite >().SetSprite( name );
	}
    
	#region NEASTER FUNC
	/// <summary>
	/// The same four neighbours as hand, in a different order; only NeighborsCount uses it.
	/// </summary>
	int[,] neighborsIndex = new int[,] {
		{ -1, 0 }, 
		{ 0, -1 },
		{ 1, 0 }, 
		{ 0, 1 }
	};

	/// <summary>
	/// Counts direct neighbours with the same color that aren't the big artefact and have no glass,
	/// grass, lock or remaining plank. For example, a red box with two red neighbours, one of them
	/// under glass, returns 1.
	/// </summary>
	public int NeighborsCount()
	{
		if ( type != BoxType.ColorBox || color == BoxColor.None )
		{
			return 0;
		}
		
		int count = 0;
		for (int i = 0; i < neighborsIndex.GetLength(0); i++)
		{
			BoxController neighbor = game.GetBox( boxPos.x + neighborsIndex[i, 0], boxPos.y + neighborsIndex[i, 1]);
			if ( neighbor != null && neighbor.local_id != BIG_ARTEFACT_ID && neighbor.color == this.color && !neighbor.SetGlassActive && !neighbor.Set_Get_Grass && !neighbor.Set_Get_Lock && neighbor.SetLevelWooden == 0 )
			{
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Recursive flood fill that returns this box and every connected box it can reach with the
	/// same color or hammer color. Checked marks the boxes already visited, and this method never
	/// clears it. A reached plank loses one level, is marked with find_wooden_checker and is added
	/// without searching past it, so it is hit only once in a search.
	/// </summary>
	public List<BoxController> SameColorNeighbors() 
	{		
		// The search is skipped only when the box has no color and no overlay.
		if ( color == BoxColor.None && !Set_Get_Grass && !SetGlassActive && !Set_Get_Lock )
		{
			return new List<BoxController>();
		}
		
		// A gnome doesn't spread the match; being reached frees it, adds the prize score, and
		// clears its color and trapped sprite so it can't score again.
		if ( type == BoxType.Gnome )
		{
			color = BoxColor.None;

			set_get_trapped = -1;

			GameAudio.Play( "FreeDwarf" );

			Debug.Log("UnlockTrapped");

			Data.Instance.levelsData.AddScore( ProfileData.PRIZE_UNLOCK_TRAPPED );
			game.gameInterfaceController.UpdateInfo();
			
			return new List<BoxController>();
		}

		if ( find_wooden_checker )
		{
			return new List<BoxController>();
		}
		
		// Marked before the neighbours are visited, so the recursive calls don't come back into
		// this box.
		Checked = true;
		
		List<BoxController> temparyBox = new List<BoxController>();
		
		foreach (UnityEngine.Vector2 direction in hand)
		{
			BoxController neighbor = game.GetBox( boxPos.x + Convert.ToInt32( direction.x ), boxPos.y + Convert.ToInt32( direction.y ) );
			if ( neighbor != null )
			{
				if ( neighbor.color == color || neighbor.color == BoxColor.hamer )
				{
					if ( !neighbor.Checked && !neighbor.SetGlassActive && !neighbor.Set_Get_Lock && !neighbor.find_wooden_checker )
					{
						if ( neighbor.local_id == WOODEN_PLANK_ID )
						{
							if ( neighbor.SetLevelWooden > 0 )
							{
								neighbor.SetLevelWooden--;
								
								GameAudio.Play( "WoodCracks" );
							}
							
							neighbor.find_wooden_checker = true;
						}
						
						temparyBox.Add( neighbor );
					}
					
				}
			}
		}
		
		List<BoxController> listBox = new List<BoxController>();
		
		foreach ( BoxController neighbor in temparyBox ) 
		{
			// Already taken in by an earlier neighbour's search; listing it again would count it twice.
			if ( neighbor.Checked )
				continue;
			// Grass and plank boxes join the result, but the search doesn't pass through them.
			if ( !neighbor.find_wooden_checker && !neighbor.Set_Get_Grass )
				listBox.AddRange( neighbor.SameColorNeighbors() );
			else
				listBox.Add( neighbor );
		}
		
		listBox.Add( this );
		
		return listBox;
	}

	/// <summary>
	/// Gives only the uncovered direct neighbours with the same color. It neither recurses nor sets
	/// Checked, but it leaves out boxes that are already Checked.
	/// </summary>
	public List<BoxController> DirectSameColorNeighbors() 
	{		
		if ( color == BoxColor.None && !Set_Get_Grass && !SetGlassActive && !Set_Get_Lock && SetLevelWooden == 0 )
		{
			return new List<BoxController>();
		}
		
		List<BoxController> temparyBox = new List<BoxController>();
		
		foreach (UnityEngine.Vector2 direction in hand)
		{
			BoxController neighbor = game.GetBox( boxPos.x + Convert.ToInt32( direction.x ), boxPos.y + Convert.ToInt32( direction.y ) );
			if ( neighbor != null && neighbor.color == color && !neighbor.SetGlassActive && !neighbor.Checked && !neighbor.Set_Get_Lock && neighbor.SetLevelWooden == 0 )
			{
				temparyBox.Add( neighbor );
			}
		}
		
		return temparyBox;
	}
	#endregion
}
