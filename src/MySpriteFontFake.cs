/*
 * Writes the text one character per existing child named sym1, sym2 and so on, plus their
 * "_shadow" twins, and never creates children, so characters without a matching child are not
 * shown. It then chooses a 3 or 4 number backing shadow sprite by length. shortShadow records
 * whether the shadows are currently narrowed, so the scale and shift run only when that state
 * changes.
 */
using UnityEngine;

using SyveTor.FMWP.Core;

public class MySpriteFontFake : MonoBehaviour {
	
	private string _text;
	private bool shortShadow = false;
	[SerializeField]
	public string text{
		get { return _text; }
		set { _text = value; UpdateText();}
	}
	
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	private void UpdateText(){
		
		// A null text throws here, because the setter calls this at once.
		// Children past the text's end are emptied.
		for(int i = 0; i < text.Length || transform.FindChild("sym" + (i+1)) != null; i++){
			string sym = i < text.Length ? text[i].ToString() : "";
			Transform symTransform = transform.FindChild("sym" + (i+1));
			if(symTransform != null){
				symTransform.GetComponent<tk2dTextMesh>().text = sym;
				symTransform.GetComponent<tk2dTextMesh>().Commit();
			}
			
			//shadow:
			Transform symTransformShadow = transform.FindChild("sym" + (i+1) + "_shadow");
			if(symTransformShadow != null){
				symTransformShadow.GetComponent<tk2dTextMesh>().text = sym;
				symTransformShadow.GetComponent<tk2dTextMesh>().Commit();
			}
		}
		
		// Texts of up to 3 characters use the 3-number sprite, and longer ones use the 4-number
		// sprite.
		if(transform.FindChild("back_shadow_for_numbers")){
			string spriteName = "shadow_for_3numbers";
			if(text.Length > 3 ){
				spriteName = "shadow_for_4numbers";
			}
			transform.FindChild("back_shadow_for_numbers").GetComponent<tk2dSprite>().SetSprite(spriteName);
			
			// Short values narrow the shadow and move it right by 10 once; longer ones undo that.
			if((text.Length <= 2) != shortShadow){
				transform.FindChild("back_shadow_for_numbers").localScale = new Vector3(shortShadow ? 1f : 0.7f, 1f, 1f);
				transform.FindChild("back_shadow_for_numbers").Translate(shortShadow ? -10f : 10f, 0f, 0f);
			}
		}
		
		if(transform.FindChild("back_shadow_for_numbers_white")){
			string spriteName = "shadow_for_3numbers_white";
			if(text.Length > 3 ){
				spriteName = "shadow_for_4numbers_white";
			}
			transform.FindChild("back_shadow_for_numbers_white").GetComponent<tk2dSprite>().SetSprite(spriteName);
			
			if((text.Length <= 2) != shortShadow){
				transform.FindChild("back_shadow_for_numbers_white").localScale = new Vector3(shortShadow ? 1f : 0.7f, 1f, 1f);
				transform.FindChild("back_shadow_for_numbers_white").Translate(shortShadow ? -10f : 10f, 0f, 0f);
			}
		}
		// Updated only after both shadows are handled, so each compares against the same earlier
		// state. Example: "5" and then "123" first narrows to 0.7 and moves +10, then restores 1
		// and moves -10.
		shortShadow = text.Length <= 2;
		
	}
}
