using UnityEngine;


/// <summary>
/// Выполняет плавную анимацию камеры вверх или вниз.
/// </summary>
public class GameCameraController : MonoBehaviour
{
    private GameProcessController GPC;
    private float startY;						  //Начальная позиция по оси Y
    private float endY;								//Конечная позиция по оси Y
    private float timer;
    private float moveCamValue;

    private int offset;
    private bool del;

    private void OnEnable()
    {

    }


    /// <summary>
    /// Entry point: stores the controller and decides whether and how far the camera should move
    /// down. Every path that does not start a flight sends CompleadMoveCam instead.
    /// </summary>
    public void OnMoveCam(GameProcessController gpc)
    {
        GPC = gpc;
        CheckMoveCam();
    }


    private void CheckMoveCam()
    {
        // Анимация камеры бесполезны на первом уровне
        if(GPC.CurrentLevel == 0)
        {
            SendMessage("CompleadMoveCam");
            return;
        }

        del = false;
        offset = 0;


        // Максимальный ряд, начиная с которого не надо смещать камеру вниз:
        // CurrentLevel - текущий уровень игры.
        // 9 - количество блоков по вертикали, полностью видимых на экране.
        // -1 - вычитаем 1, потому что индексы массива начинаются с нуля..

        int topRow = (GPC.CurrentLevel + GameProcessController.ScreenSizeHeight) - 1;
        // Clamp to the top row of the field. For example, on level 3 with a field height of 10 the
        // value would be 11, which becomes 9.
        if (topRow > GPC.lvlSettings.field_height - 1)
            topRow = GPC.lvlSettings.field_height - 1;

        // Проверяем существование блоков в горизонтальном ряду.
        // Если блоков не существует, то сдвигаем камеру еще ниже.
        while (true)
        {
            // Scan downward one row at a time from topRow, counting empty rows in offset until a row
            // holding a block is found.
            Vector2 coord = new Vector2(0, topRow - offset);


            // Stop at row 0 so the scan never reaches negative rows.
            if (coord.y <= 0
                || GPC.CurrentLevel == 0)
                break;

            // Проверка для того чтоб нельзя было двигать камер выше текущей точки
            if (coord.y < GPC.CurrentLevel)
                break;


            //Проверяем существуют ли блоки в горизонтальном ряду вообще.
            //Если на экране нет блоков, то опускаемся еще ниже.
            if (GPC.IsContainsBlockHorizontal((int)coord.y) == false)
                offset++;
            else
            {
                break;
            }
        }


        // Переменная true, если подпрыгиваем на один
        // уровень, если все блоки на экране были удалены изза
        // 5 комбинаций подряд без промежутка во времени 1 секунда
        if(offset == 0 && GPC.CurrentLevel > 0)
        {
            // If nothing was scrolled and the world has no blocks left, force a one-row move and
            // mark the blocks above the screen for removal.
            if(!GPC.CheckBlockDelInWorld())
            {
                del = true;
                offset = 1;
            }
        }

        // Блокируем возможность смещения в отрицательное значение
        int value = GPC.CurrentLevel - offset;
        // Clamp offset so CurrentLevel - offset never drops below 0. For example, level 1 with
        // offset 3 gives offset 1.
        if(value < 0)
            offset = GPC.CurrentLevel;


        // Nothing to move: report completion at once so the caller is not left waiting.
        if (offset == 0)
        {
            SendMessage("CompleadMoveCam");
            return;
        }

        // Стартуем флай камеру
        StartFlyCamera();
    }





    /// <summary>
    /// Запускаем плавное движение камеры.
    /// </summary>
    private void StartFlyCamera()
    {
        // Определяем начальную позицию и позицию, в которую нужно будет перейти.
        startY = GPC.CurrentLevel;
        // The flight runs in row units from the current level down to the target level, which is
        // clamped at 0.
        endY = GPC.CurrentLevel - offset;
        if (endY < 0)
            endY = 0;
        // A nonzero timer is the flag that makes Update animate. It relies on Time.time being
        // nonzero at this point.
        timer = Time.time;
        moveCamValue = 0;

        FirstFlyCameraController.flyNow = true;
        FirstFlyCameraController.curHeight = startY;
        FirstFlyCameraController.diffHeight = endY - startY;
    }



    /// <summary>
    /// Плавно перемещаем высоту камеры от начальной позиции к конечной.
    /// </summary>
    void Update()
    {
        if (timer != 0)
        {
            // The speed factor 4 means the flight lasts about 0.25 seconds whatever its distance.
            moveCamValue += Time.deltaTime * 4;
            float t = moveCamValue;



            // Clamp t and finish on the same frame, so the final interpolated height is exactly
            // endY.
            if (t > 1)
            {
                t = 1;
                moveCamValue = 1;
                timer = 0;
                FirstFlyCameraController.flyNow = false;
                FlyGameCamComplead();
            }
            
            // Уплавнянная высота камеры.
            float intpHeight = startY + (endY - startY) * t;


            // Only small per-frame steps are written to curHeight. A jump of 1 or more in one
            // frame is not applied.
            if(Mathf.Abs(intpHeight - FirstFlyCameraController.curHeight) < 1)
            {
                FirstFlyCameraController.curHeight = intpHeight;
            }

            Debug.Log("GameCameraController - FirstFlyCameraController.curHeight = " + intpHeight);
        }
    }



    /// <summary>
    /// Камера переместилась на нужный уровень.
    /// </summary>
    private void FlyGameCamComplead()
    {
        // Если поднялись по уровню вверх то нет ничего страшного если остались блоки где-то,
        // но при движении по уровню вниз недопустимо присутствие блоков за экраном.
        // Поэтому перед перемещением камеры вниз необходимо всегда удалять блоки
        // вплоть до последнего уровня.

        if (del)
        {
            bool release = false;
            // Rows from the new bottom level plus 9 (the visible rows) up to the top are
            // off-screen after the move, so their blocks are deleted.
            for(int y = GPC.CurrentLevel - offset + GameProcessController.ScreenSizeHeight; y < GPC.lvlSettings.field_height; y++)
            {
                for(int x = 0; x < GPC.lvlSettings.field_width; x++)
                {
                    BaseBlock block = GPC.GetBlock(x, y);
                    if(block != null)
                    {
                        // Play the sound only once, for the first block deleted, not for every
                        // block.
                        if(!release)
                        {
                            release = true;
                            GameAudio.Play("screen");
                        }
                        GPC.DelBlock(block, true);
                    }
                }
            }
        }


        // CurrentLevel is changed only after the flight, because the off-screen range above was
        // computed from the old value.
        GPC.CurrentLevel -= offset;
        if(GPC.CurrentLevel < 0)
            GPC.CurrentLevel = 0;

        // Удаляем лишние объекты, которые вышли за пределы экрана.
        // Таким образом, мы их возвращаем и скрываем.
        GPC.DestroyObjectInMap();
		
		
        // Устанавливаем позицию камеры точно 
        transform.position = new Vector3(
            transform.position.x,
            GPC.CurrentLevel * LevelsData.OFFSET_Y * this.gameObject.transform.localScale.x,
            transform.position.z);
			
			
		// Включаем управление движения блоков
		// вместе с последующей генерацией новых блоков.
		GetComponent<MovementController> ().CameraActivation = true;

        // Gameplay movement resumes only after the camera has been placed exactly.
        EventManager.CreateEvent("activemove", GPC);
    }

    /// <summary>
    /// Re-runs the check after a move, so a chain of empty rows can lead to further moves.
    /// </summary>
    private void Camera_CompleadMove()
    {
        CheckMoveCam();
    }
}
