/*
 * Keeps a list, surviving scene loads, of Facebook profile pictures keyed by id. The first
 * instance to start is kept across scene loads, and any later instance destroys itself. SetupIcon
 * tries a cached JPEG under persistentDataPath/facebook_icons and otherwise downloads the picture
 * and writes its bytes there. Either way it stores the texture through AddIcon and calls the
 * optional handler, and GetIconTex looks textures up by id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FacebookIconLoader : MonoBehaviour
{
	
	[Serializable]
	public class FacebookIcon
	{
		public string id;
		public Texture2D icon;
	}
	
	public List<FacebookIcon> facebookIconsList;
	
	static public FacebookIconLoader thisLink;
	
	
	private static bool alreadyExist = false;
	
	void Start()
	{
		if (FacebookIconLoader.alreadyExist )
		{
			Destroy(this.gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		FacebookIconLoader.alreadyExist = true;
		
		thisLink = this;
		
		if (!Data.Instance.profileData.isFacebookConnected)
		{
			return;
		}
		
		SetupIcon(Data.Instance.profileData.FacebookId, setupHandler);
	}
	
	void setupHandler(string fbId, Texture2D t)
	{
	}
	
	public void SetupIcon(string fbId)
	{
		SetupIcon(fbId, null);
	}
	
	public void SetupIcon(string fbId, System.Action<string, Texture2D> handler)
	{
		string fileName = Application.persistentDataPath + "/facebook_icons/" + fbId + ".jpg";
		Texture2D texture = THHelper.LoadFromFile(fileName);
		
		if(texture == null)
		{
			StartCoroutine(LoadIconFromFacebook(fbId, handler));
		}
		else 
		{
			AddIcon(fbId, texture);
			if(handler != null)
			{
				handler(fbId, texture);
			}
		}
	}
	
	IEnumerator LoadIconFromFacebook(string fbId, System.Action<string, Texture2D> handler)
	{
		string url = "http://graph.facebook.com/" + fbId + "/picture";
		
		WWW www = new WWW(url);
		yield return www;
		// On a failed download nothing is cached or stored, and the handler is never called.
		if (www.error != null)
		{
			yield break;
		}

        // LoadImageIntoTexture replaces this 128×128 placeholder with the downloaded image and its
        // size.
        Texture2D texIconWWW = new Texture2D(128, 128, TextureFormat.ARGB32, false);
        www.LoadImageIntoTexture(texIconWWW);

        Texture2D texIcon = texIconWWW;
		
		string facebook_icons_folder = Application.persistentDataPath + "/facebook_icons";
		if(!System.IO.Directory.Exists(facebook_icons_folder))
		{
			System.IO.Directory.CreateDirectory(facebook_icons_folder);
		}

        System.IO.File.WriteAllBytes(facebook_icons_folder + "/" + fbId + ".jpg", www.bytes);
		
		AddIcon(fbId, texIcon);
		
		if(handler != null)
		{
			handler(fbId, texIcon);
		}
	}
	
	/// <summary>
	/// Replaces the texture of an existing id instead of adding a second entry, so ids stay unique.
	/// </summary>
	void AddIcon(string fbId, Texture2D icon)
	{
		foreach(FacebookIcon facebookIcon in facebookIconsList)
		{
			if(facebookIcon.id == fbId)
			{
				facebookIcon.icon = icon;
				return;
			}
		}
		
		FacebookIcon newFaceIcon = new FacebookIcon();
		newFaceIcon.id = fbId;
		newFaceIcon.icon = icon;
		facebookIconsList.Add(newFaceIcon);
	}
	
	public Texture2D GetIconTex(string fbId)
	{
		foreach(FacebookIcon facebookIcon in facebookIconsList)
		{
			if(facebookIcon.id == fbId)
			{
				return facebookIcon.icon;
			}
		}
		
		return null;
	}
}
