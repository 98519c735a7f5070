/*
 * Counts how often the game is left, incrementing and saving Data.Instance.enterToGameCounter each
 * time the app pauses or quits; DontDestroyOnLoad keeps the component alive across scene loads.
 */
using UnityEngine;

public class EnterToGameCounter : MonoBehaviour
{
    public EnterToGameCounter ()
    {
    }

    void Start ()
    {
        DontDestroyOnLoad (gameObject);
    }

    void Update ()
    {
    }

    void OnApplicationPause (bool pause)
    {
        if (pause == true)
        {
            Data.Instance.enterToGameCounter ++;
            Data.Instance.Save();
        }
    }

    void OnApplicationQuit ()
    {
        Data.Instance.enterToGameCounter ++;
        Data.Instance.Save();
    }
}
