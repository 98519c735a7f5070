/*
 * Refills emptied cells with new blocks during play on levels whose settings enable refilling.
 * ReffilingBlockInfo receives refill_block records from the level XML. When the loader raises
 * SetupCamComplead, ReffilingGame turns those records into a 100-slot table in which each block
 * fills as many slots as its probability. After each downward move the PostMoveDownInit handler
 * finds empty visible cells, draws from the table, applies the gnome limits and places each new
 * block above the screen so it slides down into its cell. A GnomeDel event changes the gnome rule
 * for the next refill only.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// The setter-only properties _Color, _Type_Load, _Rune and Trapped_Xml take raw XML values and
/// convert them into the typed properties the game reads.
/// </summary>
[LoaderOnXml.DataSealed("refiling_block")]
public class ReffilingBlockInfo
{
    /// <summary>
    /// unknown is -1, and lava, ice, bomb and tnt follow gnome as 2 to 5. An XML type number with
    /// no named member becomes UNKNOWN in ConvertReffilingType and the record is skipped.
    /// </summary>
    public enum TypeBlock
    {
        unknown = -1,
        regular_block = 0,
        gnome = 1,
        lava,
        ice,
        bomb,
        tnt
    }

    [LoaderOnXml.DataVaribles("probability")]
    public int Probability { get; set; }


    [LoaderOnXml.DataVaribles("color")]
    public int _Color
    {

        set
        {
            Color = (BlockData.BLOCK_COLOR)value;
        }
    }

    public BlockData.BLOCK_COLOR Color { get; set; }

    [LoaderOnXml.DataVaribles("type")]
    public int _Type_Load
    {
        set
        {
            BlockType = (TypeBlock)value;
        }
    }

    [LoaderOnXml.DataVaribles("glass")]
    public bool Glass { get; set; }

    [LoaderOnXml.DataVaribles("grass")]
    public bool Grass { get; set; }

    [LoaderOnXml.DataVaribles("lock")]
    public bool Locked { get; set; }

    [LoaderOnXml.DataVaribles("multiplier")]
    public int Multiplier { get; set; }

    [LoaderOnXml.DataVaribles("rune")]
    public string _Rune
    {
        set
        {
            // Accepts 1 or 0, or the words true and True. Any other text, including TRUE, gives
            // false.
            if(value == "1" || value == "0")
            {
                Rune = value == "1" ? true : false; 
            }
            else
            {
                Rune = value == "true" || value == "True" ? true : false;
            }
        }
    }

    public bool Rune { get; set; }

    [LoaderOnXml.DataVaribles("vert")]
    public string Vert_Rune { get; set; }

    [LoaderOnXml.DataVaribles("destroylevel")]
    public int DestroyLevel { get; set; }

    [LoaderOnXml.DataVaribles("trapped")]
    public int Trapped_Xml
    {
        // Any trapped attribute present turns the feature on, whatever colour number it carries.
        set
        {
            Trapped_Color = (BlockData.BLOCK_COLOR)value;
            Trapped_Active = true;
        }
    }

    /// <summary>
    /// Активность свойства ghost
    /// </summary>
    public bool Trapped_Active { get; set; }
    /// <summary>
    /// Цвет свойства ghost
    /// </summary>
    public BlockData.BLOCK_COLOR Trapped_Color { get; set; }
    

    public TypeBlock BlockType { get; set; }
}


/// <summary>
/// Listens for three events. PostMoveInit does nothing until SetupCamComplead has supplied LSLC, so
/// that event must come before a level's first refill.
/// </summary>
public class ReffilingGame : MonoBehaviour
{
    public static GameObject gameField;
    private LoadAndSetupLevelController LSLC;


    private bool DelGnome;
    /// <summary>
    /// A roll in 0 to max_procent - 1 indexes this table. Every slot holds null until
    /// CompleadSetupMap rebuilds it.
    /// </summary>
    public BlockData[] random_range = new BlockData[100];
    private int count_1;
    private int count_2;
    private bool active;
    private int max_procent;


    /// <summary>
    /// Последовательно выдает значения count_2 от 0 до max_procent - 1.
    /// После достижения максимума увеличивает count_1 и начинает заново с 0.
    /// </summary>
    /// <param name="max_procent">Максимальные вероятность = 100</param>
 
    public int GetRandom(int max_procent)
    {
        // Example with max_procent 3: calls return 0, 1 and 2; the fourth call raises count_1,
        // resets count_2 and returns 0; the next call returns 0 again and then continues with 1
        // and 2.
        if (count_2 < max_procent)
        {
            int val = count_2;
            count_2++;
            return val; 
        }
        count_1++;
        count_2 = 0;
		return 0;
    }




    void Awake()
    {

        // The handlers are registered once here and remain registered for the life of this
        // component.
        EventManager.ListenEvent("PostMoveDownInit", PostMoveInit);
        EventManager.ListenEvent("SetupCamComplead", CompleadSetupMap);
        EventManager.ListenEvent("GnomeDel", OnGnomeDel);

        gameField = GameObject.Find("GameField");
    }

    private void OnGnomeDel(object obj)
    {
        // The flag lasts for one refill pass: PostMoveInit reads it and clears it at the end.
        DelGnome = true;
    }



    /// <summary>
    /// Выполняем рефилинг только при условие когда линия проходит одно движение
    /// </summary>
    private void PostMoveInit(object obj) 
    {
        // Skips when no level has been set up yet or when refilling is off for the level.
        if (LSLC == null || !LSLC.gpc.lvlSettings.Refiling)
            return;
        // The event payload is the list of moved blocks. New blocks are appended to it with status
        // Moved.
        List<BaseBlock> list = obj as List<BaseBlock>;
        // Counts new blocks per column so that each one starts one row higher than the previous
        // one above the screen.
        int[] spawned_per_column = new int[LSLC.gpc.lvlSettings.field_width];


        // cache count total gnome
        int total_gnome = LSLC.gpc.GetCountGnome();

        Dictionary<Position, int> empty_cells = new Dictionary<Position, int>();

        List<int> closed_columns = new List<int>();


        // Scans from row 8 down to row 0 and records empty cells until the column meets a block
        // that is not NO_GENERATION2. Lower cells in that column are then ignored. Example: a
        // column with a block at y 5 records only cells 6 to 8.
        for (int y = 8; y >= 0; y--)
        {
            for (int x = 0; x < GameProcessController.ScreenSizeWidth; x++)
            {
                if (closed_columns.Contains(x))
                    continue;

                BaseBlock block = LSLC.gpc.GetBlock(x, y);

                if (block == null)
                {
                    Position v = new Position(x, y);
                    // Remove before Add avoids the exception that Dictionary.Add raises for a key
                    // already present.
                    empty_cells.Remove(v);
                    empty_cells.Add(v, 1);
                }
                else if (block.Data.type != BlockData.BLOCK_TYPE.NO_GENERATION2)
                {
                    closed_columns.Add(x);
                }
            }
        }


        // Cells are filled from row 0 upward, so in each column the lowest empty cell gets the
        // block that starts lowest above the screen.
        for (int val_y = 0; val_y < GameProcessController.ScreenSizeHeight; val_y++)
        {
            for (int val_x = 0; val_x < GameProcessController.ScreenSizeWidth; val_x++)
            {
                Position pos = new Position(val_x, val_y);
                if (empty_cells.ContainsKey(pos))
                {
                    if (LSLC.gpc.blocksData.ContainsKey(pos))
                        continue;


                    int attempts = 0;
                    while (attempts < 10000)
                    {
                        // Pick a slot in the table. Empty slots and picks turned down below are
                        // retried up to 10000 times in all, after which the cell stays empty.
                        int slot = Random.Range(0, max_procent);
                        BlockData bdBlock = ReturnNewBlockData(random_range[slot]);
                        attempts++;
                        if (bdBlock == null)
                        {
                            if (attempts < 10000)
                                continue;
                            break;
                        }

                        // If no gnome was removed since the last pass, MAX mode replaces the draw
                        // with a plain gnome while the count is below Max_Gnome_Reffiling, and a
                        // drawn gnome is rejected once the limit is reached. After a GnomeDel
                        // event, every gnome draw is rejected for this pass. Example: with limit 2
                        // and count 1 in MAX mode, the first filled cell gets a gnome, the count
                        // becomes 2, and later cells keep other drawn blocks.
                        if (!DelGnome)
                        {
                            // В режиме MAX генерируем гнома,
                            // пока их меньше максимального количества
                            if (LSLC.gpc.lvlSettings.Reffiling_Mode == "MAX" && total_gnome < LSLC.gpc.lvlSettings.Max_Gnome_Reffiling)
                            {
                                bdBlock = new BlockData();
                                bdBlock.type = BlockData.BLOCK_TYPE.GNOME;
                            }
                            // Если лимит гномов достигнут, выбираем другой блок
                            if (bdBlock.type == BlockData.BLOCK_TYPE.GNOME && total_gnome >= LSLC.gpc.lvlSettings.Max_Gnome_Reffiling)
                                continue;
                            // Если гном появляется, то учитываем его
                            if (bdBlock.type == BlockData.BLOCK_TYPE.GNOME)
                            {
                                total_gnome++;
                            }
                        }
                        else
                        {
                            if (bdBlock.type == BlockData.BLOCK_TYPE.GNOME)
                                continue;
                        }

                        // The block is created at start_y above the visible rows, registered at
                        // its target cell, then moved down by the difference. Example: with
                        // ScreenSizeHeight 9, the first spawn in a column for cell y 6 starts at 9
                        // and moves down 3.
                        int start_y = GameProcessController.ScreenSizeHeight + spawned_per_column[val_x];
                        bdBlock.Y = start_y;
                        bdBlock.X = val_x;


                        // If the start position above the screen is already keyed, the loop goes
                        // back and draws again.
                        if (LSLC.gpc.blocksData.ContainsKey(new Position(bdBlock.X, bdBlock.Y)))
                        {
                            continue;
                        }
                        BaseBlock bl = BaseBlock.Create(LSLC.gpc, bdBlock);
                        bl.count1 = count_1;
                        bl.count2 = count_2;
                        LSLC.gpc.blocksData.Add(pos, bl);
                        bl.Data.Y = pos.y;
                        bl.MoveObjectDown(start_y - pos.y);

                        bl.SetStatus = BaseBlock.BlockStatus.Moved;
                        list.Add(bl);


                        spawned_per_column[val_x]++;
                        break;
                    }
                }
            }
        }

        // Clearing here limits the effect of a GnomeDel event to this one pass.
        DelGnome = false;
    }




    /// <summary>
    /// Возвращает копию данных блока.
    /// </summary>
    private BlockData ReturnNewBlockData(BlockData b)
    {
        // A null table slot yields null, and PostMoveInit counts that as a failed attempt.
        if (b == null)
            return null;

        // A fresh copy is made for each spawn so that setting its X and Y does not change the
        // shared table entry.
        BlockData bd = new BlockData();
        bd.type = b.type;
        bd.Proability = b.Proability;
        bd.Multiplier = b.Multiplier;
        bd.Glass = b.Glass;
        bd.Grass = b.Grass;
        bd.Lock = b.Lock;
        bd.Rune = b.Rune;
        bd.Vert = b.Vert;
        bd.ActiveTrapped = b.ActiveTrapped;
        bd.ColorTrapped = b.ColorTrapped;
        bd.DestroyLevel = b.DestroyLevel;
        bd.color = b.color;


        // Доп фикс на уровень разрушения блоков
        if (bd.type == BlockData.BLOCK_TYPE.LAVA_BLOCK
            || bd.type == BlockData.BLOCK_TYPE.ICE_BLOCK)
        {
            // Lava and ice blocks get a destroy level of at least 1, so a 0 from the table becomes
            // 1.
            if (bd.DestroyLevel == 0)
                bd.DestroyLevel = 1;
        }


        return bd;
    }


    private void CompleadSetupMap(object obj)
    {
        // The controller is stored even when refilling is off, because PostMoveInit checks the
        // flag again on every move.
        LSLC = (obj as LoadAndSetupLevelController);
        if (LSLC.gpc.lvlSettings.Refiling)
        {
            List<BlockData> listBlocks = new List<BlockData>();
            int total_procent = 0;

            ReffilingBlockInfo[] blocks = LSLC.loader.Parse<ReffilingBlockInfo>();
            for (int i = 0; i < blocks.Length; i++)
            {
                ReffilingBlockInfo block = blocks[i];
                // Records are taken in XML order until their probabilities reach 100. A record
                // that would push the total past 100 is skipped, but later smaller ones can still
                // fit. Example: 60, 50 and 30 keeps 60 and 30.
                if (total_procent >= 100)
                {
                    break;
                }

                BlockData bd = new BlockData();
                bd.type = ConvertReffilingType(block.BlockType);
                if (bd.type != BlockData.BLOCK_TYPE.UNKNOWN)
                {


                    bd.Proability = block.Probability;
                    bd.Multiplier = block.Multiplier;
                    bd.Glass = block.Glass;
                    bd.Grass = block.Grass;
                    bd.Lock = block.Locked;
                    bd.Rune = block.Rune;
                    bd.Vert = block.Vert_Rune;
                    bd.ActiveTrapped = block.Trapped_Active;
                    bd.ColorTrapped = block.Trapped_Color;
                    bd.DestroyLevel = block.DestroyLevel;
                    bd.color = block.Color;

                    if (total_procent + bd.Proability > 100)
                        continue;

                    listBlocks.Add(bd);
                    total_procent += bd.Proability;
                }
            }

            // With no usable records, the previous table and max_procent stay in place.
            if (listBlocks.Count == 0)
                return;

            max_procent = 100;

            random_range = new BlockData[max_procent];
            total_procent = 0;
            for (int i = 0; i < listBlocks.Count; i++)
            {
                BlockData bd = listBlocks[i];
                // The last kept record absorbs the remainder so all 100 slots are filled. Example:
                // 60 and 30 become 60 and 40, covering slots 0 to 59 and 60 to 99.
                if (i == (listBlocks.Count - 1) && (total_procent + bd.Proability) != 100)
                {
                    bd.Proability = 100 - total_procent;
                }
                for (int z = total_procent; z < (total_procent + bd.Proability); z++)
                {
                    // Every slot in a record's range points to the same BlockData, which is why
                    // ReturnNewBlockData copies it before use.
                    random_range[z] = bd;
                }
                total_procent += bd.Proability;
            }
        }
    }


    /// <summary>
    /// regular_block, gnome, bomb, ice, lava and tnt each map to a BLOCK_TYPE. unknown and any
    /// other number give UNKNOWN.
    /// </summary>
    private BlockData.BLOCK_TYPE ConvertReffilingType(ReffilingBlockInfo.TypeBlock type)
    {
        switch (type)
        {
            case ReffilingBlockInfo.TypeBlock.regular_block:
                return BlockData.BLOCK_TYPE.REGULAR;
            case ReffilingBlockInfo.TypeBlock.gnome:
                return BlockData.BLOCK_TYPE.GNOME;
            case ReffilingBlockInfo.TypeBlock.bomb:
                return BlockData.BLOCK_TYPE.BOMB_BLOCK;
            case ReffilingBlockInfo.TypeBlock.ice:
                return BlockData.BLOCK_TYPE.ICE_BLOCK;
            case ReffilingBlockInfo.TypeBlock.lava:
                return BlockData.BLOCK_TYPE.LAVA_BLOCK;
            case ReffilingBlockInfo.TypeBlock.tnt:
                return BlockData.BLOCK_TYPE.TNT;
        }
        return BlockData.BLOCK_TYPE.UNKNOWN;
    }

}
