/*
 * Starts the Facebook plug-in login and registers with the plug-in receiver. The receiver calls
 * StatusNow with the login result and getFriendsHandler with the friends reply. The handler stores
 * the reply's data list and asks the icon loader for each friend's picture. It then destroys this
 * object, and OnDestroy clears the receiver's link.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacebookConnect : MonoBehaviour
{
    float TimeStart;

    public float Delay = 2f;

    public static string appID = "YOUR_FACEBOOK_APP_ID";
    public static string[] permissions = new string[] {"publish_stream", "read_friendlists"};

    public delegate void FacebookConnectionUpdate(bool connect, string id);

    public event FacebookConnectionUpdate Status;

    // The friends of the last friends reply, each with "id" and "name", for the invite window.
    public static List<object> friends = new List<object>();

    void Start()
    {
        TimeStart = Time.time;

        UnityGameObjectReceiverIAB2.facebookConnect = this;

        FacebookUnityPlugin.Login();
    }

    public void StatusNow(bool success, string id)
    {
        // Subscribers are optional; with none, the result is dropped.
        if (Status != null) Status(success, id);
    }

    public void getFriendsHandler(string error, object result)
    {
        if (error != null)
        {
            Debug.LogError(error);
        }
        else
        {
            Prime31.Utils.logObject(result);

            Dictionary<string, object> dic = result as Dictionary<string, object>;
            // Expects the reply to be a dictionary holding a "data" list. The static friends list
            // is replaced by that list, not merged with it.
            List<object> friendsList = dic["data"] as List<object>;
            friends = friendsList;

            Debug.Log("List<object> friendsList: ");
            Prime31.Utils.logObject(result);

            FacebookIconLoader loader = FacebookIconLoader.thisLink;

            foreach (object friend in friendsList)
            {
                Dictionary<string, object> dict = friend as Dictionary<string, object>;
                // Entries that are not dictionaries are skipped. Icons are requested only when an
                // icon loader exists.
                if (dict != null)
                {
                    string friendId = dict["id"].ToString();
                    string friendName = dict["name"].ToString();

                    Debug.Log("Friend name: " + friendName + ", friend id: " + friendId);

                    if (loader != null)
                    {
                        loader.SetupIcon(friendId);
                    }
                }
            }
        }
		
		// Runs after both an error and a success, so each object serves a single friends reply.
		DestroyObject(gameObject);
    }

    void OnDestroy()
    {
        UnityGameObjectReceiverIAB2.facebookConnect = null;
    }
}
