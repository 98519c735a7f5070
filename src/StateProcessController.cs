using UnityEngine;

/// <summary>
/// Контролирует состояния игры.
/// Кратко поясняя - запуск первоначальных событий
/// ДО старта GameProcessController.
/// </summary>
public class StateProcessController : MonoBehaviour
{
    /// <summary>
    /// Состояния контролятора.
    /// </summary>
    public enum GAME_STATE
    {
        // UNKNOWN - игра запускает с этого состояния.
        UNKNOWN = -1,


        // Первая анимация - плавное сползание всех блоков наверх
        // с помощью движения камеры вверх. См. код.
        LOAD_AND_SETUP_LEVEL,

        // Показ первого диалогового окна очень похожее с заставкой
        // и описанием uпозиция камеры находится сверху
        SHOW_FIRST_DIALOG,

        // После начала игры плавная анимация блоков вниз
        // особенность заключается в том что камера находится сверху
        FIRST_FLY_CAMERA,


        // Начало игрового процесса с использованием камеры снизу
        GAME_PROCESS,

        // Показ результата.
        SHOW_RESULT,
    }


    /// <summary>
    /// Текущее состояния
    /// </summary>
    private GAME_STATE state = GAME_STATE.UNKNOWN;



    void Start()
    {
        // Сразу после запуска сцены выполняем следующее состояние.
        NextState();
    }



    /// <summary>
    /// Runs the states in a fixed order, each one enabling its component. SHOW_FIRST_DIALOG and
    /// SHOW_RESULT are never entered here.
    /// </summary>
    private void NextState()
    {
        if (state == GAME_STATE.UNKNOWN)
        {
            state = GAME_STATE.LOAD_AND_SETUP_LEVEL;
            GetComponent<LoadAndSetupLevelController>().enabled = true;
        }
        else if (state == GAME_STATE.LOAD_AND_SETUP_LEVEL)
        {
            // LoadAndSetupLevelController calls this from OnEnable, so its own work finishes
            // before it is disabled.
            GetComponent<LoadAndSetupLevelController>().enabled = false;
            state = GAME_STATE.FIRST_FLY_CAMERA;
            GetComponent<FirstFlyCameraController>().enabled = true;
        }
        else if (state == GAME_STATE.FIRST_FLY_CAMERA)
        {
            GetComponent<FirstFlyCameraController>().enabled = false;
            state = GAME_STATE.GAME_PROCESS;
            GetComponent<GameProcessController>().enabled = true;
        }
    }
}
