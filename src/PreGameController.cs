/*
 * Pre-game overlay that closes after timer seconds or when its child btn is pressed. It sends
 * PreGameClose through its EventDispatcher and then destroys itself.
 */
using UnityEngine;

public class PreGameController : MonoBehaviour{
    /// <summary>
    /// Seconds left before the overlay closes on its own.
    /// </summary>
    public float timer = 3.0f; 


    // Use this for initialization
    void Start(){
        Transform btn = this.transform.Find("btn");
        if (btn != null){
            btn.GetComponent<tk2dButton>().ButtonPressedEvent += OnEventButtonPressed;
        }
    }

    void Update(){
        timer -= Time.deltaTime;
        if (timer < 0){
            Close();
        }
    }

    private void OnEventButtonPressed(tk2dButton btn){
        Close();
    }

    private void Close(){
        GetComponent<EventDispatcher>().SendEvent("PreGameClose", this.gameObject);
        Destroy(this.gameObject);
    }
}
