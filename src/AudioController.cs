/*
 * Keeps one music player alive across scene loads, playing a menu or a game clip. Start removes
 * rival players; OnLevelWasLoaded marks the player that no longer fits the new scene for a faster
 * fade-out; Update moves the volume toward a target each frame and destroys a marked player once
 * it is nearly silent.
 */
using UnityEngine;

public class AudioController : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance. It is set while a menu player runs and cleared on entering the
    /// game level, so a second menu player removes itself instead.
    /// </summary>
    static bool ISMINE = false;
    public bool is_menu = false;
    float volume;
    public bool destoy = false;
    public float Speed_Smooth_Volume = 0.3f;
    static readonly string game_level = "level_new";
    public AudioClip menu_clip;
    public AudioClip game_clip;
    bool last_en;

    void Start()
    {
        // Removes other tagged players so only the newest stays, unless menu music already plays:
        // then this menu player goes instead.
        GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("AudioController");
        foreach (GameObject go in gameObjects)
        {
            if (go != gameObject && !(is_menu && ISMINE))
            {
                DestroyObject(go);
            }
        }

        audio.volume = 0f;
        Application.DontDestroyOnLoad(gameObject);

        if (is_menu && !ISMINE)
        {
            ISMINE = true;
            Play(menu_clip, true);
        }
        else if (!is_menu)
        {
            Play(game_clip, true);
        }
        else if (ISMINE && is_menu)
        {
            Debug.Log("Del Sound: " + name);
            DestroyObject(gameObject);
        }
    }

    void OnLevelWasLoaded(int level)
    {
        if (Application.loadedLevelName == game_level && is_menu)
        {
            ISMINE = false;
            destoy = true;
            volume = 0f;
            // Raising 0.3 to 0.9 cuts a fade from full volume down to the 0.15 cutoff from about
            // 2.8 s to about 0.94 s.
            Speed_Smooth_Volume += 0.6f;
        }
        else if (Application.loadedLevelName != game_level && !is_menu)
        {
            volume = 0f;
            destoy = true;
            Speed_Smooth_Volume += 0.6f;
        }
    }

    void Update()
    {
        if (Data.Instance.music_enabled)
        {
            // On the first enabled frame, or after music is switched back on, the track restarts
            // its fade-in from zero.
            if (last_en == false)
            {
                audio.volume = 0f;
                volume = 1f;
                last_en = true;
            }
        }
        else
        {
            last_en = false;
            volume = 0f;
            audio.volume = 0f;
        }


        // While music is disabled no fade runs, so a marked player is not destroyed until music is
        // enabled again.
        if (!Data.Instance.music_enabled)
        {
            return;
        }
        else if (audio.volume < volume)
        {
            audio.volume += Speed_Smooth_Volume * Time.deltaTime;
            if (audio.volume > 1) audio.volume = 1;
        }
        else if (audio.volume > volume)
        {
            // Below 0.15 the fade ends at once: the clip stops and a marked player is destroyed.
            if (audio.volume < 0.15f && volume == 0f)
            {
                audio.volume = 0;
                audio.Stop();
                if (destoy == true)
                {
                    DestroyObject(gameObject);
                }

                return;
            }
            audio.volume -= Speed_Smooth_Volume * Time.deltaTime;
            if (audio.volume > 1) audio.volume = 1;
        }
    }

    void Play(AudioClip clip, bool loping)
    {
        audio.clip = clip;
        audio.loop = loping;
        volume = 1f;
        audio.Play();
    }
}
