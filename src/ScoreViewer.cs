/*
 * Shows a floating score over a block. ShowScoreInBlock instantiates a cached prefab beside the
 * block, Setup writes the number and shrinks scores of three or more digits, and Update fades the
 * text and destroys the object after timeFade plus one second.
 */
using UnityEngine;

public class ScoreViewer : MonoBehaviour
{

    /// <summary>
    /// Returns white whatever the block colour.
    /// </summary>
    public static Color ConvertBlockColorToColor(BlockData.BLOCK_COLOR colorBlock)
    {
        return Color.white;
    }

    static GameObject prefab = null;

    static GameObject GetPrefab()
    {
        // The prefab is loaded from Resources on first use and cached. If loading fails, the next
        // call tries again.
        if (prefab == null)
        {
            object preload_prefab = Resources.Load(
                "Prefabs/gameplay2/ScoreViewerPrefab");
            if (preload_prefab != null)
            {
                prefab = (GameObject)preload_prefab;
            }
        }
        return prefab;
    }

    /// <summary>
    /// Отображение текста в блоки.
    /// </summary>
    public static void ShowScoreInBlock(BaseBlock block, int score)
    {
        // Zero or negative scores show nothing, and a failed instantiation also returns quietly.
        if (score <= 0)
            return;

        GameObject obj = Instantiate(GetPrefab()) as GameObject;
        if (obj == null)
            return;

        obj.transform.parent = block.transform.parent;
        Vector3 pos = block.transform.localPosition;
        pos.z = -5f; // Просто так нужно. Чтоб не мешало зарывать
        obj.transform.localPosition = pos;

        obj.GetComponent<ScoreViewer>().Setup(score, ConvertBlockColorToColor(block.Data.color));
    }


    private tk2dTextMesh textScore;
    private float startAlpha;
    private float timerDel;
    private float timeFade = 0.3f;
    


    void Setup(int score, Color colorBlock)
    {
        textScore = GetComponent<tk2dTextMesh>();
        if (textScore != null)
        {
            textScore.text = score.ToString();
            if (textScore.text.Length > 2)
            {
                // Scores above 99 are scaled to 70% of their size so longer numbers take less
                // room.
                textScore.scale *= 0.7f;
            }
            textScore.Commit();
        }
        // The object lives for timeFade + 1, which is 1.3 seconds.
        timerDel = timeFade + 1;
    }


    void Update()
    {
        if (textScore != null)
        {
            // Each frame moves alpha a fraction deltaTime / timeFade of the way toward 0, giving
            // an exponential fade. At 60 fps about 5.6% of the remaining alpha goes each frame.
            float value = Mathf.Lerp(textScore.color.a, 0, Time.deltaTime / timeFade);
            Color color = textScore.color;
            color = textScore.color;
            color.a = value;
            textScore.color = color;
            textScore.ForceBuild();
        }

        timerDel -= Time.deltaTime;
        if (timerDel <= 0)
        {
            // A large timer keeps the destroy call from repeating in the frames before the object
            // is gone.
            timerDel = 10f;
            DestroyObject(this.gameObject);
        }

    }
}
