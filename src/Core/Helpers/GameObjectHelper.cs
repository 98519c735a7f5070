/*
 * Writes a string into the first text component found on a game object, trying tk2dTextMesh, then
 * MySpriteFont, then MySpriteFontFake. A null target or null text does nothing.
 */
using UnityEngine;

namespace Core.Helpers
{
	public class GameObjectHelper
	{
		public static void SetText (Transform tr, string text)
		{
			if (tr == null || text == null) {
				return;
			}
			
			SetText (tr.gameObject, text);
		}
		
		public static void SetText (GameObject go, string text)
		{
			if (go == null || text == null) {
				return;
			}			
			if (go.GetComponent<tk2dTextMesh> () != null) {
				go.GetComponent<tk2dTextMesh> ().text = text;
				// Only the tk2dTextMesh gets Commit after the assignment.
				go.GetComponent<tk2dTextMesh> ().Commit ();
			} else if (go.GetComponent<MySpriteFont> () != null) {
				go.GetComponent<MySpriteFont> ().text = text;
			} else if (go.GetComponent<MySpriteFontFake> () != null) {
				go.GetComponent<MySpriteFontFake> ().text = text;
			}
		}		
	}
}
