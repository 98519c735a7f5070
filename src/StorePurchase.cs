using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reports the chosen item as bought once after Delay seconds, then destroys itself.
/// </summary>
public class StorePurchase : MonoBehaviour
{
    float TimeStart;

    string ItemToBuy;

    public float Delay = 1f;

    public delegate void PurchaseStatus(KeyValuePair<string, int>[] result);

    public event PurchaseStatus Status;

    void Start()
    {
        TimeStart = Time.time;
    }

    public void Buy(string item)
    {
        // Buy must be called before Delay passes, or a null item is reported.
        ItemToBuy = item;        
    }

	void Update () 
    {
        if (Time.time > TimeStart + Delay)
        {
            KeyValuePair<string, int>[] items = new KeyValuePair<string, int>[1];
            items[0] = new KeyValuePair<string, int>(ItemToBuy, 1);
            
            Status(items);

            DestroyObject(gameObject);
        }	
	}
}
