/*
 * Holds one level's settings, with properties tagged by the names they are read by. Two setters
 * parse comma-separated strings: one into the list of generated colours and one into the three
 * star score thresholds.
 */
using static LoaderOnXml;
using UnityEngine;
using System.Collections.Generic;

[DataSealed("setting")]
public class LevelSettingsData
{
    [DataVaribles("reffiling_mode")]
    public string Reffiling_Mode { get; set; }

    [DataVaribles("MagGnomeReffiling")]
    public int Max_Gnome_Reffiling { get; set; }

    [DataVaribles("max_x")]
    public int field_width { get; set; }

    [DataVaribles("max_y")]
    public int field_height { get; set; }

    [DataVaribles("level_field_filename")]
    public string level_field_filename { get; set; }



    [DataVaribles("target_type")]
    public string target_1_type { get; set; }

    [DataVaribles("target_params")]
    public string target_1_params { get; set; }

    public List<BlockData.BLOCK_COLOR> GenerationColor = new List<BlockData.BLOCK_COLOR>();

    /// <summary>
    /// This property can only be set, and each assignment replaces the list. Each piece is parsed
    /// with int.Parse, so a non-numeric piece throws. Empty pieces are skipped and -1 (UNKNOWN) is
    /// dropped. For example, "0,2,,5" gives RED, YELLOW, PINK.
    /// </summary>
    [DataVaribles("use_generation_color")]
    public string gen_color_xml
    {
        set
        {
            GenerationColor.Clear();

            string[] tmp = value.Split(',');
            foreach (var s in tmp)
            {
                if (s != string.Empty)
                {
                    BlockData.BLOCK_COLOR color = (BlockData.BLOCK_COLOR)int.Parse(s);
                    if (color != BlockData.BLOCK_COLOR.UNKNOWN)
                        GenerationColor.Add(color);

                }
            }
        }
    }

    public int[] Stars = new int[3];

    /// <summary>
    /// Keeps the raw text so the getter returns exactly what was set.
    /// </summary>
    string _pars_score_st = string.Empty;
    [DataVaribles("score_stars")]
    public string parser_score_star
    {
        get { return _pars_score_st; }
        // Only the first three values are used. Fewer than three leaves Stars unchanged. For
        // example, "100,200,300" sets Stars to {100, 200, 300}.
        set
        {
            _pars_score_st = value;
            string[] tmp = value.Split(',');
            if (tmp.Length >= 3)
            {
                Stars[0] = int.Parse(tmp[0]);
                Stars[1] = int.Parse(tmp[1]);
                Stars[2] = int.Parse(tmp[2]);

            }
        }
    }

    [DataVaribles("timer")]
    public int Timer { get; set; }

    [DataVaribles("click_limit")]
    public int Click { get; set; }

    [DataVaribles("refilling")]
    public bool Refiling { get; set; }

    [DataVaribles("target_rocket_score")]
    public int RocketScoreToActive { get; set; }

}
