/*
 * Holds the data for one block cell: its grid position, kind, colour and obstacle flags, with most
 * properties tagged by DataVaribles under the names they are read by. Setting ID works out the
 * block's type and colour through THHelper. Setting Trapped_Xml turns a trapped name into a
 * trapped colour and sets the trapped flag.
 */
using System;
using static LoaderOnXml;
using UnityEngine;
using System.Collections.Generic;

[DataSealed("block")]
public class BlockData
{
    [global::System.Serializable]
    public enum BLOCK_COLOR
    {
        UNKNOWN = -1,
        RED = 0,
        GREEN,
        YELLOW,
        BLUE,
        DEEP_BLUE,
        PINK
    }

    public enum BLOCK_TYPE
    {
        UNKNOWN = -1,

        REGULAR = 0,
        /// <summary>
        /// NORMAL and NONE are aliases of REGULAR (0) and compare equal to it, so the next member,
        /// NO_GENERATION, gets the value 1.
        /// </summary>
        NORMAL = REGULAR,
        NONE = REGULAR,
        NO_GENERATION,
        NO_GENERATION2,
        GNOME,
        FIXED_BLOCK,
        ICE_BLOCK,
        LAVA_BLOCK,
        WOODEN_PLANK,
        KEY_BLOCk,
        RUNE_BLOCK,
        BOMB_BLOCK,
        TNT,
        Obstackle_granite
    }

    public int Input = 0;

    private int _x;
    private int _y;

    private string _id = string.Empty;

    /// <summary>
    /// These are the names that Trapped_Xml accepts. Each one maps to the BLOCK_COLOR of the same
    /// name.
    /// </summary>
    public Dictionary<string, BLOCK_COLOR> trapped_colors = new Dictionary<string, BLOCK_COLOR>()
    {
        {"trapped_red",BLOCK_COLOR.RED},
        {"trapped_green",BLOCK_COLOR.GREEN},
        {"trapped_yellow",BLOCK_COLOR.YELLOW},
        {"trapped_blue",BLOCK_COLOR.BLUE},
        {"trapped_deep_blue",BLOCK_COLOR.DEEP_BLUE},
        {"trapped_pink",BLOCK_COLOR.PINK}
    };

    public BLOCK_TYPE type = BLOCK_TYPE.UNKNOWN;
    public BLOCK_COLOR color = BLOCK_COLOR.UNKNOWN;

    [DataVaribles("x")]
    public int X
    {
        get { return _x; }
        set { _x = value; }
    }

    [DataVaribles("y")]
    public int Y
    {
        get { return _y; }
        set { _y = value; }
    }

    public int Proability { get; set; }

    [DataVaribles("id")]
    public string ID
    {
        get { return _id; }
        set
        {
            // The type comes from THHelper.GetBlockType. Only a REGULAR block gets its colour
            // parsed from the id. An UNKNOWN type falls back to GetColorTNT, and any colour found
            // there turns the block into TNT of that colour. Every other type keeps its current
            // colour. The raw id is always stored last.
            type = THHelper.GetBlockType(value);

            if (type == BLOCK_TYPE.REGULAR)
                color = THHelper.ParseColor(value);
            else if (type == BLOCK_TYPE.UNKNOWN)
            {
                BLOCK_COLOR id_color = THHelper.GetColorTNT(value);

                if (id_color != BLOCK_COLOR.UNKNOWN)
                {
                    type = BLOCK_TYPE.TNT;
                    color = id_color;
                }

            }
            _id = value;
        }
    }

    [DataVaribles("texture_wall")]
    public string TextureWall { get; set; }

    [DataVaribles("destroy_level")]
    public int DestroyLevel { get; set; }

    [DataVaribles("wooden_planks_level")]
    public int DestroyWoodenLevel { get; set; }

    [DataVaribles("glass")]
    public bool Glass { get; set; }

    [DataVaribles("grass")]
    public bool Grass { get; set; }

    [DataVaribles("lock")]
    public bool Lock { get; set; }

    [DataVaribles("rune")]
    public bool Rune { get; set; }

    [DataVaribles("vert")]
    public string Vert { get; set; }

    [DataVaribles("boosters")]
    public int Multiplier { get; set; }

    [DataVaribles("trapped_id")]
    public string Trapped_Xml
    {
        // This property can only be set. An unrecognised name leaves ActiveTrapped false and
        // ColorTrapped at its default of 0, which is RED.
        set
        {
            if (!trapped_colors.ContainsKey(value))
                return;
            ColorTrapped = trapped_colors[value];
            ActiveTrapped = true;
        }
    }

    public bool ActiveTrapped { get; set; }
    public BLOCK_COLOR ColorTrapped { get; set; }

    public BlockData() { }
}
