/*
 * Offers extra lives for gems. Start picks one "coins" shop pack and shows its gem price. Buying
 * either adds the lives, or opens a gems window and closes this one without OnCloseWindow.
 * OnCloseWindow is called only when the window closes by the close button or after a purchase, so
 * callers can tell the two endings apart.
 */
using System.Collections.Generic;
using Core.Helpers;
using Core.Render;
using UnityEngine;

public class GetMoreLiveWindowController : MonoBehaviour 
{
	
	public delegate void OnCloseWindowEvent(GameObject go);
	public delegate void OnOpenNotEnoughGemsWindowEvent(GameObject go);
	
	public OnCloseWindowEvent OnCloseWindow;
	
	public OnOpenNotEnoughGemsWindowEvent OnOpenNotEnoughGemsWindow;

	void Start()
	{					
		GameAudio.Play("popup");
		
		THHelper.EnableMapControl(false);
		
		if (GameObject.Find("GuiCamera"))
		{
			transform.parent=GameObject.Find("GuiCamera").transform;
			transform.localPosition=new Vector3(0, 0, transform.localPosition.z); 
		}

		
		
		transform.FindChild("closeButton").GetComponent<tk2dButton>().ButtonPressedEvent		+= HandleButtonPressedEvent;
		transform.FindChild("buy_button").GetComponent<tk2dButton>().ButtonPressedEvent			+= HandleButtonPressedEvent;
		
		
		
		
		int lives = Data.Instance.profileData.lives;
		
		
		// With more than four lives, the coins pack with the largest amount is chosen. Example:
		// amounts 3, 5 and 2 give the pack of 5.
		if (lives>4) 
		{
			Dictionary<string, object> pack = null;
			var shopData = Data.Instance.profileData.shopData;
			for (int i=0; i<shopData.Count; i++) 
			{
				string type = shopData[i]["type"].ToString();
				if (type != "coins")
					continue;
				
				// bestAmount holds the amount of the best pack so far; the first coins pack
				// always wins when nothing is chosen yet.
				int bestAmount = pack != null ? int.Parse(pack["amount"].ToString()) : 0;
				
			    int packAmount = int.Parse(shopData[i]["amount"].ToString());
			    if (packAmount > bestAmount || pack == null)
			    {
					    pack = shopData[i];
			    }
			}
			
			if (pack != null) 
			{
				// "price_id" is read as the gem cost and shown as the price.
				need_gems = int.Parse(pack["price_id"].ToString());
				will_lives = int.Parse(pack["amount"].ToString());
				GameObjectHelper.SetText(transform.FindChild("count_gems"), pack["price_id"].ToString());
			}
			
			
		} else 
		{
			Dictionary<string, object> pack = null;
			foreach (var data in Data.Instance.profileData.shopData) 
			{
				string type = data["type"].ToString();
				if (type != "coins")
					continue;
				int pack_lives = int.Parse(data["amount"].ToString());
				// The first coins pack is the fallback, and the last pack that brings lives to
				// exactly five wins. Example: with 2 lives and packs 1, 3 and 5, the pack of 1 is
				// taken first and then replaced by the pack of 3.
				if (( pack_lives + lives == 5) || (pack == null)) 
				{
					pack = data;
				}
			}
			if (pack != null) 
			{
				need_gems = int.Parse(pack["price_id"].ToString());
				will_lives = int.Parse(pack["amount"].ToString());
				GameObjectHelper.SetText(transform.FindChild("count_gems"), pack["price_id"].ToString());
			}
			transform.FindChild("last_lives_text").gameObject.renderer.enabled = true;
			GameObjectHelper.SetText(transform.FindChild("last_lives_text"), lives.ToString() + " Lives left!");
			liveRestoreTime = transform.FindChild("time_restore_lives");
			if (liveRestoreTime != null) 
			{
				RenderHelper.EnableRenderer(liveRestoreTime, true, true);
				GameObjectHelper.SetText(liveRestoreTime, "");
			}
		
		}
		
		
		// Also disables the slot machine's buttons, when one is on the main camera, while this
		// window is open.
		THHelper.EnableMapControl(false);
		if(Camera.main.GetComponent<SlotMachineController>())
			Camera.main.GetComponent<SlotMachineController>().OnEnableButtons(false);
	}
	
