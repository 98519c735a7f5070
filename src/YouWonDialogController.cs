/*
 * Win dialog shown by SlotMachineController after a winning spin. Start draws the three combo
 * icons, shows only the nonzero rewards and lays them out, then disables the slot machine buttons.
 * winCombo must be assigned right after instantiation, before Start runs; if it is null, nothing
 * is set up, including the close button. Closing the dialog re-enables the buttons and destroys
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using Core.Helpers;
using Core.Render;

public class YouWonDialogController : MonoBehaviour {

    public ProfileData.SlotMachineWinCombo winCombo;

	// Use this for initialization
	void Start () {
        if (winCombo != null) {
            string iconReel1 = "icon" + string.Format("{0:00}", winCombo.combo[0]);
            transform.FindChild("icon1").GetComponent<tk2dSprite>().SetSprite(iconReel1);

            string iconReel2 = "icon" + string.Format("{0:00}", winCombo.combo[1]);
            transform.FindChild("icon2").GetComponent<tk2dSprite>().SetSprite(iconReel2);

            string iconReel3 = "icon" + string.Format("{0:00}", winCombo.combo[2]);
            transform.FindChild("icon3").GetComponent<tk2dSprite>().SetSprite(iconReel3);

            SetWinValues(winCombo.gems, winCombo.lives, winCombo.spins);

            Transform buttonClose = transform.FindChild("button_close");
            if (buttonClose) {
                buttonClose.GetComponent<tk2dButton>().ButtonPressedEvent += OnEventButtonPressed;
            }

            if (Camera.main.GetComponent<SlotMachineController>()) {
                Camera.main.GetComponent<SlotMachineController>().OnEnableButtons(false);
            }
        }
	}

    void SetWinValues(int gems, int lives, int spins) {
        // Row n-1 holds the x positions for n visible rewards, with one column per slot in the
        // order gems, lives, spins.
        float[,] pos = {
            { -56, 0, 0 },
            { -143, -18, 0 },
            { -218, -72, 72 }
        };

        List<string> objectInOrder = new List<string>();

        // A zero reward is hidden together with its children and left out of the layout.
        if (gems != 0) {
            GameObjectHelper.SetText(transform.FindChild("winGems/win_text"), gems.ToString());
            objectInOrder.Add("winGems");
        }
        else {
            RenderHelper.EnableRenderer(transform.FindChild("winGems"), false, true);
        }

        if (lives != 0) {
            GameObjectHelper.SetText(transform.FindChild("winLives/win_text"), lives.ToString());
            objectInOrder.Add("winLives");
        }
        else {
            RenderHelper.EnableRenderer(transform.FindChild("winLives"), false, true);
        }

        if (spins != 0) {
            GameObjectHelper.SetText(transform.FindChild("winSpins/win_text"), spins.ToString());
            objectInOrder.Add("winSpins");
        }
        else {
            RenderHelper.EnableRenderer(transform.FindChild("winSpins"), false, true);
        }

        for (int i = 0; i < objectInOrder.Count; i++) {
            Transform innerObj = transform.FindChild(objectInOrder[i]);
            if (innerObj != null) {
                Vector3 posLocal = innerObj.localPosition;

                // For example, with only gems and spins, count 2 selects row 1, so winGems moves
                // to -143 and winSpins to -18. With all three zero the list is empty and nothing
                // moves.
                posLocal.x = pos[objectInOrder.Count - 1, i];

                innerObj.localPosition = posLocal;
            }
        }
    }
	
    private void OnEventButtonPressed(tk2dButton btn) {
        if (btn.name == "button_close") {
            if (Camera.main.GetComponent<SlotMachineController>()) {
                Camera.main.GetComponent<SlotMachineController>().OnEnableButtons(true);
            }
            // Destroys the button's parent object, which is expected to be the dialog itself.
            DestroyObject(btn.transform.parent.gameObject);
        }
    }

	// Update is called once per frame
	void Update () {
	
	}
}
