/*
 * Fakes loading progress on a clipped sprite: every 0.3 to 0.4 seconds (0.2 the first time) it
 * adds a random whole 5 to 14 to progress until that reaches 80, and each frame eases the shown
 * value toward it and sets the clip width to that percent as a 0 to 1 fraction.
 */
using UnityEngine;

public class FakeLoading : MonoBehaviour {
    private const float ReloadTime = 0.2f;
    private float time = 0f;

    public float progress = 0f;

    private tk2dClippedSprite clipSprite;
    private bool compl;

    private float tempProgress;
    public float smothSpeed = 10f;

    void Start() {
        clipSprite = GetComponent<tk2dClippedSprite>();
        time = ReloadTime;
    }
    void Update() {
        time -= Time.deltaTime;
        if(time <= 0f && !compl) {
            progress += Random.Range(5, 15);
            time = ReloadTime + Random.Range(0.1f, ReloadTime);

            if(progress >= 80f)
                compl = true;
        }

        if(tempProgress != progress) {
            tempProgress = Mathf.Lerp(tempProgress, progress, smothSpeed * Time.deltaTime);
            // Snaps once within 3 points, so the lerp does not crawl toward the target forever.
            if(tempProgress >= progress - 3f)
                tempProgress = progress;

            SetProgress(tempProgress);
        }
    }
    public void SetProgress(float progress) {
        if(clipSprite == null) {
            return;
        }

        float percent = 0.01f * Mathf.Clamp(progress, 0f, 100f);

        Rect r = clipSprite.ClipRect;
        r.width = percent;

        clipSprite.ClipRect = r;
        clipSprite.ForceBuild();
    }
}