	/// <summary>
	/// Set in Start from the chosen pack; both stay 0 when no coins pack exists.
	/// </summary>
	private int need_gems;
	private int will_lives;
	
	void HandleButtonPressedEvent (tk2dButton source)
	{
		GameAudio.Play("SmallButtonClick");
		// A zero price means no pack was found, so the buy button also just closes the window.
		if(source.name == "closeButton" || need_gems==0)
		{
			if(Camera.main.GetComponent<SlotMachineController>())
				Camera.main.GetComponent<SlotMachineController>().OnEnableButtons(true);
			THHelper.EnableMapControl(true);
			if (OnCloseWindow!=null) OnCloseWindow(gameObject);
			Destroy(gameObject);
		}
		
		else if(source.name == "buy_button")
		{
			if( need_gems <= Data.Instance.profileData.gems)
			{
				if (GetComponent<IAPStatisticController>() != null)
				{
					Assets.Scripts.IAPStatistics.Reset();
					Assets.Scripts.IAPStatistics.buyLives = will_lives;
					GetComponent<IAPStatisticController>().SetupParamsAndSend();
				}
				
								
				
				// Lives are added before the gems are taken; the profile is then saved to the
				// server directly when the GUI camera exists, or flagged for a later save
				// otherwise.
				Data.Instance.profileData.IncLives(will_lives);
				Data.Instance.profileData.Buy(need_gems, 0);
				
				if(GameObject.Find("GuiCamera")!=null)
					GameObject.Find("GuiCamera").GetComponent<InitDialogsController>().SaveProfileToServer();
				else
					Data.Instance.saveNowToServer=true;

				
				if(GameObject.Find("topPanel")!=null){
					GameObject.Find("topPanel").GetComponent<TopPanelController>().UpdateInfo();
				}
				
				THHelper.EnableMapControl(true);
				
				// The refill confirmation appears only on the map scene.
				if(Application.loadedLevelName=="map"){
					GameObject go=(GameObject)Instantiate(Resources.Load("Prefabs/interface_elements/LivesRefilledWindow"));
				}
				
				if (Camera.main.GetComponent<SlotMachineController>())
					Camera.main.GetComponent<SlotMachineController>().OnEnableButtons(true);
				THHelper.EnableMapControl(true);
				if (OnCloseWindow!=null) OnCloseWindow(gameObject);
				Destroy(gameObject);
			}else{
				GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/interface_elements/NotEnoughGemsWindow"));
				if (go != null) 
				{
					string gems_price_id;
					int gems_coins;
					float gems_price;
					
					// Picks the gems packet to offer for the missing price, and marks the gems
					// window to return to this one.
					THHelper.GetOptimalGemsPacket(Data.Instance.profileData.shopData, need_gems, out gems_price_id, out gems_coins, out gems_price);
					
					go.GetComponent<NotEnoughGemsWindowController>().gems_price_id = gems_price_id;
					go.GetComponent<NotEnoughGemsWindowController>().gems_count = gems_coins;
					go.GetComponent<NotEnoughGemsWindowController>().gems_price = gems_price;
					go.GetComponent<NotEnoughGemsWindowController>().returnToMoreLiveWindow = true;
					
					Vector3 vector = go.transform.position;
					vector.z = -70;
					go.transform.position = vector;
					
					if (OnOpenNotEnoughGemsWindow != null)
						OnOpenNotEnoughGemsWindow(go);
						
				}
				THHelper.EnableMapControl(true);
				// Closes without OnCloseWindow; the caller hears of the gems window through
				// OnOpenNotEnoughGemsWindow instead.
				Destroy(gameObject);
			}
		}
	}
	
	
	private bool showTimer = false;
	private Transform liveRestoreTime;
	private float timer;
	

}
