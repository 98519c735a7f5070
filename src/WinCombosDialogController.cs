/*
 * Pay-table dialog. Start adds one line below itself for each profile win combo, stacked downward,
 * and disables the slot machine buttons while the dialog is open. The close button re-enables
 * those buttons and destroys the dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;

public class WinCombosDialogController : MonoBehaviour {

	// Use this for initialization
	void Start () {
        GameAudio.Play("popup");
		List<ProfileData.SlotMachineWinCombo> combos = Data.Instance.profileData.winCombos;


		for(int i = 0; i < combos.Count; i++) {
			ProfileData.SlotMachineWinCombo currentCombo = combos[i];
			GameObject comboWinLine = Instantiate(Resources.Load("Prefabs/slot_machine/winCombosLine")) as GameObject;

            if (comboWinLine != null) {
                comboWinLine.transform.parent = transform;
                comboWinLine.GetComponent<SlotWinComboLineController>().SetCombo(currentCombo);
                Vector3 pos = comboWinLine.transform.localPosition;
                pos.x = -30;
                // Lines sit 101.2 units apart starting at y 190, so the third line lands at 190 -
                // 2*101.2 = -12.4.
                pos.y = 190 - i * 101.2f;
                pos.z = -10;
                comboWinLine.transform.localPosition = pos;
            }
		}

        // Acts only when the main camera carries a SlotMachineController.
        if (Camera.main.GetComponent<SlotMachineController>()) {
            Camera.main.GetComponent<SlotMachineController>().OnEnableButtons(false);
        }

		transform.FindChild("button_close").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
	}

    void HandleButtonPressedEvent (tk2dButton source)
    {
        GameAudio.Play("SmallButtonClick");
        if (Camera.main.GetComponent<SlotMachineController>()) {
            Camera.main.GetComponent<SlotMachineController>().OnEnableButtons(true);
        }

		Destroy(gameObject);
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
