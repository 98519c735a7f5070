/*
 * Keeps one scene-surviving registry of timed sales. The first instance becomes Instance, and any
 * later one destroys itself. An UpdateSaleData event carrying true rebuilds the table from the
 * profile's shop offers. A coroutine then ticks every sale timer each frame and broadcasts the
 * largest remaining time as OnChangeTimerSale.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class SaleController : MonoBehaviour
{
	private static SaleController _instController = null;
	public static SaleController Instance
	{
		get { return _instController; }
	}
	/// <summary>
	/// Once true it stays true; OnDestroy clears only the instance reference.
	/// </summary>
	private static bool _startedController = false;
	
	private Dictionary<string, InfoSale> _sales = new Dictionary<string, InfoSale>();
	
	// Use this for initialization
	void Start()
	{
		if (_startedController)
		{
			DestroyObject(gameObject);
			return;
		}
		_startedController = true;
		_instController = this;
		Application.DontDestroyOnLoad(gameObject);
		EventManager.ListenEvent("UpdateSaleData", OnSaleDataUpdate);
		StartCoroutine("ExtUpdate");
	}
	
	public void Reset()
	{
		// After Reset, no ticks or OnChangeTimerSale events are sent until ExtUpdate is started
		// again.
		StopCoroutine("ExtUpdate");
		if (_sales != null) _sales.Clear();
	}
	
	void OnDestroy()
	{
		EventManager.UnlistenEvent("UpdateSaleData", OnSaleDataUpdate);
		if (_instController == this) _instController = null;
	}

	private static Dictionary<string, int> itemQuantities;
	
	private void OnSaleDataUpdate(object obj)
	{
		// Only a boxed true triggers a rebuild; false or any other payload is ignored.
		bool needUpdate = (obj is bool && (bool)obj);
		if (!needUpdate)
		{
			return;
		}
		List<Dictionary<string, object>> list = Data.Instance.profileData.shopOffersData;
		// Cleared before the empty check, so an empty offer list leaves no sales.
		_sales.Clear();
		if (list.Count == 0)
		{	
			Debug.Log("No Sale Active");
			return;
		}
		
		foreach (Dictionary<string, object> offer in list)
		{
			string id_item 	  = string.Empty;
			string id_price   = string.Empty;
			float stop_time   = -1;
			
			foreach (KeyValuePair<string, object> pair in offer)
			{
				if (pair.Value == null) continue;
				switch (pair.Key)
				{
				case "item_id": id_item 	= pair.Value as string; break;
				case "price_id": id_price = pair.Value as string; break;
				// stop_sec is read as a string holding the seconds left, parsed with float.Parse.
				case "stop_sec": stop_time 	= float.Parse(pair.Value as string); break;
				}
			}
			
			// An entry missing a field is skipped. Entries after it are still loaded.
			if ((id_item == null) || (id_price == null) || (id_item == string.Empty) || (id_price == string.Empty) || (stop_time == -1))
				continue;
			InfoSale infoSale = new InfoSale(id_item, id_price, stop_time);
			// Keyed by item id, so a later offer for the same item replaces the earlier one.
			_sales[infoSale.ID] = infoSale;
			Debug.Log("End sale log");
		}
	}
	
	public InfoSale GetSale(string id)
	{
		if (_sales.ContainsKey(id))
			return _sales[id];
		// Callers get null for an item with no offer.
		return null;
	}
	
	private IEnumerator ExtUpdate()
	{
		// каждую секунду делаем декремент счетчика
		while (true)
		{
			// Stays 0 when there are no sales, which the timer viewer treats as no active sale.
			float maxTimer = 0;
			foreach (KeyValuePair<string, InfoSale> sale in _sales)
			{
				sale.Value.UpdateTimer();
				if (sale.Value.Timer > maxTimer) maxTimer = sale.Value.Timer;
			}
			EventManager.CreateEvent("OnChangeTimerSale", maxTimer);
			yield return 0;
		}
	}
}

public class InfoSale
{
	public string ID = null;
	public string IDPrice = null;
	public float Timer = -1.0f;
	private float lastTickTime = 0.0f;
	public InfoSale(string id, string idPrice, float startTime)
	{
		ID = id;
		IDPrice = idPrice;
		Timer = startTime;
		lastTickTime = Time.realtimeSinceStartup;
	}
	public void UpdateTimer()
	{
		// Takes off one unit once more than a second of real time has passed, so pausing or time
		// scale doesn't stop it. For example, 90.5 becomes 89.5, and a result at or below 0 is
		// clamped to 0.
		if (Timer > 0 && Time.realtimeSinceStartup - lastTickTime > 1)
		{
			lastTickTime = Time.realtimeSinceStartup;
			Timer--;
			if (Timer <= 0) Timer = 0;
		}
	}
	public bool StatusActive
	{
		get{ return (Timer > 0);}
	}
}
