/*
 * Turns block and boost click events into OnRefreshInput events for the GameProcessController on
 * the same GameObject. On refilling levels, a block click is dropped unless the game state is
 * Complead. Each accepted block click sets clickActive to false, and Update sets it back to true
 * once 0.3 seconds have passed.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour {
    const float reloadTime = 0.3f;
    private GameProcessController GPC;

    private float timeLocketClick;
    private bool clickActive;

    void Start() {
        GPC = GetComponent<GameProcessController>();
        clickActive = true;
        EventManager.ListenEvent("OnClickBlock", OnClickBlock);
        EventManager.ListenEvent("OnClickBoost", OnClickBoost);
    }

    private void OnClickBoost(object obj) {
        EventManager.CreateEvent("OnRefreshInput", obj as BaseBoost);
    }

    private void OnClickBlock(object obj) {
        if (GPC == null) return;
        if (GPC.lvlSettings.Refiling && GPC.StateGame != GameProcessController.GameState.Complead) return;

        EventManager.CreateEvent("OnRefreshInput", obj as BaseBlock);
        timeLocketClick = reloadTime;
        clickActive = false;
    }

    void Update() {
        if (!clickActive) {
            timeLocketClick -= Time.deltaTime;
            if (timeLocketClick <= 0) clickActive = true;
        }
    }
}
