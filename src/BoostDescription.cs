/*
 * Popup that describes a boost. Start fills the name and description text meshes and the icon
 * sprite from the public fields, finding each child object by name and skipping any that is
 * absent; both buttons share one handler. Exit just destroys the popup, while buy first adds one
 * to the linked boost's Count, if there is one, and then destroys it.
 */
using UnityEngine;

public class BoostDescription : MonoBehaviour {
    public BaseBoost boost = null;

    public string Name_Boost = string.Empty;
    public string Description_Boost = string.Empty;
    public string Sprite_Boost = string.Empty;
	// Use this for initialization
	void Start () {

        var exitButton = transform.Find("btn_exit");
        var buyButton = transform.Find("btn_buy");

        if (exitButton != null) {
            exitButton.GetComponent<tk2dButton>().ButtonPressedEvent += OnClickBtn;
        }
        if (buyButton != null) {
            buyButton.GetComponent<tk2dButton>().ButtonPressedEvent += OnClickBtn;
        }

        var image = transform.Find("icon");
        var text = transform.Find("Text_Description");
        var nameText = transform.Find("Text_name");

        if (text != null) {
            var tm = text.GetComponent<tk2dTextMesh>();
            tm.text = Description_Boost;
            // ForceBuild rebuilds the mesh so the new text shows at once.
            tm.ForceBuild();
        }
        if (nameText != null) {
            var tm = nameText.GetComponent<tk2dTextMesh>();
            tm.text = Name_Boost;
            tm.ForceBuild();
        }

        if (image != null) {
            image.GetComponent<tk2dSprite>().SetSprite(Sprite_Boost);
        }
	}

    void OnClickBtn(tk2dButton btn) {
        // Buttons are told apart by GameObject name, so these names must match the children looked
        // up in Start.
        if (btn.name == "btn_exit") {
            DestroyObject(gameObject);
        } else if (btn.name == "btn_buy") {
            if (boost != null) {
                boost.Count ++;
            }
            DestroyObject(gameObject);
        }
    }
}
