/*
 * Runs a chain of start-up steps, each either a server request or a modal window, tracked in the
 * integer state and advanced through ShowNextWindow. A step with nothing to do calls
 * ShowNextWindow again at once. The other steps return and wait for an HTTPRequest answer callback
 * or an OnEvent_ window handler, which then advances state by one or two. While a step waits, it
 * disables the interface buttons and map control, and the next step turns them back on when
 * enableButtons is set. Shared data lives on Data.Instance, and the final branch starts the map,
 * initialises boosts, saves and raises UpdateSaleData.
 */
using UnityEngine;
using System.Collections.Generic;

public class InitDialogsController : MonoBehaviour
{
	
	/// <summary>
	/// Set by a ShowNextWindow call with once = true. The following call without once is forced to
	/// -1 (the final branch), so a single step can be run alone.
	/// </summary>
	bool onlyOnce = false;
	/// <summary>
	/// Step order: -4 save profile, -3 shop, -2 profile and daily bonus, 0 client update, 1 news, 2
	/// connect prompt, 3 unlocked levels, 4 shop offers. -1 and any value above 4 reach the final
	/// branch.
	/// </summary>
	int state = -3;
	/// <summary>
	/// Cleared by SaveProfileToServer(false). While it is false, ShowNextWindow no longer turns
	/// buttons and map control back on.
	/// </summary>
	bool enableButtons = true;
	public bool needSaveProfileNow = false;
	public GameObject iAdObject;

	// Use this for initialization
	void Start()
	{
		// A newly unlocked level forces a profile save that includes level progress, starting the
		// chain at -4 instead of -3. The one-shot flags are then reset for this run.
		needSaveProfileNow = Data.Instance.saveNowToServer || (Data.Instance.levelsData.firstNowUnlockedLevel != -1);
		Data.Instance.saveProgressToServer = Data.Instance.saveProgressToServer || (Data.Instance.levelsData.firstNowUnlockedLevel != -1);
		Data.Instance.saveNowToServer = false;
		Data.Instance.shopOffersDataUpdatedNow = false;
		
		if(needSaveProfileNow)
		{
			state = -4;
		}
		
		if(iAdObject == null)
		{
			iAdObject = GameObject.Find("iAd");
		}
		
		ShowNextWindow(state);
	}
	
	public void ShowNextWindow(int new_state)
	{
		ShowNextWindow(new_state, false);
	}
	
