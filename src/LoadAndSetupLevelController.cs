/*
 * Builds the playing field for the current level whenever the component is enabled. It loads the
 * level's XML, parses the settings and placed blocks into the GameProcessController, and fills
 * every other allowed cell with a random regular block. It then raises SetupCamComplead and asks
 * the state machine for its next state through SendMessage. The loader is public so the refill
 * component can parse its own records from the same XML, and events fired during building let
 * other components set up the rocket, the interface and line generation.
 */
using UnityEngine;

/// <summary>
/// Контролирует установку всех параметров для текущего уровня.
/// </summary>
public class LoadAndSetupLevelController : MonoBehaviour
{
    private GameObject gameField;
    [HideInInspector] public GameProcessController gpc;
    [HideInInspector] public LoaderOnXml loader = new LoaderOnXml();


    void Start()
    {
      
    }


    /// <summary>
    /// При включении загружает XML текущего уровня, создает данные уровня
    /// и переводит игру в следующее состояние.
    /// </summary>
    void OnEnable()
    {
        // Setup GPC
        gameField = GameObject.Find("GameField");
        gpc = gameField.GetComponent<GameProcessController>();

        Data.Instance.levelsData.currentTarget.Clear();
        Data.Instance.levelsData.targetParams.Clear();
        // currentLevel is zero-based while file names count from one and are padded to three
        // digits. Example: currentLevel 4 gives levels/level_005.
        int levelnum = Data.Instance.levelsData.currentLevel + 1;

        string string_id = "levels/level_" + string.Format("{0:000}", levelnum);
        string xmlFilename = THHelper.LoadXml(string_id, string_id, true);
        loader.Load(xmlFilename);
        CreateLevelData(loader);
        // The event hands this controller to its listeners. ReffilingGame uses it to reach gpc and
        // to parse refill records from loader.
        EventManager.CreateEvent("SetupCamComplead", this);
        SendMessage("NextState");
    }




    /// <summary>
    /// Создаем данные уровня вместе с загрузкой текстуры уровня по их 
    /// последующим названиям..
    /// </summary>
    private void CreateLevelData(LoaderOnXml xml)
    {
        LevelSettingsData[] lsds = xml.Parse<LevelSettingsData>();
        // Without settings the method returns early, so this call never assigns blocksData and
        // never raises CompleadGenMap.
        if(lsds.Length == 0)
        {
            Debug.Log("Cannot parsing level settings in file");
            return;
        }

        //Parsing information..
        gpc.lvlSettings = lsds[0];


        // Установка количества очков для открытия ракеты.
        if(gpc.lvlSettings.RocketScoreToActive != 0)
        {
            EventManager.CreateEvent("SetScoreToOpenRocket", gpc.lvlSettings.RocketScoreToActive);
        }


        gpc.GetManagerMission.Setup(gpc.lvlSettings);

        // Выполняем проверку флажка возраждения, с дефолтным режимом MAX
        if (gpc.lvlSettings.Refiling)
        {
            // A refilling level with no mode falls back to MAX. ReffilingGame checks for that
            // value when deciding whether to spawn gnomes up to the level's limit.
            if (gpc.lvlSettings.Reffiling_Mode == null || gpc.lvlSettings.Reffiling_Mode == string.Empty)
            {
                gpc.lvlSettings.Reffiling_Mode = "MAX";
            }
        }


        EventManager.CreateEvent("UpdateInterface", null);


        // Установка интерфейса
        GameObject interfaceGame = GameObject.Find("_Interface");
        if (interfaceGame != null)
        {
            interfaceGame.GetComponent<GameInterfaceController2>().Setup(gpc);
        }

        //Load texture level background
        bool isLoadDefaultTexture = gpc.lvlSettings.level_field_filename == string.Empty ||
                                    gpc.lvlSettings.level_field_filename == null;

        string texture_level = (isLoadDefaultTexture ? LevelsData.DEFAULT_LEVEL_FIELD_FILENAME : gpc.lvlSettings.level_field_filename);
        THHelper.LoadTextureAndCreateSprite(
            texture_level,
            GameObject.Find("level_field")
        );



        //Filling game field
        int maxW = gpc.lvlSettings.field_width;
        int maxH = gpc.lvlSettings.field_height;
        gpc.blocksData = new System.Collections.Generic.Dictionary<Position, BaseBlock>();


        // Blocks placed in the XML are keyed by position, and Dictionary.Add throws if two records
        // share a cell. NO_GENERATION records only mark cells that must stay empty and are not
        // added.
        BlockData[] blocks = xml.Parse<BlockData>();
        System.Collections.Generic.List<Position> invalidPosition = new System.Collections.Generic.List<Position>();

        foreach(BlockData bd in blocks)
        {
            Position position = new Position(bd.X, bd.Y);
            if(bd.type == BlockData.BLOCK_TYPE.NO_GENERATION)
            {
                invalidPosition.Add(position);
                continue;
            }
            gpc.blocksData.Add(position, BaseBlock.Create(gpc, bd));
        }

        // Fills every cell that is neither marked NO_GENERATION nor already holding a placed
        // block. Example: a 9 by 12 field with 3 placed blocks and 2 no-generation cells gets 103
        // random blocks.
        for(int y = 0; y < maxH; y++)
        {
            for(int x = 0; x < maxW; x++)
            {
                Position pos = new Position(x, y);
                if(invalidPosition.Contains(pos))
                    continue;

                BaseBlock existing = gpc.blocksData.ContainsKey(pos) ? gpc.blocksData[pos] : null;
                if(existing != null)
                {
                    if(existing.Data.type == BlockData.BLOCK_TYPE.NO_GENERATION)
                    {
                        Debug.Log("No Gen Destroy");
                        gpc.blocksData.Remove(pos);
                    }
                }
                else
                {
                    //create new object
                    BaseBlock block = GenerateObject(x, y);
                    Position p = new Position(x, y);

                    gpc.blocksData.Add(p, block);
                }
            }
        }

        // Генерация линии 
        EventManager.CreateEvent("CompleadGenMap", null);
    }
	
	
	
	

    /// <summary>
    /// Генерируем объект в случайном порядке, основываясь на настройках GenerationColor.
    /// </summary>
    private BaseBlock GenerateObject(int x, int y)
    {
        BlockData bd = new BlockData();
        bd.type = BlockData.BLOCK_TYPE.REGULAR;
        // The integer Random.Range excludes its upper bound, so each entry of GenerationColor is
        // equally likely. The list must hold at least one colour.
        bd.color = gpc.lvlSettings.GenerationColor[Random.Range(0, gpc.lvlSettings.GenerationColor.Count)];
        bd.X = x;
        bd.Y = y;

        return BaseBlock.Create(gpc, bd);
    }

}
