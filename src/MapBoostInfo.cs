/*
 * Popup that shows one boost's name, description and price and lets the player buy the boost with
 * gems. When GuiCamera exists, Start parents the popup under it with centred titles. Otherwise
 * Start places it at toLocalPosition and lays out left-aligned titles plus a gems panel with a
 * buy-gems button. In both cases it then hooks the buy button and fills the texts. Buy either
 * spends gems and reports "buy" through OnCloseEvent, or opens a not-enough-gems window. While a
 * child window is open, EnableButtons(false) blocks both buttons and OnMouseUp. Each path that
 * reports to OnCloseEvent also destroys the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using Core.Helpers;

public class MapBoostInfo : MonoBehaviour
{
	/// <summary>
	/// Receives "buy" or "close" together with the popup that sent it.
	/// </summary>
	public delegate void OnClose(string result, MapBoostInfo mbi);
	/// <summary>
	/// Holds x positions for the corner child, picked by index, so index must fall inside the array
	/// whenever a corner child exists.
	/// </summary>
	public float[] cornerPosX;
	public int index;
	public int price;
	public int totalGems;
	/// <summary>
	/// Must contain "name" and "description" keys. The name value must be non-null, while a null or
	/// non-string description shows as empty text.
	/// </summary>
	public Dictionary<string, object> boostInfo;
    public Vector3 toLocalPosition;
	public OnClose OnCloseEvent;
	
	/// <summary>
	/// Stays false while a child window is open, which blocks OnMouseUp.
	/// </summary>
	private bool enableButtons = true;
	
	void Start ()
	{
        // During the tutorial on the Sfera16 level the boost is free.
        if (TutorialController.isActive && Data.Instance.levelsData.currentLevel == (int)Core.MapLevelIndex.Sfera16)
		{
			price = 0;	
		}
		bool inCamera = false;
		// With GuiCamera present the popup sits at a fixed offset under it. Without it, the popup
		// keeps its current parent, takes toLocalPosition and uses the alternate layout below.
		if (GameObject.Find("GuiCamera"))
		{
			transform.parent = GameObject.Find("GuiCamera").transform;
			transform.localPosition = new Vector3(0,240,40);
		}
		else 
		{
            transform.localPosition = toLocalPosition;
			inCamera = true;
		}
		Transform corner = transform.FindChild("corner");
		if (corner != null)
		{
			Vector3 p = new Vector3(cornerPosX[index], -201.78f, -0.01f);
			corner.localPosition = p;	
		}
		// name
		GameObjectHelper.SetText(transform.FindChild("title"), boostInfo["name"].ToString());
		GameObjectHelper.SetText(transform.FindChild("title_shadow"), boostInfo["name"].ToString());
		// This branch runs only when no GuiCamera object was found.
		if (inCamera)
		{
			Transform title = transform.FindChild("title");
			if (title != null)
			{
				title.GetComponent<tk2dTextMesh>().anchor = TextAnchor.MiddleLeft;
				title.GetComponent<tk2dTextMesh>().Commit();
				title.Translate(-100,0,0);
			}
			title = transform.FindChild("title_shadow");
			if (title != null)
			{
				title.GetComponent<tk2dTextMesh>().anchor = TextAnchor.MiddleLeft;
				title.GetComponent<tk2dTextMesh>().Commit();
				title.Translate(-100,0,0);
			}

			// UpdateGemsInfo and EnableButtons find this panel by the name gems_back, so the name
			// must stay as set.
			GameObject gemsBack = Instantiate(Resources.Load("Prefabs/boosts/gems_back")) as GameObject;
			
			if (gemsBack != null)
			{
				gemsBack.name = "gems_back";
				gemsBack.transform.parent = transform;
				gemsBack.transform.localPosition = new Vector3(-160,70,-0.1f);
				if (gemsBack.transform.FindChild("button_buy_gems"))
				{
					gemsBack.transform.FindChild("button_buy_gems").GetComponent<tk2dButton>().ButtonPressedEvent += BuyGems;
				}
			}	
		}
		else
		{
			Transform title = transform.FindChild("title");
			if (title != null)
			{
				// Centres the title at x 0, and the shadow below is set to x 1.2, which gives the
				// offset between them.
				title.GetComponent<tk2dTextMesh>().anchor = TextAnchor.MiddleCenter;
				title.GetComponent<tk2dTextMesh>().Commit();
				Vector3 p = title.transform.localPosition;
				p.x = 0;
				title.transform.localPosition = p;
				
			}
			title = transform.FindChild("title_shadow");
			if (title != null)
			{
				title.GetComponent<tk2dTextMesh>().anchor = TextAnchor.MiddleCenter;
				title.GetComponent<tk2dTextMesh>().Commit();
				Vector3 p = title.transform.localPosition;
				p.x = 1.2f;
				title.transform.localPosition = p;
			}
		}
		
		UpdateGemsInfo();
		// Unlike the optional children above, button_buy is required, and a missing one throws
		// here.
		transform.FindChild("button_buy").GetComponent<tk2dButton>().ButtonPressedEvent += Buy;
		// Shows the price after the tutorial override, so a free boost shows 0.
		GameObjectHelper.SetText(transform.FindChild("button_buy/price"), price.ToString());
		// description
		string desc = (boostInfo["description"] as string != null) ? boostInfo["description"] as string : string.Empty;
		GameObjectHelper.SetText(transform.FindChild("desc"), desc);
		GameObjectHelper.SetText(transform.FindChild("desc_shadow"), desc);
	}
	
	void Update ()
	{
	}
	
	void OnDestroy()
	{
		OnCloseEvent = null;
	}
	
	void Buy(tk2dButton btn)
	{
		// With no listener set the press does nothing, so whoever opens the popup must assign
		// OnCloseEvent first.
		if (OnCloseEvent!=null)
		{
			// A balance equal to the price is enough. With 50 gems and a price of 50 the purchase
			// goes through.
			if (Data.Instance.profileData.gems >= price)
			{
				Data.Instance.profileData.Buy(price, 0);
				Data.Instance.saveNowToServer = true;
				// Refreshes the top panel's display only when one exists.
				if (GameObject.Find("topPanel"))
				{
					GameObject.Find("topPanel").GetComponent<TopPanelController>().UpdateInfo();
				}
				// The listener is notified before the popup is destroyed.
				OnCloseEvent("buy", this);
				Destroy(gameObject);
			}
			else
			{
				// The buttons stay disabled until EnoughGemsClose receives "buy", or until "close"
				// destroys the popup.
				EnableButtons(false);
				GameObject gemsWindow = Instantiate(Resources.Load("Prefabs/interface_elements/NotEnoughGemsWindow")) as GameObject;
				if (gemsWindow != null)
				{
					// The shortfall decides which gem packet THHelper offers. A price of 30 with
					// 12 gems gives needGems 18.
					int needGems = price - Data.Instance.profileData.gems;
					string shopId;
					int gemsCount;
					float foundedGemsPrice;
					THHelper.GetOptimalGemsPacket(Data.Instance.profileData.shopData, needGems, out shopId, out gemsCount, out foundedGemsPrice);
					gemsWindow.GetComponent<NotEnoughGemsWindowController>().gems_price_id = shopId;
					gemsWindow.GetComponent<NotEnoughGemsWindowController>().gems_count = gemsCount;
					gemsWindow.GetComponent<NotEnoughGemsWindowController>().gems_price = foundedGemsPrice;
					// Places the window one unit lower in z than this popup.
					gemsWindow.GetComponent<NotEnoughGemsWindowController>().lastWindowZPos = transform.position.z - 1;
					gemsWindow.GetComponent<NotEnoughGemsWindowController>().OnClose = EnoughGemsClose;
				}
			}
		}
	}
	
	void BuyGems(tk2dButton btn)
	{
		// The buttons stay disabled until the add-gems window calls back.
		EnableButtons(false);
		GameObject addGemsWindow = Instantiate(Resources.Load("Prefabs/interface_elements/AddGemsWindow")) as GameObject;
		if (addGemsWindow != null)
		{
			addGemsWindow.GetComponent<AddGemsWindowController>().OnCloseWindow = OnCloseWindowAddGemsWindow;
			
			Vector3 p = addGemsWindow.transform.position;
			p.z = -90f;
			addGemsWindow.transform.position = p;
		}		
	}
	
	void OnCloseWindowAddGemsWindow (GameObject go)
	{
		// Re-enables the buttons and refreshes the counter, since the balance may have changed in
		// that window.
		EnableButtons(true);
		UpdateGemsInfo();
		THHelper.EnableMapControl(false);
	}
	
	void UpdateGemsInfo ()
	{
		// Needs the gems_back/gems_text child, and only the layout without GuiCamera creates
		// gems_back.
		GameObjectHelper.SetText(transform.FindChild("gems_back/gems_text"), Data.Instance.profileData.gems.ToString());
	}
	
	void EnableButtons(bool enable)
	{
		enableButtons = enable;
		// Each button is toggled only if present, so the method works in both layouts.
		if (transform.FindChild("button_buy") != null)
		{
			transform.FindChild("button_buy").GetComponent<tk2dButton>().enabled = enable;
		}
		if (transform.FindChild("gems_back/button_buy_gems") != null)
		{
			transform.FindChild("gems_back/button_buy_gems").GetComponent<tk2dButton>().enabled = enable;
		}
	}
	
	void EnoughGemsClose (string result, NotEnoughGemsWindowController window)
	{
		// "close" reports close and removes the popup. "buy" keeps the popup open with its buttons
		// restored so the purchase can be tried again.
		if (result == "close")
		{
			THHelper.EnableMapControl(false);
			OnCloseEvent("close", this);
			Destroy(gameObject);
		}
		else if (result == "buy")
		{
			EnableButtons(true);
			THHelper.EnableMapControl(false);
		}
	}
	
	void OnMouseUp()
	{
		// A click on the popup's collider closes it, unless a child window has disabled the
		// buttons.
		if (!enableButtons)
		{
			return;	
		}
		OnCloseEvent("close", this);
		Destroy(gameObject);
	}
}
