/*
 * Static helpers that turn level and map data into game objects and values, with all members
 * static on a MonoBehaviour. Block ids read from level files map to block types through
 * GetBlockType, and GetControllerType maps those types to controller classes. Map XML, level XML,
 * textures and text are read from Application.persistentDataPath first, falling back to assets
 * bundled under Resources. ParseLastMap fills the shared Data.Instance.levelsData.map_data, which
 * FindActualBack loads on demand, and GetLevelStatesInString and SetLevelStates move level
 * progress between List<int[]> and a string. Other helpers parse server JSON answers, format
 * numbers and targets, toggle map UI input, search shop data and roll a local slot-machine result.
 */
using Core.Parsing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class THHelper : MonoBehaviour
{
    /// <summary>
    /// Maps block ids used in level data to block types; six colour ids share REGULAR. ParseColor
    /// and GetColorTNT recover the colour separately. Ids not listed here become BLOCK_TYPE.UNKNOWN
    /// in GetBlockType.
    /// </summary>
    private static readonly Dictionary<string, BlockData.BLOCK_TYPE> datatype = new Dictionary<string, BlockData.BLOCK_TYPE>
    {
        {
            "regular_block_red",
            BlockData.BLOCK_TYPE.REGULAR
        },
        {
            "regular_block_green",
            BlockData.BLOCK_TYPE.REGULAR
        },
        {
            "regular_block_yellow",
            BlockData.BLOCK_TYPE.REGULAR
        },
        {
            "regular_block_blue",
            BlockData.BLOCK_TYPE.REGULAR
        },
        {
            "regular_block_deep_blue",
            BlockData.BLOCK_TYPE.REGULAR
        },
        {
            "regular_block_pink",
            BlockData.BLOCK_TYPE.REGULAR
        },
        {
            "gnome",
            BlockData.BLOCK_TYPE.GNOME
        },
        {
            "no_generation",
            BlockData.BLOCK_TYPE.NO_GENERATION
        },
        {
            "no_generation2",
            BlockData.BLOCK_TYPE.NO_GENERATION2
        },
        {
            "wall_solid",
            BlockData.BLOCK_TYPE.FIXED_BLOCK
        },
        {
            "regular_block_glass",
            BlockData.BLOCK_TYPE.ICE_BLOCK
        },
        {
            "regular_block_lava",
            BlockData.BLOCK_TYPE.LAVA_BLOCK
        },
        {
            "block_wooden",
            BlockData.BLOCK_TYPE.WOODEN_PLANK
        },
        {
            "lock_key",
            BlockData.BLOCK_TYPE.KEY_BLOCk
        },
        {
            "bomb",
            BlockData.BLOCK_TYPE.BOMB_BLOCK
        },
        {
            "obstackle_granite",
            BlockData.BLOCK_TYPE.Obstackle_granite
        }
    };

    /// <summary>
    /// Controller class for each block type. RUNE_BLOCK and TNT appear here but no id in datatype
    /// maps to them, so GetBlockType never yields those two types.
    /// </summary>
    private static readonly Dictionary<BlockData.BLOCK_TYPE, Type> dataclass = new Dictionary<BlockData.BLOCK_TYPE, Type>
    {
        {
            BlockData.BLOCK_TYPE.REGULAR,
            typeof(ColorBlockController)
        },
        {
            BlockData.BLOCK_TYPE.GNOME,
            typeof(GnomeController)
        },
        {
            BlockData.BLOCK_TYPE.NO_GENERATION,
            typeof(NoGenerationController)
        },
        {
            BlockData.BLOCK_TYPE.NO_GENERATION2,
            typeof(NoGeneration2Controller)
        },
        {
            BlockData.BLOCK_TYPE.FIXED_BLOCK,
            typeof(FixedBlockController)
        },
        {
            BlockData.BLOCK_TYPE.ICE_BLOCK,
            typeof(IceController)
        },
        {
            BlockData.BLOCK_TYPE.LAVA_BLOCK,
            typeof(LavaController)
        },
        {
            BlockData.BLOCK_TYPE.WOODEN_PLANK,
            typeof(WoodPlankController)
        },
        {
            BlockData.BLOCK_TYPE.KEY_BLOCk,
            typeof(KeyControlller)
        },
        {
            BlockData.BLOCK_TYPE.RUNE_BLOCK,
            typeof(RuneController)
        },
        {
            BlockData.BLOCK_TYPE.BOMB_BLOCK,
            typeof(BombBlockController)
        },
        {
            BlockData.BLOCK_TYPE.TNT,
            typeof(TNTController)
        },
        {
            BlockData.BLOCK_TYPE.Obstackle_granite,
            typeof(GraniteController)
        }
    };

    /// <summary>
    /// TNT ids per colour, searched by value in GetColorTNT.
    /// </summary>
    private static Dictionary<BlockData.BLOCK_COLOR, string> block_color_tnt = new Dictionary<BlockData.BLOCK_COLOR, string>
    {
        {
            BlockData.BLOCK_COLOR.RED,
            "tnt_red"
        },
        {
            BlockData.BLOCK_COLOR.GREEN,
            "tnt_green"
        },
        {
            BlockData.BLOCK_COLOR.YELLOW,
            "tnt_yellow"
        },
        {
            BlockData.BLOCK_COLOR.BLUE,
            "tnt_blue"
        },
        {
            BlockData.BLOCK_COLOR.DEEP_BLUE,
            "tnt_deep_blue"
        },
        {
            BlockData.BLOCK_COLOR.PINK,
            "tnt_pink"
        }
    };

    private static Dictionary<string, int> az = null;

    /// <summary>
    /// Result of GenSpriteName: sprite_name is the full sprite name and sprite_add is the variant
    /// number on its own, unpadded; both stay empty for an unknown colour.
    /// </summary>
    public class InfoSprite
    {
        public string sprite_name = string.Empty;

        public string sprite_add = string.Empty;

        public InfoSprite()
        {
        }
    }

    /// <summary>
    /// Instantiates the NetworkInteraction prefab and attaches the component for the named
    /// interaction, returning that component. For an unrecognised name the first switch only logs
    /// an error, the prefab is still instantiated, and the second switch returns null.
    /// </summary>
    public static MonoBehaviour StartNetworkInteraction(string Interaction)
    {
        switch (Interaction)
        {
            case "FacebookConnect":
            case "StorePurchase":
            case "FacebookSendInvites":
                break;
            default:
                Debug.LogError("No such interaction: " + Interaction);
                break;
        }
        GameObject interaction = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/interface_elements/NetworkInteraction")) as GameObject;
        // When the main camera has a GuiCamera child, the prefab is placed one unit further along
        // z from it; otherwise it keeps the prefab's own position.
        if (Camera.main.transform.Find("GuiCamera"))
        {
            interaction.transform.position = Camera.main.transform.Find("GuiCamera").position + new Vector3(0f, 0f, 1f);
        }
        switch (Interaction)
        {
            case "FacebookConnect":
                // AddComponent then GetComponent returns the component just added, as long as the
                // prefab has no earlier component of that type.
                interaction.AddComponent<FacebookConnect>();
                return interaction.GetComponent<FacebookConnect>();
            case "FacebookSendInvites":
                interaction.AddComponent<FacebookSendInvites>();
                return interaction.GetComponent<FacebookSendInvites>();
            case "StorePurchase":
                interaction.AddComponent<StorePurchase>();
                return interaction.GetComponent<StorePurchase>();
            default:
                return null;
        }
    }

    /// <summary>
    /// Removes every dot and parses the rest as a number, so "1.2.3" becomes "123" and returns 123.
    /// If parsing fails, TryParse leaves 0, so the method returns 0.
    /// </summary>
    public static int GetIntBundleVersion(string sv)
    {
        Debug.Log("GetIntBundleVersion (string): " + sv);
        string text = string.Empty;
        foreach (char c in sv.ToCharArray())
        {
            if (c != '.')
            {
                text += c;
            }
        }
        float result = 0f;
        float.TryParse(text, out result);
        Debug.Log("GetIntBundleVersion (float): " + result);
        return (int)result;
    }

    /// <summary>
    /// GetComponentsInChildren also includes go itself, and by default it skips inactive children.
    /// Each button's BoxCollider is switched together with the button so disabled buttons stop
    /// taking touches.
    /// </summary>
    public static void SetEnableButtonSet(GameObject go, bool enable)
    {
        tk2dButton[] buttons = go.transform.GetComponentsInChildren<tk2dButton>();
        foreach (tk2dButton button in buttons)
        {
            button.enabled = enable;
            if (button.GetComponent<BoxCollider>() != null)
            {
                button.GetComponent<BoxCollider>().enabled = enable;
            }
        }
    }

    /// <summary>
    /// Same as the two-argument overload with onlyResponse false.
    /// </summary>
    public static List<Dictionary<string, object>> HttpAnswerToArray(string answer)
    {
        return HttpAnswerToArray(answer, false);
    }

    /// <summary>
    /// Flattens the "response" field of a JSON answer into a list of dictionaries. An answer
    /// beginning with "ERROR:" gives an empty list.
    /// </summary>
    public static List<Dictionary<string, object>> HttpAnswerToArray(string answer, bool onlyResponse)
    {
        List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
        if (answer.Length >= "ERROR:".Length && answer.Substring(0, "ERROR:".Length) == "ERROR:")
        {
            return list;
        }
        // The answer must parse to an object with a "response" key.
        Dictionary<string, object> answerDict = JSONParser.JSONToDict(answer);
        List<object> responseList = answerDict["response"] as List<object>;
        // Array form: each element is added as a dictionary; elements that are not objects are
        // added as null.
        if (responseList != null)
        {
            foreach (object item in responseList)
            {
                list.Add(item as Dictionary<string, object>);
            }
            return list;
        }
        Dictionary<string, object> responseDict = answerDict["response"] as Dictionary<string, object>;
        // onlyResponse adds the response object itself as the single item; it is null if response
        // was neither an array nor an object.
        if (onlyResponse)
        {
            list.Add(responseDict);
            return list;
        }
        // Object form with numbered keys: reads "0", "1", "2"... and stops at the first missing
        // key. For example {"0":{..},"1":{..},"3":{..}} yields two items.
        for (int index = 0; responseDict != null && responseDict.ContainsKey(index.ToString()); index++)
        {
            list.Add(responseDict[index.ToString()] as Dictionary<string, object>);
        }
        return list;
    }

    /// <summary>
    /// Collects the field image name of each listed level file as
    /// "&lt;level_field_filename&gt;.png". Names are taken from the first map_settings element,
    /// duplicates are dropped, and every value starts as false.
    /// </summary>
    public static Dictionary<string, bool> ParseFieldsFromLevels(List<string> lvls)
    {
        Dictionary<string, bool> filenames = new Dictionary<string, bool>();
        for (int i = 0; i < lvls.Count; i++)
        {
            string name = lvls[i];
            string fieldFilename = string.Empty;
            XmlTextReader xmlTextReader = new XmlTextReader(Application.persistentDataPath + Data.LEVELS_FOLDER + "/" + name);
            if (xmlTextReader != null)
            {
                // A null XmlResolver stops the reader from fetching external DTDs or entities.
                xmlTextReader.XmlResolver = null;
                while (xmlTextReader.Read())
                {
                    if (xmlTextReader.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    if (xmlTextReader.Name.Equals("map_settings"))
                    {
                        fieldFilename = xmlTextReader.GetAttribute("level_field_filename") + ".png";
                        break;
                    }
                }
                xmlTextReader.Close();
            }
            // A file with no map_settings element leaves the name empty and adds nothing.
            if (fieldFilename != string.Empty && !filenames.ContainsKey(fieldFilename))
            {
                filenames.Add(fieldFilename, false);
            }
        }
        return filenames;
    }

    /// <summary>
    /// Builds MapData from map.xml in persistent storage, or from the bundled "map" TextAsset when
    /// that file does not exist. If both are missing it returns an empty MapData after printing an
    /// error.
    /// </summary>
    public static LevelsData.MapData ParseLastMap()
    {
        LevelsData.MapData result = new LevelsData.MapData();
        XmlTextReader xmlTextReader = null;
        string path = Application.persistentDataPath + Data.MAPS_FOLDER + "/map.xml";
        if (File.Exists(path))
        {
            xmlTextReader = new XmlTextReader(path);
        }
        if (xmlTextReader == null)
        {
            // Substring(1) drops the first character of MAPS_FOLDER. That constant is appended
            // straight onto persistentDataPath above, so the first character is dropped before
            // forming the Resources path.
            TextAsset textAsset = Resources.Load(Data.MAPS_FOLDER.Substring(1) + "/map") as TextAsset;
            if (textAsset != null)
            {
                xmlTextReader = new XmlTextReader(new StringReader(textAsset.text));
            }
        }
        if (xmlTextReader == null)
        {
            MonoBehaviour.print("Error loading map data!!!");
            return result;
        }
        xmlTextReader.XmlResolver = null;
        while (xmlTextReader.Read())
        {
            if (xmlTextReader.NodeType != XmlNodeType.Element)
            {
                continue;
            }
            // A map_data element only sets the fog image, and only when fog_img is non-empty. The
            // name checks below then fail for it, so the loop continues.
            if (xmlTextReader.Name.Equals("map_data"))
            {
                string fogImage = xmlTextReader.GetAttribute("fog_img");
                if (fogImage != null && fogImage != string.Empty)
                {
                    result.fog_filename = fogImage;
                }
            }
            if (xmlTextReader.Name.Equals("backs"))
            {
                string moveRegion = xmlTextReader.GetAttribute("move_region");
                if (moveRegion != null && moveRegion != string.Empty)
                {
                    string[] values = moveRegion.Split(',');
                    // The four values go to x, width, y, height in that order. For example
                    // "10,500,20,800" gives Rect(x 10, y 20, width 500, height 800). Each value
                    // must be an integer, or int.Parse throws.
                    result.move_region = new Rect(int.Parse(values[0]), int.Parse(values[2]), int.Parse(values[1]), int.Parse(values[3]));
                }
                // Reads the children of backs; the first end-element node reached ends the loop.
                // After it, the reader sits on that end node, which fails the "levels" test below
                // and moves the outer loop on.
                while (xmlTextReader.Read())
                {
                    if (xmlTextReader.Name.Equals("back"))
                    {
                        LevelsData.MapData.Back back = new LevelsData.MapData.Back
                        {
                            map_back_filename = xmlTextReader.GetAttribute("image"),
                            x = float.Parse(xmlTextReader.GetAttribute("x")),
                            y = float.Parse(xmlTextReader.GetAttribute("y"))
                        };
                        result.backs.Add(back);
                    }
                    else if (xmlTextReader.NodeType == XmlNodeType.EndElement)
                    {
                        break;
                    }
                }
            }
            // Any element other than levels is skipped here, including backs after its children
            // have been read.
            if (!xmlTextReader.Name.Equals("levels"))
            {
                continue;
            }
            // Each locked_block becomes a LevelsBlock and collects the level elements inside it
            // until its end tag. The end tag of levels itself ends this loop.
            while (xmlTextReader.Read())
            {
                if (xmlTextReader.Name.Equals("locked_block"))
                {
                    LevelsData.MapData.LevelsBlock block = new LevelsData.MapData.LevelsBlock
                    {
                        unlock_stars = int.Parse(xmlTextReader.GetAttribute("unlock_stars").ToString()),
                        fog_x = float.Parse(xmlTextReader.GetAttribute("fog_x").ToString()),
                        fog_y = float.Parse(xmlTextReader.GetAttribute("fog_y").ToString()),
                        game_back_filename = xmlTextReader.GetAttribute("game_back")
                    };
                    // Level elements are expected to be empty, self-closing tags. Any end-element
                    // node, such as a level's own closing tag, ends this locked_block.
                    while (xmlTextReader.Read())
                    {
                        if (xmlTextReader.Name.Equals("level"))
                        {
                            LevelsData.MapData.LevelsBlock.LevelInfo level = new LevelsData.MapData.LevelsBlock.LevelInfo
                            {
                                index = int.Parse(xmlTextReader.GetAttribute("index").ToString()),
                                x = float.Parse(xmlTextReader.GetAttribute("x").ToString()),
                                y = float.Parse(xmlTextReader.GetAttribute("y").ToString())
                            };
                            block.levels.Add(level);
                        }
                        else if (xmlTextReader.NodeType == XmlNodeType.EndElement)
                        {
                            break;
                        }
                    }
                    result.level_blocks.Add(block);
                }
                else if (xmlTextReader.NodeType == XmlNodeType.EndElement)
                {
                    break;
                }
            }
        }
        xmlTextReader.Close();
        return result;
    }

    /// <summary>
    /// Builds the goal text shown for a level. For TARGET_SCORE with prms {5000} it gives "Target:
    /// 5000". For TARGET_BLOCKS_COUNT_OF_COLOR with {30, 2} it gives "Target: 30 color of "
    /// followed by the BoxColor name for value 2. An unmatched target leaves just "Target: ".
    /// </summary>
    public static string GetLevelTargetString(int target, int[] prms)
    {
        string text = "Target: ";
        if (target == LevelsData.TARGET_SCORE)
        {
            text += prms[0];
        }
        if (target == LevelsData.TARGET_BLOCKS_COUNT_OF_COLOR)
        {
            text += prms[0];
            BoxController.BoxColor color = (BoxController.BoxColor)prms[1];
            text = text + " color of " + color.ToString();
        }
        if (target == LevelsData.TARGET_BLOCKS_PERCENT)
        {
            text = text + prms[0] + "% collect";
        }
        if (target == LevelsData.TARGET_TREASURES_COUNT)
        {
            text = text + prms[0] + " treasures";
        }
        if (target == LevelsData.TARGET_GNOMES_COUNT)
        {
            text = text + prms[0] + " gnomes";
        }
        if (target == LevelsData.TARGET_ARTEFACTS_COUNT)
        {
            text = text + prms[0] + " artefacts";
        }
        if (target == LevelsData.TARGET_GNOMES_AND_ARTEFACTS_COUNT)
        {
            text = text + prms[0] + " gnomes and artefacts";
        }
        return text;
    }

    /// <summary>
    /// Returns the game background of the locked block that contains the level. The map is parsed
    /// on first use if no blocks are loaded.
    /// </summary>
    public static string FindActualBack(int curLevel)
    {
        if (Data.Instance.levelsData.map_data.level_blocks.Count == 0)
        {
            Data.Instance.levelsData.map_data = ParseLastMap();
        }
        List<LevelsData.MapData.LevelsBlock> level_blocks = Data.Instance.levelsData.map_data.level_blocks;
        for (int i = 0; i < level_blocks.Count; i++)
        {
            for (int j = 0; j < level_blocks[i].levels.Count; j++)
            {
                // curLevel is zero-based while map indices are one-based, so curLevel 0 matches
                // index 1. The first match wins, and no match gives an empty string.
                if (level_blocks[i].levels[j].index == curLevel + 1)
                {
                    return level_blocks[i].game_back_filename;
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Tries the file on disk first, then the Resources asset. With autoChangePaths both arguments
    /// are treated as names inside the maps folder; otherwise they are used as full paths.
    /// </summary>
    public static Texture2D LoadTexture(string filePath, string resourcePath, bool autoChangePaths)
    {
        Texture2D texture = null;
        if (autoChangePaths)
        {
            filePath = Application.persistentDataPath + Data.MAPS_FOLDER + "/" + filePath;
            resourcePath = Data.MAPS_FOLDER.Substring(1) + "/" + resourcePath;
        }
        texture = LoadFromFile(filePath);
        if (texture == null)
        {
            texture = (Resources.Load(resourcePath) as Texture2D);
        }
        return texture;
    }

    /// <summary>
    /// Reads the whole file into a texture; returns null if the file does not exist.
    /// </summary>
    public static Texture2D LoadFromFile(string filename)
    {
        Texture2D result = null;
        byte[] bytes = null;
        if (File.Exists(filename))
        {
            FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            if (fileStream != null)
            {
                BinaryReader binaryReader = new BinaryReader(fileStream);
                if (binaryReader != null)
                {
                    long length = new FileInfo(filename).Length;
                    bytes = binaryReader.ReadBytes((int)length);
                    binaryReader.Close();
                    // The initial 1024x2048 size is provisional: LoadImage resizes the texture to
                    // the decoded image's dimensions. The final argument requests linear colour
                    // space.
                    result = new Texture2D(1024, 2048, TextureFormat.RGBA32, false, true);
                    result.LoadImage(bytes);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the XML text from disk if present, else from the Resources asset, else an empty
    /// string. autoChangePaths turns filePath into
    /// "&lt;persistentDataPath&gt;/&lt;filePath&gt;.xml" but leaves resourcePath unchanged.
    /// </summary>
    public static string LoadXml(string filePath, string resourcePath, bool autoChangePaths)
    {
        if (autoChangePaths)
        {
            filePath = Application.persistentDataPath + "/" + filePath + ".xml";
        }
        if (File.Exists(filePath))
        {
            return File.ReadAllText(filePath);
        }
        TextAsset textAsset = Resources.Load(resourcePath) as TextAsset;
        if (textAsset != null)
        {
            return textAsset.text;
        }
        return string.Empty;
    }

    public static string NumberToNumberAndZpt(string n)
    {
        return NumberToNumberAndZpt(n, null);
    }

    /// <summary>
    /// Inserts a separator before every third character counted from the right. For example
    /// "1234567" gives "1,234,567", and with zpt_sym "." gives "1.234.567". The default separator
    /// is a comma.
    /// </summary>
    public static string NumberToNumberAndZpt(string n, string zpt_sym)
    {
        string text = string.Empty;
        int digitCount = 0;
        for (int i = n.Length - 1; i >= 0; i--)
        {
            if (digitCount > 0 && digitCount % 3 == 0)
            {
                text = ((zpt_sym != null) ? zpt_sym : ",") + text;
            }
            text = n.Substring(i, 1) + text;
            digitCount++;
        }
        return text;
    }

    /// <summary>
    /// Whole seconds from the reference date built below to now, both in local time. The result is
    /// truncated to int.
    /// </summary>
    public static int GetNowSeconds()
    {
        DateTime startOf2013 = new DateTime(2013, 1, 1);
        TimeSpan timeSpan = new TimeSpan(startOf2013.Ticks);
        return (int)(new TimeSpan(DateTime.Now.Ticks).TotalSeconds - timeSpan.TotalSeconds);
    }

    /// <summary>
    /// lvl is one-based, so level 1 reads levels[0][0]; any non-zero first value counts as opened.
    /// Values outside 1..Count give false without indexing.
    /// </summary>
    public static bool LevelOpened(int lvl)
    {
        if (lvl < 1 || lvl > Data.Instance.levelsData.levels.Count)
        {
            return false;
        }
        return Data.Instance.levelsData.levels[lvl - 1][0] != 0;
    }

    /// <summary>
    /// Turns input on or off for the map screen: camera drag, the top panel, four named buttons and
    /// every level button. GameObject.Find only sees active objects, so inactive ones are left as
    /// they are.
    /// </summary>
    public static void EnableMapControl(bool enable)
    {
        if (Camera.main.GetComponent(typeof(MapMoveController)) != null)
        {
            ((MapMoveController)Camera.main.GetComponent(typeof(MapMoveController))).SetEnable(enable);
        }
        if ((bool)GameObject.Find("topPanel"))
        {
            GameObject.Find("topPanel").GetComponent<TopPanelController>().Enable(enable);
        }
        if ((bool)GameObject.Find("buttonConfig"))
        {
            GameObject.Find("buttonConfig").GetComponent<tk2dButton>().enabled = enable;
        }
        if ((bool)GameObject.Find("buttonFacebook"))
        {
            GameObject.Find("buttonFacebook").GetComponent<tk2dButton>().enabled = enable;
        }
        if ((bool)GameObject.Find("buttonKey"))
        {
            GameObject.Find("buttonKey").GetComponent<tk2dButton>().enabled = enable;
        }
        if ((bool)GameObject.Find("buttonTref"))
        {
            GameObject.Find("buttonTref").GetComponent<tk2dButton>().enabled = enable;
        }
        GameObject map = GameObject.Find("map");
        if (map != null)
        {
            Transform levels = map.transform.Find("levels");
            if (levels != null)
            {
                // Every direct child of map/levels is expected to carry a tk2dButton.
                foreach (Transform item in levels)
                {
                    item.GetComponent<tk2dButton>().enabled = enable;
                }
            }
        }
    }

    /// <summary>
    /// Returns the colour whose name follows the 14-character "regular_block_" prefix. The array
    /// index is cast to BLOCK_COLOR, so the order here must match the enum's first six values. For
    /// example "regular_block_deep_blue" gives index 4. Ids without an exact colour name after the
    /// prefix give UNKNOWN.
    /// </summary>
    public static BlockData.BLOCK_COLOR ParseColor(string id)
    {
        string[] colorNames = new string[6]
        {
            "red",
            "green",
            "yellow",
            "blue",
            "deep_blue",
            "pink"
        };
        for (int i = 0; i < colorNames.Length; i++)
        {
            if (id.Length >= "regular_block_".Length + colorNames[i].Length && id.Substring("regular_block_".Length) == colorNames[i])
            {
                return (BlockData.BLOCK_COLOR)i;
            }
        }
        return BlockData.BLOCK_COLOR.UNKNOWN;
    }

    /// <summary>
    /// Same as passing dir -1, which picks a random variant.
    /// </summary>
    public static InfoSprite GenSpriteName(BlockData.BLOCK_COLOR clr)
    {
        return GenSpriteName(clr, -1);
    }

    /// <summary>
    /// Builds "&lt;jewel name&gt;_&lt;two-digit variant&gt;" for a colour index 0-5. With dir -1,
    /// Random.Range(1, 4) picks 1, 2 or 3, because the upper bound is exclusive for ints. For
    /// example, RED with dir 2 gives sprite_name "jewel_red_02" and sprite_add "2".
    /// </summary>
    public static InfoSprite GenSpriteName(BlockData.BLOCK_COLOR clr, int dir)
    {
        string[] spriteNames = new string[6]
        {
            "jewel_red",
            "jewel_green",
            "jewel_yellow",
            "jewel_cyan",
            "jewel_blue",
            "jewel_purple"
        };
        if (clr == BlockData.BLOCK_COLOR.UNKNOWN)
        {
            return new InfoSprite();
        }
        string text = spriteNames[(int)clr];
        int variant = (dir != -1) ? dir : UnityEngine.Random.Range(1, 4);
        text += "_";
        text += string.Format("{0:00}", variant);
        return new InfoSprite
        {
            sprite_name = text,
            sprite_add = variant.ToString()
        };
    }

    /// <summary>
    /// Reverse lookup in block_color_tnt by scanning its values; for example "tnt_pink" gives PINK,
    /// and an unlisted id gives UNKNOWN.
    /// </summary>
    public static BlockData.BLOCK_COLOR GetColorTNT(string id)
    {
        foreach (KeyValuePair<BlockData.BLOCK_COLOR, string> item in block_color_tnt)
        {
            if (item.Value == id)
            {
                return item.Key;
            }
        }
        return BlockData.BLOCK_COLOR.UNKNOWN;
    }

    /// <summary>
    /// Returns null for types with no entry in dataclass, such as UNKNOWN.
    /// </summary>
    public static Type GetControllerType(BlockData.BLOCK_TYPE blockType)
    {
        if (dataclass.ContainsKey(blockType))
        {
            return dataclass[blockType];
        }
        return null;
    }

    /// <summary>
    /// Exact, case-sensitive lookup; unlisted ids give UNKNOWN.
    /// </summary>
    public static BlockData.BLOCK_TYPE GetBlockType(string id)
    {
        if (datatype.ContainsKey(id))
        {
            return datatype[id];
        }
        return BlockData.BLOCK_TYPE.UNKNOWN;
    }

    /// <summary>
    /// Loads "&lt;stex&gt;.png" from the levels folder on disk, or from Resources, and attaches it
    /// as a child sprite named "image" at go's origin. Null or empty input, or a missing texture,
    /// does nothing.
    /// </summary>
    public static void LoadTextureAndCreateSprite(string stex, GameObject go)
    {
        if (stex == null || stex == string.Empty || go == null)
        {
            return;
        }
        string filePath = Application.persistentDataPath + Data.LEVELS_FOLDER + "/" + stex + ".png";
        string path = Data.LEVELS_FOLDER.Substring(1) + "/" + stex;
        Texture2D texture = THHelper.LoadTexture(filePath, path, false);
        // The sprite is built for an explicit 480x960 sprite-collection size with its anchor at
        // the texture centre, so it is centred on go.
        tk2dSpriteCollectionSize size = tk2dSpriteCollectionSize.Explicit(480f, 960f);
        if (texture != null)
        {
            Rect region = new Rect(0f, 0f, texture.width, texture.height);
            Vector2 anchor = new Vector2(region.width / 2f, region.height / 2f);
            GameObject sprite = tk2dSprite.CreateFromTexture(texture, size, region, anchor);
            sprite.name = "image";
            sprite.transform.parent = go.transform;
            sprite.transform.localPosition = new Vector3(0f, 0f, 0f);
            // Reparents the first active object named SpriteCollection under go.
            GameObject.Find("SpriteCollection").transform.parent = go.transform;
        }
    }

    /// <summary>
    /// Maps the -1 sentinel for no completed level to 0; otherwise returns lastMaxCompletedLevel
    /// unchanged.
    /// </summary>
    public static int GetLastUncompletedLevel()
    {
        if (Data.Instance.levelsData.lastMaxCompletedLevel == -1)
        {
            return 0;
        }
        return Data.Instance.levelsData.lastMaxCompletedLevel;
    }

    /// <summary>
    /// Encodes each level's int array as JSON and then the list of those strings as JSON.
    /// SetLevelStates reads the string back.
    /// </summary>
    public static string GetLevelStatesInString(List<int[]> lvls)
    {
        string result = string.Empty;
        List<string> list = new List<string>();
        for (int i = 0; i < lvls.Count; i++)
        {
            list.Add(JSONParser.ArrayIntToJSON(lvls[i]));
        }
        result = JSONParser.ListStringToJSON(list);
        return result;
    }

    /// <summary>
    /// Fills existing arrays in lvls from a string of nested arrays; an empty string changes
    /// nothing.
    /// </summary>
    public static void SetLevelStates(string lvlsInfo, List<int[]> lvls)
    {
        if (!(lvlsInfo != string.Empty))
        {
            return;
        }
        // Wrapping the input as a JSON string value and parsing it unescapes it. The outer
        // brackets are then removed, and the rest is split at each ']'.
        lvlsInfo = "{\"levels_data\":\"" + lvlsInfo + "\"}";
        Dictionary<string, object> dictionary = JSONParser.JSONToDict(lvlsInfo);
        string text = dictionary["levels_data"].ToString();
        text = text.Substring(1, text.Length - 2);
        string[] pieces = text.Split(']');
        // The last piece, after the final ']', is empty and skipped. Each piece fills lvls[i], so
        // lvls must hold at least pieceCount arrays.
        for (int pieceCount = pieces.Length - 1, i = 0; i < pieces.Length && i < pieceCount; i++)
        {
            // Drops the first character of each piece: the '[' of the first array, or the ','
            // before a later one. For example "[[1,3,0], [0,0,0]]" splits into "[1,3,0" and ",
            // [0,0,0"; the second becomes " [0,0,0", and the check below strips " [" to leave "0".
            // Each array in lvls must be at least as long as its list of values.
            string[] values = pieces[i].Substring(1, pieces[i].Length - 1).Split(',');
            if (values[0].Substring(0, 1) == "[")
            {
                values[0] = values[0].Substring(1, values[0].Length - 1);
            }
            else if (values[0].Length >= 2 && values[0].Substring(0, 2) == " [")
            {
                values[0] = values[0].Substring(2, values[0].Length - 2);
            }
            for (int j = 0; j < values.Length; j++)
            {
                lvls[i][j] = int.Parse(values[j]);
            }
        }
    }

    /// <summary>
    /// Picks the first "gems" entry whose amount covers need_gems, in list order, so with packs of
    /// 10, 50 and 100 and a need of 30 it returns the 50 pack. Its price comes from
    /// ProfileData.price_items_names by price_id. With no match, or null shopData, the outputs are
    /// empty, 0 and 0 and the result is false.
    /// </summary>
    public static bool GetOptimalGemsPacket(List<Dictionary<string, object>> shopData, int need_gems, out string price_id, out int gems, out float price)
    {
        if (shopData != null)
        {
            for (int i = 0; i < shopData.Count; i++)
            {
                string type = shopData[i]["type"].ToString();
                if (type != "gems")
                {
                    continue;
                }
                int amount = int.Parse(shopData[i]["amount"].ToString());
                if (amount >= need_gems)
                {
                    gems = amount;
                    price_id = shopData[i]["price_id"].ToString();
                    price = ProfileData.price_items_names[price_id];
                    return true;
                }
            }
        }
        price_id = string.Empty;
        gems = 0;
        price = 0f;
        return false;
    }

    /// <summary>
    /// Returns the first "deals" entry whose boost_type equals type, or null.
    /// </summary>
    public static Dictionary<string, object> GetBoostInfo(List<Dictionary<string, object>> shopData, BoostType type)
    {
        foreach (Dictionary<string, object> shopDatum in shopData)
        {
            string itemType = shopDatum["type"].ToString();
            if (!(itemType != "deals"))
            {
                // Unboxing with (int) requires the stored value to be a boxed int exactly.
                BoostType boostType = (BoostType)(int)shopDatum["boost_type"];
                if (boostType == type)
                {
                    return shopDatum;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Rolls a value from 0.000 to 100.000 in steps of 0.001. Each combo's chance is treated as the
    /// width of consecutive percentage bands. With chances 5 and 20, combo 0 wins for rolls in
    /// [0,5), combo 1 for [5,25), and any other roll returns an empty response array.
    /// </summary>
    public static string GenerateWinCombos(List<ProfileData.SlotMachineWinCombo> winCombos)
    {
        string result = "{\"response\":[]}";
        float roll = (float)UnityEngine.Random.Range(0, 100001) / 1000f;
        float lowerBound = 0f;
        for (int i = 0; i < winCombos.Count; i++)
        {
            if (roll >= lowerBound && roll < lowerBound + winCombos[i].chance)
            {
                // The winning combo is written in the {"response":...} shape that
                // HttpAnswerToArray reads. Every value is quoted as a string, and combo's elements
                // are joined with commas.
                result = "{\"response\":{\"id\":\"";
                result += winCombos[i].id;
                result += "\",\"combo\":\"";
                for (int j = 0; j < winCombos[i].combo.Length; j++)
                {
                    result += winCombos[i].combo[j];
                    if (j + 1 < winCombos[i].combo.Length)
                    {
                        result += ",";
                    }
                }
                result += "\",\"gems\":\"";
                result += winCombos[i].gems;
                result += "\",\"coins\":\"";
                result += winCombos[i].coins;
                result += "\",\"lives\":\"";
                result += winCombos[i].lives;
                result += "\",\"spins\":\"";
                result += winCombos[i].spins;
                result += "\"}}";
                break;
            }
            lowerBound += winCombos[i].chance;
        }
        return result;
    }

    /// <summary>
    /// Scans from the last level back and returns the zero-based index of the first one whose first
    /// value is exactly 1, unlike LevelOpened, which accepts any non-zero value. It returns 0 when
    /// none matches.
    /// </summary>
    public static int GetLastUnlockedLevel()
    {
        for (int level = Data.Instance.levelsData.levels.Count - 1; level >= 0; level--)
        {
            if (Data.Instance.levelsData.levels[level][0] == 1)
            {
                return level;
            }
        }
        return 0;
    }
}
