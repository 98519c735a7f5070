/*
 * Holds one field cell's state: its position, block and trapped ids, the lava, glass and
 * wooden-plank levels, cover flags, an attached artefact, a wall texture name and a booster count.
 * The full constructor fills most fields. The short one only marks a position with two generation
 * flags.
 */
using UnityEngine;

public class InfoZone  {

	public enum state_vet
	{
		Vertival, 
		Horizontal
	};

	public int X;
	public int Y;
	public int ID;
	public int ID_TRAPED;
	public int lava_level;
	public bool Is_Grass;
	public bool Is_Glass;
	public bool Visible;

	public bool Is_Lock;
	public bool Is_Rune;
	public int GLASS_LEVEL;
	public int WoodePlank_Level;
	public bool no_gen;
	public bool no_gen2;
	public int Attach_ID;
	public string icon_gig_artefact = string.Empty;
	/// <summary>
	/// Defaults to 1, so cells built with the empty or short constructor count one booster.
	/// </summary>
	public int Boosters = 1;

	public Info_Artefact Artefact_Info;
	public string name_texture_wall = string.Empty;
	public bool granit;
	public state_vet Vertec;


	public InfoZone()
	{}
	
	/// <summary>
	/// The no_gen, no_gen2, granit and icon_gig_artefact fields are not set here and keep their
	/// defaults.
	/// </summary>
	public InfoZone(int x, int y, int id, bool is_visibl, bool grass, bool glass, bool _lock, bool rune,  state_vet vert, int lv_wooden_planks,
		             int lava_level, int glass_lev, int id_trapped, Info_Artefact art,  int attach_id, string name_wall, int boosters)
	{
		this.Boosters = boosters;
		name_texture_wall = name_wall;
		Attach_ID = attach_id;
		Artefact_Info = art;

		ID_TRAPED = id_trapped;
		GLASS_LEVEL = glass_lev;
		this.lava_level = lava_level;
		WoodePlank_Level = lv_wooden_planks;

		Vertec = vert;
		Is_Rune = rune;
		Is_Lock = _lock;
		Is_Glass = glass;
		Is_Grass = grass;
		X = x;
		Y= y;
		ID = id;
		Visible = is_visibl;
	}
	/// <summary>
	/// Sets only position and the two no_gen flags; ID and the other ints stay 0 (Boosters stays 1),
	/// and Artefact_Info stays null.
	/// </summary>
	public InfoZone(int x, int y, bool no_gen , bool no_gen2)
	{
		X = x;
		Y= y;
		this.no_gen2 = no_gen2;
		this.no_gen = no_gen;
	}
}
