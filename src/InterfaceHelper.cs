using UnityEngine;

/// <summary>
/// Provides unified methods for easy access to interface elements
/// 
/// Unified methods for use in different scenes
/// </summary>
public class InterfaceHelper 
{
	private static string ELEMENTS_PATH = "Prefabs/interface_elements/";
	
    /// <summary>
    /// Member names are used as prefab names under ELEMENTS_PATH and as scene object names, so
    /// renaming one breaks the lookup.
    /// </summary>
    public enum InterfaceElementType
    {
        topPanel,
		storeWindow,
        GetMoreLiveWindow,
        GamePauseWindow,
		LevelCompleteWindow,
		LevelFailedWindow
    }
    
    /// <summary>
    /// Show message window
    /// </summary>
    /// <param name="title">Title text of message window</param>
    /// <param name="text">Text of message window</param>
    /// <param name="okBtnText">Text of the OK button</param>
    /// <param name="closeBtnText">Text of the Close button; null hides the Close button</param>
    public static Transform ShowMessage(string title, string text, string okBtnText, string closeBtnText)
    {
        GameObject prefab = Resources.Load(ELEMENTS_PATH + "MessageWindow") as GameObject;

        if (prefab == null)
        {
            return null;
        }

        Transform holder = prefab.transform;

        holder = Object.Instantiate(holder) as Transform;

        Transform titleText = holder.Find("title");

        if (titleText != null)
        {
            tk2dTextMesh tm = titleText.GetComponent<tk2dTextMesh>();

            if (tm != null)
            {
                tm.text = title;
                tm.ForceBuild();
            }
        }

        Transform messageText = holder.Find("text");

        if (messageText != null)
        {
            tk2dTextMesh tm = messageText.GetComponent<tk2dTextMesh>();

            if (tm != null)
            {
                tm.text = text;
                tm.ForceBuild();
            }
        }
		
		Transform okButton = holder.Find("okButton");
		
		if (okButton != null)
		{			
			Transform okText = okButton.Find("btnText");
			
			// The OK label is only set when an OK text is given; with okBtnText null the
			// prefab's own OK label stays.
			if (okText != null && okBtnText != null)
			{
                tk2dTextMesh tm = okText.GetComponent<tk2dTextMesh>();
	
				if (tm != null)
				{
                	tm.text = okBtnText;
                	tm.ForceBuild();
				}
			}
            
            // With no Close button the OK button is moved to world x = 0, centring it.
            if (closeBtnText == null)
            {
                Vector3 pos = okButton.position;
                pos.x = 0;
                okButton.position = pos;
            }
		}
        
        Transform closeButton = holder.Find("closeButton");
        
        if (closeButton != null)
		{
            if (closeBtnText == null)
            {
                closeButton.gameObject.SetActive(false);
            }
            else
            {
                Transform closeText = closeButton.Find("btnText");
            
                if (closeText != null)
    			{
                    tk2dTextMesh tm = closeText.GetComponent<tk2dTextMesh>();
    
    				if (tm != null)
    				{
                    	tm.text = closeBtnText;
                    	tm.ForceBuild();
    				}
    			}
            }
		}

        return holder;
    }
	
	/// <summary>
    /// Show Interface Element By Name
    /// </summary>    
    public static Transform ShowInterfaceElement(InterfaceElementType type)
    {
		string name =type.ToString(); 
		
		if(GameObject.Find(name) != null){
			return GameObject.Find(name).transform;
		}
		
		GameObject prefab = Resources.Load(ELEMENTS_PATH + name) as GameObject;

        if (prefab == null)
        {
            return null;
        }

		Transform elem = prefab.transform;

        elem = Object.Instantiate(elem) as Transform;
		
		// Renamed from the "(Clone)" default so that GameObject.Find by type name finds it later.
		elem.name = name;

        return elem;
    }
	
	public static void CloseInterfaceElement(InterfaceElementType type)
    {
		string name =type.ToString();
		
		GameObject go = GameObject.Find(name);
		
		if(go != null){
			Object.Destroy(go);
		}
    }
}