	public void ShowNextWindow(int new_state, bool once)
	{
		if(onlyOnce && !once)
		{
			new_state = -1;
		}
		
		onlyOnce = once;
		
		state = new_state;
		
		if(enableButtons)
		{
			THHelper.SetEnableButtonSet(GameObject.Find("interfaceButtons"), true);
			THHelper.EnableMapControl(true);
		}

		if(state == -4)
		{
			//save profile
			Data.Instance.Save();
			SaveProfileToServer();
		}
		else
		if(state == -3)
		{
			// Days since DateTime.MinValue serve as a day counter that changes at local midnight.
			// The shop is fetched again on a new day or when none is stored; in this class only
			// eventGetShopOffers writes lastDayLoadedShop.
			if(Data.Instance.lastDayLoadedShop != (System.DateTime.Today - System.DateTime.MinValue).Days || Data.Instance.profileData.shopData.Count == 0)
			{
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				this.GetComponent<HTTPRequest>().Request("getShop",  parameters,  eventGetShop);
			}
			else
			{
				ShowNextWindow(state + 1);
			}
		}
		else
		if(state == -2)
		{
			// An empty id or "-1" skips the profile request and adds two, going straight to step
			// 0.
			if(Data.Instance.profileData.FacebookId != string.Empty && Data.Instance.profileData.FacebookId != "-1")
			{
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				parameters.Add("uid", Data.Instance.profileData.FacebookId);
				this.GetComponent<HTTPRequest>().Request("getProfile",  parameters,  eventGetProfile);
				
				// after success go to end of this event
				THHelper.SetEnableButtonSet(GameObject.Find("interfaceButtons"), false);
				THHelper.EnableMapControl(false);
			}
			else
			{
				ShowNextWindow(state + 2);
			}
		}
		else
		if(state == 0)
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("client_version", THHelper.GetIntBundleVersion(BundleVersionBindings.BundleVersion).ToString());
			parameters.Add("platform", Core.Data.DeviceInfo.GetRuntimePlatform());
			this.GetComponent<HTTPRequest>().Request("getGameClientUpdates",  parameters,  eventGetClientUpdates);
			
			// after success go to end of this event
			THHelper.SetEnableButtonSet(GameObject.Find("interfaceButtons"), false);
			THHelper.EnableMapControl(false);
		}
		else
		if(state == 1)
		{
			// Set once news has been shown, after which this step is skipped.
			if(Data.Instance.firstShowNews)
			{
				ShowNextWindow(state + 1);
			}
			else
			{
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				this.GetComponent<HTTPRequest>().Request("getNews",  parameters,  eventGetNews);
				
				// after success go to end of this event
				THHelper.SetEnableButtonSet(GameObject.Find("interfaceButtons"), false);
				THHelper.EnableMapControl(false);
			}
		}
		else
		if(state == 2)
		{
			int unlockedLevel = THHelper.GetLastUncompletedLevel();
			Debug.Log("UnlockedLevel: " + unlockedLevel);
			// The prompt needs facebookInviteCounter at zero, and it increments that counter here.
			// It also needs the last uncompleted level to be 5 or later.
			if(Data.Instance.profileData.isFacebookConnected == false && Data.Instance.profileData.facebookInviteCounter == 0 && unlockedLevel >= 5)
			{
				GameObject newWindow = Instantiate(Resources.Load("Prefabs/interface_elements/FacebookConnectWindow")) as GameObject;
				newWindow.transform.parent = this.transform;
				newWindow.transform.localPosition = new Vector3(0, 0, 50);
				newWindow.GetComponent<EventDispatcher>().AddListener(this.gameObject);
				
				Data.Instance.enterToGameCounter++;
				Data.Instance.profileData.facebookInviteCounter++;
				

				THHelper.SetEnableButtonSet(GameObject.Find("interfaceButtons"), false);
				THHelper.EnableMapControl(false);
			}
			else
			{
				ShowNextWindow(state + 1);
			}
		}
		else
		if(state == 3)
		{
			if(Data.Instance.levelsData.firstNowUnlockedLevel != -1)
			{
				GameObject unlockedWindow = Instantiate(Resources.Load("Prefabs/interface_elements/LevelsUnlockedWindow")) as GameObject;
				
				if(unlockedWindow != null)
				{
					unlockedWindow.GetComponent<LevelsUnlockedWindowController>().firstUnlockedLevelIndex = Data.Instance.levelsData.firstNowUnlockedLevel;
					unlockedWindow.GetComponent<EventDispatcher>().AddListener(this.gameObject);
				}
				
				// Reset so this window does not show again; the chain resumes from
				// OnEvent_LevelsUnlockedWindowOk.
				Data.Instance.levelsData.firstNowUnlockedLevel = -1;
			}
			else
			{
				ShowNextWindow(state + 1);
			}
		}
		else
		if(state == 4)
		{
			if(Data.Instance.lastDayLoadedShop != (System.DateTime.Today - System.DateTime.MinValue).Days || Data.Instance.profileData.shopOffersData.Count == 0)
			{
				// sets
				THHelper.SetEnableButtonSet(GameObject.Find("interfaceButtons"), false);
				THHelper.EnableMapControl(false);
				
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				this.GetComponent<HTTPRequest>().Request("getShopOffers",  parameters,  eventGetShopOffers);
			}
			else
			{
				ShowNextWindow(state + 1);
			}
		}
		else
		{
			// modal windows are done
			// continue
			// end of this
            if (Camera.main.GetComponent<MoveToNextLevel>() != null) 
				Camera.main.GetComponent<MoveToNextLevel>().enabled = true;
			
			if(GetComponent<InitBoostTypes>() != null) 
				GetComponent<InitBoostTypes>().Init(Data.Instance.profileData.shopData);
			
			Data.Instance.Save();
			
			print("Init windows is over");
			
			// On the first run the profile is saved again after clearing FirstRun, so the cleared
			// flag is stored.
			if(Data.Instance.FirstRun)
			{
				Data.Instance.FirstRun = false;
				Data.Instance.Save();
			}

			// Tells listeners whether eventGetShopOffers replaced the offers during this chain.
			EventManager.CreateEvent("UpdateSaleData",  Data.Instance.shopOffersDataUpdatedNow);
			// A later setProfile answer ends the chain again; it leaves the running sales alone.
			Data.Instance.shopOffersDataUpdatedNow = false;
		}
	}
	
	// FacebookConnectWindow
	void OnEvent_FacebookConnectOk(GameObject sender)
	{
		ShowNextWindow(state + 1);
	}
	
	// =========================================================================
	void eventGetShop(string answer)
	{
		// A leading "ERROR" marks failure, and the length test keeps Substring from throwing on
		// short answers such as "OK". A failure or an empty list keeps the stored shop, and every
		// outcome moves on to -2.
		if(answer.Length < ("ERROR").Length || answer.Substring(0, ("ERROR").Length) != "ERROR")
		{
			List<Dictionary<string, object>> result = THHelper.HttpAnswerToArray(answer);
			if(result != null && result.Count > 0)
			{
				Data.Instance.profileData.shopData = result;
			}
			Data.Instance.Save();
		}
		
		ShowNextWindow(state + 1);
	}
	
	void eventGetShopOffers(string answer)
	{
		if(answer.Length < ("ERROR").Length || answer.Substring(0, ("ERROR").Length) != "ERROR")
		{
			List<Dictionary<string, object>> result = THHelper.HttpAnswerToArray(answer);
			if(result != null && result.Count > 0)
			{
				// Only a non-empty offer list marks today as loaded, so after a failed fetch the
				// request is made again the next time the chain runs.
				Data.Instance.lastDayLoadedShop = (System.DateTime.Today - System.DateTime.MinValue).Days;
				Data.Instance.profileData.shopOffersData = result;
				Data.Instance.shopOffersDataUpdatedNow = true;
			}
			Data.Instance.Save();
		}
		

		ShowNextWindow(state + 1);
	}
	
	void eventGetProfile(string answer)
	{
		List<Dictionary<string, object>> response = THHelper.HttpAnswerToArray(answer, true);
		if(response.Count > 0)
		{
			Dictionary<string, object> profileInfo = response[0];
			
			Data.Instance.profileData.Setup(profileInfo);
			Data.Instance.Save();
		}
		
		GameObject.Find("topPanel").GetComponent<TopPanelController>().UpdateInfo();
		
		Debug.Log("DailyBonus: " + Data.Instance.profileData.lastGettedDailyBonus);
		// check daily reward
		if(Data.Instance.profileData.lastGettedDailyBonus != -1 && Data.Instance.dailyBonusesList.ContainsKey(Data.Instance.profileData.lastGettedDailyBonus) == true)
		{
			Data.DailyBonusData bonus = Data.Instance.dailyBonusesList[Data.Instance.profileData.lastGettedDailyBonus];
	
			GameObject bonusWindow = Instantiate(Resources.Load("Prefabs/interface_elements/DailyBonusWindow")) as GameObject;
			if(bonusWindow != null)
			{
				bonusWindow.transform.parent = this.transform;
				bonusWindow.GetComponent<DailyBonusWindowController>().SetDailyBonusData(bonus);
				bonusWindow.GetComponent<EventDispatcher>().AddListener(this.gameObject);
			}
			
			Data.Instance.profileData.lastGettedDailyBonus = -1;
		}
		else
		{
			ShowNextWindow(state + 2);
		}
		
		
	}
	
	void eventGetNews(string answer)
	{
		if(answer.Length >= ("ERROR").Length && answer.Substring(0, ("ERROR").Length) == "ERROR")
		{
			ShowNextWindow(state + 1);
			return;
		}
		
		Dictionary<string, object> answerDictss = Core.Parsing.JSONParser.JSONToDict(answer);
		List<object> response = answerDictss["response"] as List<object>;
		
		if(ErrorHandler(answerDictss) == false)
		{
			// News shows only when the first response item is a non-empty object; firstShowNews
			// then makes step 1 skip later.
			if(response != null && response.Count > 0 && (response[0] as Dictionary<string, object>).Count > 0)
			{
				Data.Instance.firstShowNews = true;
				
				GameObject newWindow = Instantiate(Resources.Load("Prefabs/interface_elements/NewsWindow")) as GameObject;
				
				if(newWindow != null)
				{
					newWindow.transform.parent = this.transform;
					newWindow.transform.localPosition = new Vector3(0, 0, 50);
					newWindow.GetComponent<NewsWindowController>().SetNewsData(response);
					newWindow.GetComponent<EventDispatcher>().AddListener(this.gameObject);
					
					THHelper.SetEnableButtonSet(GameObject.Find("interfaceButtons"), false);
					THHelper.EnableMapControl(false);
				}
			}
			else
			{
				ShowNextWindow(state + 1);
			}
		}
		else
		{
			ShowNextWindow(state + 1);
		}
	}
	
	void eventGetClientUpdates(string answer)
	{
		if(answer.Length >= ("ERROR").Length && answer.Substring(0, ("ERROR").Length) == "ERROR")
		{
			ErrorHandler(answer);
			ShowNextWindow(state + 1);
			return;
		}
		
		Dictionary<string, object> answerDict = Core.Parsing.JSONParser.JSONToDict(answer);
		List<object> response = answerDict["response"] as List<object>;
		
		if(ErrorHandler(answerDict) == false)
		{
			if(response == null || response.Count == 0)
			{
				ShowNextWindow(state + 1);
			}
			else
			{
				
				Dictionary<string,object> updateData = response[0] as Dictionary<string,object>;
				// A missing or empty first item counts as no update. The critical flag is true
				// only when the server sends "1".
				if(updateData !=  null && updateData.Count > 0)
				{
					string url_update = updateData["url_update"].ToString();
					string client_version = updateData["client_version"].ToString();
					bool critical = updateData["critical"].ToString() == "1";

					GameObject newWindow = Instantiate(Resources.Load("Prefabs/interface_elements/NeedUpdateWindow")) as GameObject;
					
					if(newWindow != null)
					{

						newWindow.GetComponent<NeedUpdateWindowController>().SetCriticalMode(critical, url_update);
						newWindow.GetComponent<EventDispatcher>().AddListener(this.gameObject);
						
						THHelper.SetEnableButtonSet(GameObject.Find("interfaceButtons"), false);
						THHelper.EnableMapControl(false);
					}
				}
				else
				{
					ShowNextWindow(state + 1);
				}
			}
		}
		else
		{
			ShowNextWindow(state + 1);
		}
	}
	
	
	
	
	void OnEvent_DailyBonusWindowOk(GameObject sender)
	{
		ShowNextWindow(state + 2);
	}
	
	void OnEvent_LevelsUnlockedWindowOk(GameObject sender)
	{
		ShowNextWindow(state + 1);
	}
	
	void OnEvent_NewsWindowOk(GameObject sender)
	{
		ShowNextWindow(state + 1);
	}
	
	void OnEvent_MessageWindowOk(GameObject sender)
	{
		ShowNextWindow(state + 1);
	}
	
	void OnEvent_MessageWindowClose(GameObject sender)
	{
		ShowNextWindow(state + 1);
	}
	
	void OnEvent_NeedUpdateWindowOk(GameObject sender)
	{
		ShowNextWindow(state + 1);
	}

	
	/// <summary>
	/// Returns true for a string starting with "ERROR", or for a dictionary whose "response" is
	/// itself a dictionary. A "response" list or any other value returns false, so successful
	/// answers carry a list.
	/// </summary>
	bool ErrorHandler(object answer)
	{
		List<object> responseList = null;
		if(answer != null && !(answer is string))
		{
			responseList = (answer as Dictionary<string, object>)["response"] as List<object>;
		}
		
		Dictionary<string,object> responseDict = null;
		
		if(answer is string)
		{
			string answerText = answer as string;
			
			if(answerText.Length >= ("ERROR").Length && answerText.Substring(0, ("ERROR").Length) == "ERROR")
			{
				return true;
			}
			
			return false;
		}
		
		
		if(responseList == null)
		{
			if(answer != null)
			{
				responseDict = answer as Dictionary<string,object>;
			}
			
			if(responseDict != null && responseDict.ContainsKey("response"))
			{
				responseDict = responseDict["response"] as Dictionary<string,object>;
			}
		}
		
		if(responseDict != null)
		{
			return true;
		}
		
		return false;
	}
	
	// Update is called once per frame
	void Update()
	{	       
	}
	
	public void SaveProfileToServer()
	{
		SaveProfileToServer(true);
	}
	
	/// <summary>
	/// Sends the uid, gems, coins, lives and spins, plus level_progress when saveProgressToServer
	/// is set. That flag is cleared as soon as the request is built.
	/// </summary>
	public void SaveProfileToServer(bool enableBtns)
	{
		enableButtons = enableBtns;
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("uid", Data.Instance.profileData.FacebookId);
		parameters.Add("gems", Data.Instance.profileData.gems.ToString());
		parameters.Add("coins", Data.Instance.profileData.coins.ToString());
		parameters.Add("lives", Data.Instance.profileData.lives.ToString());
		parameters.Add("spins", Data.Instance.profileData.spins.ToString());
		if(Data.Instance.saveProgressToServer)
		{
			string levelsProgress = THHelper.GetLevelStatesInString(Data.Instance.levelsData.levels);
			parameters.Add("level_progress", levelsProgress);
			
			Data.Instance.saveProgressToServer = false;
		}
		this.GetComponent<HTTPRequest>().Request("setProfile",  parameters,  eventSetProfile);
	}
	
	/// <summary>
	/// The reply's content is not checked; any answer advances the chain, from -4 to -3 at
	/// start-up.
	/// </summary>
	void eventSetProfile(string answer)
	{
		if(needSaveProfileNow)
		{
			needSaveProfileNow = false;
		}
		
		ShowNextWindow(state + 1);
	}
}
