/*
 * Places one news row 200 units lower per index step (index 3 sits at y -600, z -1) and fills its
 * title and text labels from the entry's title and text keys.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.Helpers;

public class NewsLineController : MonoBehaviour {

    public int index = 0;
    public Dictionary<string, object> newLine;

    void Start()
    {
        transform.localPosition = new Vector3(0, -index * 200, -1);

        if(newLine != null)
        {
            GameObjectHelper.SetText(transform.FindChild("title"), newLine["title"].ToString());
            GameObjectHelper.SetText(transform.FindChild("text"), newLine["text"].ToString());
        }
    }

    void Update()
    {
    }
}
