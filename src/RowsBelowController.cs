/*
 * Shows the rows-below count from each ChangeGameLevel event and reveals the rowsBelowPanel on
 * first use. When the count reaches 0 it destroys the panel and its own object, and OnDestroy then
 * removes the listener.
 */
using UnityEngine;

public class RowsBelowController : MonoBehaviour {
    GameObject rowsBelowBackPanel;
    tk2dTextMesh _text;
	void Start () {
        _text = GetComponent<tk2dTextMesh>();
        EventManager.ListenEvent("ChangeGameLevel", OnChangeLevel);
	}

    void OnChangeLevel(object obj)
    {
        int currentLevel = (int)obj;
        if (_text == null)
        {
            return;
        }
		_text.text = "Rows Below: " + currentLevel;
		_text.ForceBuild();

        // The panel is looked up only while it is unresolved, so its renderer is enabled once.
        if (rowsBelowBackPanel == null)
        {
            rowsBelowBackPanel = GameObject.Find("rowsBelowPanel");
            if (rowsBelowBackPanel != null)
            {
                rowsBelowBackPanel.renderer.enabled = true;
            }
        }
        
		if (currentLevel == 0) {
            if (rowsBelowBackPanel != null)
            {
                DestroyObject(rowsBelowBackPanel);
                rowsBelowBackPanel = null;
            }
            DestroyObject(gameObject);
		}
    }

    void OnDestroy()
    {
        EventManager.UnlistenEvent("ChangeGameLevel", OnChangeLevel);
    }

}
