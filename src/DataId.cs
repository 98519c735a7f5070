/*
 * Maps block and object names to integer ids by their position in a fixed table, and holds one
 * shared artefact dictionary keyed by string. PositionZone is a plain x/y pair that prints as "(x;
 * y)".
 */
using UnityEngine;
using System.Collections.Generic;


public static class DataId {
	/// <summary>
	/// An entry's index is its id, so inserting or reordering entries changes the id of every entry
	/// after it.
	/// </summary>
	static string[] data_name_id = {  "regular_block_red",
										"regular_block_green",
										"regular_block_yellow",
										"regular_block_blue",
										"regular_block_deep_blue",
										"regular_block_pink", 
										"trapped_red",
										"trapped_green",
										"trapped_yellow",
										"trapped_blue",
										"trapped_deep_blue",
										"trapped_pink",
										"lock_key" ,
										"regular_block_lava",
										"regular_block_glass",
										"regular_block_big_artefact", 
										"tnt_red",
										"tnt_green",
										"tnt_yellow",
										"tnt_blue",
										"tnt_deep_blue",
										"tnt_pink", 
										"bomb" ,
										"gnome" ,
										"wall_solid",
										"block_wooden" };

	/// <summary>
	/// Static, so one dictionary is shared by every caller; it starts empty.
	/// </summary>
	static public Dictionary<string, Info_Artefact> Artefact_Data_Base = new Dictionary<string, Info_Artefact>(); 

	/// <summary>
	/// Linear search with exact, case-sensitive matching that returns the first hit; e.g.
	/// "trapped_red" gives 6 and "bomb" gives 22, while an unknown name gives -1.
	/// </summary>
	static public int GetIdinName(string name)
	{
		for(int i = 0; i < data_name_id.Length; i ++)
			if(name == data_name_id[i] )
				return i;
		return -1;
	}

	

}

public class PositionZone
{
	public int x;
	public int y;


	
	public PositionZone(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
	
	public override string ToString()
	{
		// e.g. x 3, y 5 prints as "(3; 5)".
		return string.Format("({0}; {1})", x, y);
	}

}
