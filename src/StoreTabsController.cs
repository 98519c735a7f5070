/*
 * Runs a tabbed store: tab buttons choose which child of "Items" is visible, and the active tab is
 * filled with item prefabs built from shop rows grouped by type. Start wires the buttons, hides
 * every tab, starts touch controls and requests the shop. eventGetShop groups the answer and
 * selects the default tab. Pressing ScrollArea toggles FingerPressed; while it is on, drag moves
 * scroll the list through OnControlMessage_Move, clamped by AdjustPos and clipped to CropArea by
 * Crop.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Core.Controls;
using Core;
using Core.Parsing;

public class StoreTabsController : MonoBehaviour 
{
    /// <summary>
    /// Name shared by a child of "Buttons" and a child of "Items".
    /// </summary>
    private string ActiveTab;
    /// <summary>
    /// World-space rect 600 wide and 710 tall; with this transform at (0,0) it spans x -300 to 300
    /// and y -365 to 345.
    /// </summary>
    private Rect CropArea;
    private Transform ScrollList;
    private Vector3 ListInitialPosition;
    private ControlsController controls;
    private bool FingerPressed;
    /// <summary>
    /// Items of the active tab in creation order, so First is the top item and Last the bottom one,
    /// as AdjustPos expects.
    /// </summary>
    private List<Transform> Children = new List<Transform>();
    /// <summary>
    /// Keyed by each row's type string; SelectTab looks up the lowercased tab name, so tab "Gems"
    /// reads key "gems".
    /// </summary>
    private Dictionary<string, List<Dictionary<string, object>>> dictItems = new Dictionary<string, List<Dictionary<string, object>>>();

    /// <summary>
    /// null selects "Gems" once the shop arrives.
    /// </summary>
    public string DefaultTab = null;

	// Use this for initialization
	void Start() 
    {
        GameAudio.Play("OpenMarket");
        foreach (Transform button in this.transform.Find("Buttons"))
        {
            button.GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
            // A button named "Gems" gets "gems_inact" here and "gems_act" when selected.
            button.GetComponent<tk2dSprite>().SetSprite((button.name + "_inact").ToLower());
        }
        foreach (Transform tab in this.transform.Find("Items"))
        {
            tab.gameObject.SetActive(false);
        }
        
        controls = new ControlsController(Control.CONTROL_TOUCH);
        controls.AddListener(this.gameObject);   

        transform.Find("ScrollArea").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
        CropArea = new Rect(transform.position.x - 300, transform.position.y - 365, 600, 710);

        var param = new Dictionary<string, string>();

        // The answer arrives later in eventGetShop; no tab is selected until then.
        GetComponent<HTTPRequest>().Request("getShop", param, eventGetShop);	
	}

    private void eventGetShop(string answer)
    {
        var shop = THHelper.HttpAnswerToArray(answer);
        // The deals rows get their boost type and map price as the map's own rows do.
        (FindObjectOfType(typeof(InitBoostTypes)) as InitBoostTypes).Init(shop);
        for (int i = 0; i < shop.Count; i++)
        {
            if (!dictItems.ContainsKey(shop[i]["type"].ToString()))
            {
                dictItems[shop[i]["type"].ToString()] = new List<Dictionary<string, object>>();
            }
            dictItems[shop[i]["type"].ToString()].Add(shop[i]);
        }
        if (DefaultTab == null)
        {
            SelectTab ("Gems");
        }
        else
        {
            SelectTab(DefaultTab);
        }
    }


    private void Update()
    {
        if (controls != null)
            controls.Update();
    }

    private void HandleButtonPressedEvent(tk2dButton source)
    {
        if (source.name != "ScrollArea")
        {
            SelectTab(source.name);    
        }
        else
        {
            // Toggles on each event, so scrolling switches on and off with alternating events.
            FingerPressed = !FingerPressed;
        }
    }

	/// <summary>
	/// A non-empty result counts as a purchase and is logged with a sound; an empty array is logged
	/// as a failure.
	/// </summary>
	public void HandlePurchaseEvent (KeyValuePair<string, int>[] result)
	{
        if (result.Length != 0)
		{
            GameAudio.Play("EndBuyClick");
			Debug.Log ("Purchase arrived");
            foreach (KeyValuePair<string, int> kvp in result)
			{
				Debug.Log (kvp.Key + " x " + kvp.Value);
			}
		}
		else 
		{
			Debug.Log ("Purchase failed");
		}
	}


    /// <summary>
    /// AdjustPos reads the first and last item, so this path expects the active tab to hold items.
    /// </summary>
    void OnControlMessage_Move(ControlInfo info)
    {
        if (FingerPressed)
        {
            ScrollList.localPosition = new Vector3(ScrollList.localPosition.x, ScrollList.localPosition.y + AdjustPos(info.deltaPos.y), ScrollList.localPosition.z);
            foreach (Transform t in Children)
            {
                Crop(t);
            }
        }
    }

    /// <summary>
    /// Does nothing for the tab already active. The old tab's items are destroyed, its button set
    /// inactive and the tab hidden; then the new tab is shown and its items rebuilt. Destroy is
    /// deferred to the end of the frame, so childCount stays fixed during the loop.
    /// </summary>
    public void SelectTab(string tab)
    {
        if (ActiveTab != tab)
        {
            if (ActiveTab != null && ActiveTab != string.Empty)
            {
                Transform currentTab = transform.Find("Items/" + ActiveTab);
                for (int i = 0; i < currentTab.childCount; i++)
                {
                    Destroy(currentTab.GetChild(i).gameObject);
                }

                transform.Find("Buttons/" + ActiveTab).GetComponent<tk2dSprite>().SetSprite((ActiveTab + "_inact").ToLower());
                currentTab.gameObject.SetActive(false);
            }

            ActiveTab = tab;
            Children.Clear();
            Transform newTab = null;
            if (ActiveTab != null && ActiveTab != string.Empty)
            {
                newTab = transform.Find("Items/" + ActiveTab);
                ScrollList = newTab;
                Debug.Log("Active: " + ActiveTab);

                GameAudio.Play("TabChange");

                transform.Find("Buttons/" + ActiveTab).GetComponent<tk2dSprite>().SetSprite((ActiveTab + "_act").ToLower());
                newTab.gameObject.SetActive(true);
            }

            List<Dictionary<string, object>> dictItem = new List<Dictionary<string, object>>();
            // A tab with no rows gets an empty list and is shown with no items.
            if (dictItems.ContainsKey(tab.ToLower()))
            {
                dictItem = dictItems[tab.ToLower()];
            }

            for (int i = 0; i < dictItem.Count; i++)
            {
                GameObject itemObject = Instantiate (Resources.Load ("Prefabs/interface_elements/Item")) as GameObject;

                if (itemObject != null)
                {
                	itemObject.transform.parent = newTab;
                    Vector3 pos = itemObject.transform.localPosition;
                    pos.x = transform.position.x;
                    // Items stack 150 apart: i=0 at -150, i=1 at -300, i=2 at -450.
                    pos.y = -150 - i * 150;
                    pos.z = -0.5f;
                    itemObject.transform.localPosition = pos;

                    itemObject.GetComponent<StoreItemController>().SetData(dictItem[i]);
                    Children.Add(itemObject.transform);
                }
            }
        }
    }

    private void Crop(Transform item)
    {
        var rect = new Rect(item.position.x - 247.5f, item.position.y - 67.5f, 495, 125);

        // Items count as 125 tall. One lying wholly above or below CropArea has all renderers
        // turned off; otherwise the edges are clipped as a fraction of that height.
        if (item.position.y - 60 > CropArea.yMax || item.position.y + 60 < CropArea.yMin)
        {
            foreach (var r in item.GetComponentsInChildren<Renderer>())
                r.enabled = false;
            item.GetComponent<tk2dClippedSprite>().ClipRect = new Rect(0f, 0f, 1f, 1f);
        }
        else
        {
            if (Mathf.Abs(item.position.y - CropArea.yMin) < 60)
            {
                // Example: yMin -365 and item y -330 are within 60, so bottom clip =
                // |-330-65+365|/125 = 30/125 = 0.24.
                item.GetComponent<tk2dClippedSprite>().clipBottomLeft = new Vector2(0, (Mathf.Abs(item.position.y - 65 - CropArea.yMin) / 125));
            }
            else
            if (Mathf.Abs(item.position.y - CropArea.yMax) < 60)
            {
                item.GetComponent<tk2dClippedSprite>().clipTopRight = new Vector2(1f, (Mathf.Abs(item.position.y - 65 - CropArea.yMax) / 125));
            }
            else
            {
                item.GetComponent<tk2dClippedSprite>().ClipRect = new Rect(0f, 0f, 1f, 1f);
            }


            // The icon, 55 tall, is clipped only at the bottom edge, within 35 of it.
            if (Mathf.Abs(item.Find("Icon").position.y - CropArea.yMin) < 35)
            {
                item.Find("Icon").GetComponent<tk2dClippedSprite>().clipBottomLeft = new Vector2(0, (Mathf.Abs(item.Find("Icon").position.y - 30 - CropArea.yMin) / 55));
            }
            else
            {
                item.Find("Icon").GetComponent<tk2dClippedSprite>().ClipRect = new Rect(0f, 0f, 1f, 1f);
            }

            // Icon, Price and a point 20 below the item centre for Text are each shown only while
            // that point lies inside CropArea.
            if (!CropArea.Contains(item.Find("Icon").position))
            {
                item.Find("Icon").gameObject.SetActive(false);
                item.Find("Icon").GetComponent<tk2dClippedSprite>().ClipRect = new Rect(0f, 0f, 1f, 1f);
            }
            else
            {
                item.Find("Icon").gameObject.SetActive(true);
            }

            //Text
            if (!CropArea.Contains(item.position + new Vector3(0, -20, 0)))
            {
                item.Find("Text").gameObject.SetActive(false);
            }
            else
            {
                item.Find("Text").gameObject.SetActive(true);
            }

            //Price
            if (!CropArea.Contains(item.Find("Price").position))
            {
                item.Find("Price").gameObject.SetActive(false);
            }
            else
            {
                item.Find("Price").gameObject.SetActive(true);
            }

            // Runs last; children turned off by SetActive stay hidden because inactive objects are
            // not returned here.
            foreach (var r in item.GetComponentsInChildren<Renderer>())
                r.enabled = true;
        }
    }

    /// <summary>
    /// Limits a scroll delta so the top item stays at or above yMax-80 and the bottom item at or
    /// below yMin+80. Example: yMax 345, top item at 300, delta -50: 250 is below 265, so the delta
    /// becomes 265-300 = -35. If both limits trigger, the bottom one wins because it is applied
    /// last.
    /// </summary>
    private float AdjustPos(float pos)
    {
        float newPos = pos;
        if (Children.First().position.y + pos < (CropArea.yMax - 80))
        {
            newPos = (CropArea.yMax - 80) - Children.First().position.y;
        }

        if (Children.Last().position.y + pos > (CropArea.yMin + 80))
        {
            newPos = (CropArea.yMin + 80) - Children.Last().position.y;
        }

        return newPos;
    }
}
