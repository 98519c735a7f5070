/*
 * Shows a number as a fixed row of digit sprites. Awake creates Max_Lenght sprites from the
 * prefab, and SetText then picks a "score_number_" sprite for each character.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using Core.Helpers;
using Core.Parsing;
using Core.Render;

public class TextController : MonoBehaviour {

    public GameObject prefab;
    public float offset_x = 30f;
    public float start_x = 10f;
    public int Max_Lenght = 6;

    private Dictionary<int, tk2dSprite> _numbers = new Dictionary<int, tk2dSprite>();
    
	// Use this for initialization
	void Awake () {
        if (prefab != null) {
            for (int i = Max_Lenght - 1; i >= 0; i--) {
                GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
                go.transform.parent = transform;
                // Index 0 is the rightmost sprite; with the defaults, x runs from 10 for index 0
                // to -140 for index 5.
                go.transform.localPosition = new Vector3(start_x + i * -offset_x, 0);
                go.transform.localRotation = Quaternion.identity;

                _numbers.Add(i, go.GetComponent<tk2dSprite>());
            }
        }
	}

    public void SetText(string text) {
        int len = text.Length;

        if (len > Max_Lenght) {
            len = Max_Lenght;
        }

        // Keeps the first Max_Lenght characters and reverses them, so index 0 gets the last
        // character. For example, "42" gives sprites 2,4,0,0,0,0, read left to right as 000042.
        // The prefab must be set before Awake, or SetText has no sprites to fill.
        char[] chars = text.ToCharArray(0, len);
        System.Array.Reverse(chars);

	    for (int i = 0; i < Max_Lenght; i++) {
            char value = '0';
            if (i < len) {
                value = chars[i];
            }
            _numbers[i].SetSprite("score_number_" + value);
            _numbers[i].name = "Index: " + i + " Value: " + value;
        }
    }


    private void SetNumber(tk2dSprite sprite) {

    }
}
