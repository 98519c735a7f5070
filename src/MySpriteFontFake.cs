using UnityEngine;

using SyveTor.FMWP.Core;

/// <summary>
/// Writes each character into preplaced children named sym1, sym2 and so on, plus their shadows;
/// characters with no child are dropped.
/// </summary>
public class MySpriteFontFake : MonoBehaviour {
	
	private string _text;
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
		for(int i = 0; i < text.Length; i++){
			Transform symTransform = transform.FindChild("sym" + (i+1));
			if(symTransform != null){
				symTransform.GetComponent<tk2dTextMesh>().text = text[i].ToString();
				symTransform.GetComponent<tk2dTextMesh>().Commit();
			}
			
			//shadow:
			Transform symTransformShadow = transform.FindChild("sym" + (i+1) + "_shadow");
			if(symTransformShadow != null){
				symTransformShadow.GetComponent<tk2dTextMesh>().text = text[i].ToString();
				symTransformShadow.GetComponent<tk2dTextMesh>().Commit();
			}
		}
		
		if(transform.FindChild("back_shadow_for_numbers")){
			string spriteName = "shadow_for_3numbers";
			if(text.Length > 3 ){
				spriteName = "shadow_for_4numbers";
			}
			transform.FindChild("back_shadow_for_numbers").GetComponent<tk2dSprite>().SetSprite(spriteName);
			
			// Scale and Translate build on what is already there, so repeated short values keep
			// moving the shadow right by 10.
			if(text.Length <= 2){
				transform.FindChild("back_shadow_for_numbers").localScale = new Vector3(0.7f, 1f, 1f);
				transform.FindChild("back_shadow_for_numbers").Translate(10f, 0f, 0f);
			}
		}
		
		if(transform.FindChild("back_shadow_for_numbers_white")){
			string spriteName = "shadow_for_3numbers_white";
			if(text.Length > 3 ){
				spriteName = "shadow_for_4numbers_white";
			}
			transform.FindChild("back_shadow_for_numbers_white").GetComponent<tk2dSprite>().SetSprite(spriteName);
			
			if(text.Length <= 2){
				transform.FindChild("back_shadow_for_numbers_white").localScale = new Vector3(0.7f, 1f, 1f);
				transform.FindChild("back_shadow_for_numbers_white").Translate(10f, 0f, 0f);
			}
		}
		
	}
}
