using UnityEngine;

/// <summary>
/// Plays one dig sound per swing when the animation reaches a digging frame.
/// </summary>
public class GnomeAnimSound : MonoBehaviour {
	private tk2dAnimatedSprite animSprite;
    private bool MineActive = false;
    /// <summary>
    /// Shared by all instances, so several miners on the same frame play the sound only once
    /// between them.
    /// </summary>
    static bool soundActive = false;

	// Use this for initialization
	void Start () {
		animSprite = GetComponent<tk2dAnimatedSprite>();
	}
	
	// Update is called once per frame
	void Update () {
		if (animSprite == null) {
			return;
		}
		string spriteName = animSprite.CurrentSprite.name;
		if (spriteName == "gnom_work_0002") {
            if (soundActive)
            {
                return;
            }
            MineActive = true;
            soundActive = true;
            GameAudio.Play("dig 0" + Random.Range(1, 3));
		} else if (spriteName == "work_0016") {
            if (soundActive)
            {
                return;
            }
            MineActive = true;
            soundActive = true;
            GameAudio.Play("dig 0" + Random.Range(1, 3));
        } else if (MineActive) {
            MineActive = false;
            soundActive = false;
		}
	}

	// A miner removed on a digging frame frees the shared flag it set.
	void OnDestroy () {
		if (MineActive) {
			soundActive = false;
		}
	}
}
