// Stand-in for the Android billing plug-in: every purchase answers unpaid unless a test set NextPurchasePaid. Replies reach UnityGameObjectReceiverIAB2 on a later frame.
using UnityEngine;

public static class AndroidPurchases2
{
	// Test-only: the next PurchaseItem answers RESULT_OK (then reset).
	public static bool NextPurchasePaid;

	public static string LogInfo = string.Empty;

	public static void Load()
	{
		Debug.Log("AndroidPurchases2.Load");
	}

	public static void PurchaseItem(string id)
	{
		string result = NextPurchasePaid ? "RESULT_OK" : "RESULT_USER_CANCELED";
		NextPurchasePaid = false;
		Debug.Log("AndroidPurchases2.PurchaseItem " + id + ": " + result);
		PluginCallbacks.SendToReceiver("UnityGameObjectReceiverIAB2", "OnRequestPurchaseResponse", result);
	}

	public static void StopInAppBilling()
	{
		Debug.Log("AndroidPurchases2.StopInAppBilling");
	}

	public static void UpdatePurchase(PurchaseInfo info)
	{
		Debug.Log("AndroidPurchases2.UpdatePurchase " + (info != null ? info.productId : null));
	}
}

// A verified purchase as the store reports it; LitJson fills it by name (other fields are skipped).
public class PurchaseInfo
{
	public string productId;
}
