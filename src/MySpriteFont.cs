/*
 * Builds a row of sprite glyphs from the text, one prefab instance per non-space character, placed
 * left to right by each glyph's measured width. Awake and every text assignment rebuild it from
 * scratch. When no prefab is set, it is loaded from Resources.
 */
using System.Collections.Generic;
using UnityEngine;

using SyveTor.FMWP.Core;

public class MySpriteFont : MonoBehaviour {

	[SerializeField] private GameObject fontPrefab;
	[SerializeField] public bool alignToCenter = true;
	[SerializeField] public float spaceWidth = 10f;
	[SerializeField] private float additionalOffset;

	[SerializeField] private string _text = string.Empty;
	[SerializeField] public string text{
		get { return _text; }
		set { _text = value; SetupText(); }
	}

	[SerializeField] public float scale = 1f;

	// Use this for initialization
	void Awake () {
		SetupText();
	}
	
	private void SetupText(){
		// DestroyImmediate empties the child list at once, so GetChild(0) reaches a new child on
		// each pass.
		for(int i = transform.childCount; i > 0; i--){
			DestroyImmediate(transform.GetChild(0).gameObject);
		}

		if(fontPrefab == null){
			fontPrefab = Resources.Load("Prefabs/fonts/number") as GameObject;
		}

		List<Transform> addedFontList = new List<Transform>();

		float curWidth = 0f;
		for(int i = 0; i < _text.Length; i++){
			string sym = _text.Substring(i, 1);
			if(sym == " "){
				curWidth += spaceWidth + additionalOffset;
				continue;
			}
			GameObject symGO = Instantiate(fontPrefab) as GameObject;
			if(symGO != null){
				symGO.transform.parent = transform;
				symGO.transform.localPosition = new Vector3(0f, 0f, 0f);
				symGO.transform.localScale = new Vector3(scale, scale, 1f);

				symGO.GetComponent<tk2dSprite>().SetSprite(sym);

				float charWidth = symGO.GetComponent<tk2dSprite>().GetBounds().size.x;

				// Each glyph is centered: half its width and half the offset before it is moved,
				// the other halves after. Example: widths of 20 with offset 4 put the first center
				// at 12 and end at 24. A negative offset is skipped for glyphs narrower than twice
				// its size.
				curWidth += charWidth / 2f;
				if(additionalOffset < 0 && charWidth < Mathf.Abs(additionalOffset * 2f)){
					
				} else {
					curWidth += additionalOffset / 2f;
				}
				
				symGO.transform.Translate(curWidth, 0f, 0f);
				
				curWidth += charWidth / 2f;
				if(additionalOffset < 0 && charWidth < Mathf.Abs(additionalOffset * 2f)){
					
				} else {
					curWidth += additionalOffset / 2f;
				}

				symGO.name = "num"+i+"_" + sym;

				addedFontList.Add(symGO.transform);
			}
		}
		
		// curWidth includes spaces, so trailing spaces also move the row left when centering.
		if(alignToCenter){
			foreach(Transform t in addedFontList){
				t.Translate(-curWidth/2f, 0f, 0f);
			}
		}
	}
}
