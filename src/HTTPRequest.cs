/*
 * Sends a signed POST to a static API URL and returns the response text through a callback.
 * Request checks the static settings, signs the parameters and stores them in instance fields. It
 * then starts the StartRequest coroutine, which posts those fields as a form and reports the
 * answer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core.Format;

public class HTTPRequest : MonoBehaviour
{
    public static string urlApi;
    public static string secretKey;
    
    public static string apiVer = "1";
    public static string version = "1.0";
    public static string format = "JSON";
    
    private string method_;
    private Dictionary <string, string> parameters;
    private System.Action <string> callbackFuncMem;
    
    public bool Request (string method, Dictionary <string, string> params_, System.Action <string> callbackFunc)
    {
        if ((urlApi == null) || (urlApi == string.Empty) ||
            (secretKey == null) || (secretKey == string.Empty) ||
            (method == null) || (method == string.Empty))
        {
            return false;
        }
            
        if (params_ == null)
        {
            params_ = new Dictionary <string, string>();
        }
            
        // Copying leaves the caller's dictionary untouched; params_ must not already contain
        // format, method or v, or Add throws.
        Dictionary <string, string> postData = new Dictionary <string, string>(params_);
        postData.Add("format", format);
        postData.Add("method", method);
        postData.Add("v", version);
            
        // The signature is apiVer, then each key=value in sorted key order, then secretKey, all
        // hashed with MD5. For example {a:1} with method m signs "1a=1format=JSONmethod=mv=1.0"
        // followed by the key. api_id and sig are added afterwards, so they are not signed.
        List <string> sortedParams = new List <string>(postData.Keys);
        sortedParams.Sort();
        string sig = apiVer;
        foreach (string key in sortedParams)
        {
            sig += key + "=" + postData[key];
        }
        sig += secretKey;
        sig = Converter.Md5Sum(sig);
        postData.Add("api_id", apiVer);
        postData.Add("sig", sig);
        
        method_ = method;
        parameters = postData;
        callbackFuncMem = callbackFunc;
        StartCoroutine ("StartRequest");

        return true;
    }
    
    private IEnumerator StartRequest ()
    {
        WWWForm form = new WWWForm();
        foreach(KeyValuePair<string, string> p in parameters)
        {
            form.AddField(p.Key,p.Value);
        }
        
        WWW www = new WWW(urlApi, form);
        yield return www;
        
        string answer = string.Empty;
        if (www.error == null)
        {
            answer = www.text;
        } 
        else 
        {
            // Failures are still delivered to the callback, marked by the "ERROR: " prefix.
            answer = "ERROR: " + www.error;
        }

        Debug.Log ("HTTP Answer: " + answer);
        if (callbackFuncMem != null)
        {
            callbackFuncMem (answer);
        }
    }
}
