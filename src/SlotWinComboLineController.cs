/*
 * Fills one pay-table line from a win combo: the three reel sprites and the gem reward text.
 */
using UnityEngine;
using Core;
using Core.Helpers;

public class SlotWinComboLineController : MonoBehaviour {

    private int reel1 = -1, reel2 = -1, reel3 = -1;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}


    /// <summary>
    /// Combo entries become sprite names such as "icon03", and at least three entries are expected.
    /// The gem sum is formatted through THHelper.NumberToNumberAndZpt with "." as its argument.
    /// </summary>
    public void SetCombo(ProfileData.SlotMachineWinCombo winCombo) {
        int[] combo = winCombo.combo;
        int win_sum = winCombo.gems;
        string reel1_sprite = "icon" + string.Format("{0:00}", combo[0]);
        transform.FindChild("reel1").GetComponent<tk2dSprite>().SetSprite(reel1_sprite);

        string reel2_sprite = "icon" + string.Format("{0:00}", combo[1]);
        transform.FindChild("reel2").GetComponent<tk2dSprite>().SetSprite(reel2_sprite);

        string reel3_sprite = "icon" + string.Format("{0:00}", combo[2]);
        transform.FindChild("reel3").GetComponent<tk2dSprite>().SetSprite(reel3_sprite);

        string str_sum = THHelper.NumberToNumberAndZpt(win_sum.ToString(), ".");

        GameObjectHelper.SetText(transform.FindChild("win_sum"), str_sum);
	}
}
