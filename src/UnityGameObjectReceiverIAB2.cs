/*
 * A persistent receiver whose public methods are callbacks named for native billing and Facebook
 * plugin messages. Billing callbacks prepend their message to AndroidPurchases2.LogInfo. A
 * purchase request response reports success or failure to the static BuyController for the static
 * productId, and a verified purchase is parsed from JSON and passed to AndroidPurchases2. Facebook
 * callbacks store the raw response in FacebookUnityPlugin.response and append it to a local log. A
 * successful login starts a request chain tracked by requestNowMode. Static targets are
 * null-checked, so unset ones are skipped.
 */
using System;
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using Core.Parsing;
using Core.Helpers;

public class UnityGameObjectReceiverIAB2 : MonoBehaviour {

    /// <summary>
    /// Passed to BuyProduct when the request response arrives, so it must hold the product being
    /// bought by then.
    /// </summary>
    public static string productId = string.Empty;
    public static BuyController purchaseController; 
    public static FacebookConnect facebookConnect;
    public static FacebookConnectWindowController facebookConnectWindowController;
    public static FacebookSendInvites facebookSendInvites;
    string log = string.Empty;
    /// <summary>
    /// -1 idle, 0 waiting for the "me" reply, 1 waiting for the friends reply.
    /// </summary>
    int requestNowMode = -1;

	void Start () 
	{
		// Survives scene loads, so plugin callbacks keep finding this object.
		DontDestroyOnLoad (gameObject);
	}
    
    // Called when Android billing is ready to make purchases
    public void OnBillingSupported(string message) {
		BillingLog("OnBillingSupported: " + message );
    }
    
    // Called when a new purchase is made but not yet verified
    public void OnPurchaseStateChange(string message) {
        BillingLog("OnPurchaseStateChange: " + message);
    }

    // Called when a purchase is requested
    public void OnRequestPurchaseResponse(string message) {
        BillingLog("OnRequestPurchaseResponse: " + message);
		if (purchaseController != null) {
			// Only the exact text "RESULT_OK" counts as success; any other message reports failure
			// for a quantity of 1.
			purchaseController.BuyProduct(productId, 1, message == "RESULT_OK"); 
		}
    }

    // Called when all buyable items have been restored (only from reading cache)
    public void OnRestoreTransactionsResponse(string message) {
        BillingLog("OnRestoreTransactionsResponse: " + message);
    }
    
    // Called when a purchase is verified
    public void OnPurchaseResponse(string message) {
        BillingLog("OnPurchaseResponse: " + message);
        PurchaseInfo info = JsonMapper.ToObject<PurchaseInfo> (message);
        AndroidPurchases2.UpdatePurchase(info);
    }
    
    // Called when an IAB V3 operation has failed
    public void OnError(string message) {
        BillingLog("OnError: " + message);
    }

    void BillingLog(string logInfo)
	{
		// Newest message first.
		AndroidPurchases2.LogInfo = logInfo + Environment.NewLine + AndroidPurchases2.LogInfo;
	}

    public void OnRequestResponse(string response)
    {
        FacebookUnityPlugin.response = response;
        log += "\nOnRequestResponse: " + response;
        if (requestNowMode == 0)
        {
            // "-1" marks "no id"; a null or empty reply reports not connected with id "-1".
            string idFacebook = "-1";
            Dictionary<string, object> dictSocialData = JSONParser.JSONToDict(response);
            if(dictSocialData != null && dictSocialData.Count > 0)
            {
                idFacebook = dictSocialData["id"].ToString();
            }
            
            if (facebookConnect != null)
            {
                facebookConnect.StatusNow(idFacebook != "-1", idFacebook);
            }
            // After "me" the friends are asked for; their reply goes to FacebookConnect.
            requestNowMode = 1;
            FacebookUnityPlugin.GenericRequest("me/friends", string.Empty, "GET", string.Empty);
            return;
        }
        // A reply in mode 1 goes to the friends handler; any other reply, or mode 1 without a
        // FacebookConnect, reports invites as sent. The mode then returns to idle.
        if (requestNowMode == 1 && facebookConnect != null)
        {
            facebookConnect.getFriendsHandler(null, JSONParser.JSONToDict(response));
        }
        else if (facebookSendInvites != null)
        {
            facebookSendInvites.StatusNow(true);
        }
        requestNowMode = -1;
    }
    
    public void OnRequestError(string response)
    {
        FacebookUnityPlugin.response = response;
        log += "\nOnRequestError: " + response;
        // A friends failure passes the raw response as the error; otherwise it is reported as a
        // failed invite.
        if (requestNowMode == 1 && facebookConnect != null)
        {
            facebookConnect.getFriendsHandler(response, null);
        }
        else if (facebookSendInvites != null)
        {
            facebookSendInvites.StatusNow(false);
        }
    }
    
    public void OnLoginSuccess(string response)
    {
        FacebookUnityPlugin.response = response;
        log += "\nOnLoginSuccess: " + response;
        if (facebookConnectWindowController != null)
        {
            facebookConnectWindowController.ShowFacebookState(true);
        }
        // Set before the request so its reply is read as the "me" answer.
        requestNowMode = 0;
        FacebookUnityPlugin.GenericRequest("me", string.Empty, "GET", string.Empty);
    }
    
    public void OnLoginError(string response)
    {
        FacebookUnityPlugin.response = response;
        log += "\nOnLoginError: " + response;
        // A login error reports not connected with id "-1".
        if (facebookConnect != null)
        {
            facebookConnect.StatusNow(false, "-1");
        }
    }
    
    public void OnLoginCancel(string response)
    {
        FacebookUnityPlugin.response = response;
        log += "\nOnLoginCancel: " + response;
    }
    
    public void OnDialogSuccess(string response)
    {
        FacebookUnityPlugin.response = response;
        log += "\nOnDialogSuccess: " + response;
    }
    
    public void OnDialogError(string response)
    {
        FacebookUnityPlugin.response = response;
        log += "\nOnDialogError: " + response;
    }
    
    public void OnDialogCancel(string response)
    {
        FacebookUnityPlugin.response = response;
        log += "\nOnDialogCancel: " + response;
    }
}
