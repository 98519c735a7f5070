/*
 * Sets up one map level icon from its one-based level_index. It names the object, writes the
 * number into its text child, and picks star and icon sprites from the saved level data and the
 * last unlocked level. When fbId is set, it keeps one of two portrait frames and asks
 * FacebookIconLoader for the picture. The loader calls EventGetIcon back, which builds a sprite
 * from the texture and places it in the kept frame, reading iconIsRight as Start left it. Pressing
 * the icon asks the MapInterfaceController on "GuiCamera" to show this level's info window, so
 * level_index must be set before Start runs.
 */
using UnityEngine;

public class LevelInfoController : MonoBehaviour {
	
	public int level_index = -1;
	public bool locked = false;
	
	public string fbId = string.Empty;
	bool iconIsRight = false;
	
	void Start () {
		// Three-digit padding, e.g. level_index 7 gives "level007"; other scripts find icons by
		// exactly this name.
		this.name = "level" + string.Format("{0:000}", level_index );
		
		Transform tf_text = transform.FindChild("level_text");
		if(tf_text != null)
		{
			tf_text.GetComponent<MySpriteFont>().text = level_index.ToString();
		}
		
		Transform tf_stars = transform.FindChild("stars");
		// levels is zero-based, so level 7 reads entry 6; slot 2 is the star count, e.g. 3 selects
		// the sprite "star3".
		if(tf_stars != null && level_index - 1 < Data.Instance.levelsData.levels.Count)
		{
			int stars_count = Data.Instance.levelsData.levels[level_index-1][2];
			string stars = "star" + stars_count;
			tf_stars.GetComponent<tk2dSprite>().SetSprite( stars );
		}
		
		Transform tf_icon = this.transform;
		if(tf_icon != null)
		{
			string anim = "level_icon_disabled";
			int lastLevel = THHelper.GetLastUnlockedLevel();
			// Trace with a last unlocked level of 4: icon 5 is current, icons 1 to 4 are
			// completed, and icons 6 and up stay disabled.
			if(lastLevel == level_index-1)
			{
				anim = "level_icon_current";
			}
			else if(level_index - 1 < lastLevel)
			{
				anim = "level_icon_completed";
			}
			tf_icon.GetComponent<tk2dSprite>().SetSprite(anim);
		}
		
		// Without an fbId both frames go; with one, only the frame that does not match the
		// player's own Facebook id survives.
		if(fbId == string.Empty)
		{
			GameObject.Destroy( transform.FindChild("icon_other").gameObject );
			GameObject.Destroy( transform.FindChild("icon_you").gameObject );
		}
		else
		{
			string removedFrame = (fbId == Data.Instance.profileData.FacebookId ) ? "icon_other": "icon_you";
			GameObject.Destroy( transform.FindChild(removedFrame).gameObject );

			string keptFrame = (fbId != Data.Instance.profileData.FacebookId ) ? "icon_other": "icon_you";
			// Icons left of x 160 mirror the kept frame to the other side and switch to its
			// "_right" sprite; iconIsRight then shifts the portrait in EventGetIcon.
			if(transform.position.x < 160)
			{
				Transform tf = transform.FindChild(keptFrame);
				if(tf!=null)
				{
					Vector3 pos = tf.transform.localPosition;
					pos.x = -pos.x;
					tf.transform.localPosition = pos;
					tf.GetComponent<tk2dSprite>().SetSprite(keptFrame + "_right");
				}
				
				iconIsRight = true;
			}
			
            if (FacebookIconLoader.thisLink)
            {
                FacebookIconLoader.thisLink.SetupIcon(fbId, EventGetIcon);
            }
			
		}
		
		GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
	}
	
	void EventGetIcon(string fbID, Texture2D tex)
   	{
		tk2dSpriteCollectionSize size = tk2dSpriteCollectionSize.Explicit(480, 960);
		Rect spriteRect = new Rect(0, 0, tex.width, tex.height);
		Vector2 newSpriteCenter = new Vector2(spriteRect.width/2, spriteRect.height/2);
		GameObject icon = tk2dSprite.CreateFromTexture(tex, size, spriteRect, newSpriteCenter);
	   
		icon.name = "icon_img";
		icon.layer = 8;
			
		// Uses the same comparison as Start, so the portrait always lands in the frame that was
		// kept.
		string iconName = (fbId == Data.Instance.profileData.FacebookId) ? "icon_you": "icon_other";

		icon.transform.parent = this.transform.FindChild(iconName);
		icon.transform.parent.gameObject.layer = 8;
			
		// x is -3, or 4 when the frame was mirrored; z -0.02 sets the picture just in front of its
		// frame.
		icon.transform.localPosition = new Vector3(-3 + ((iconIsRight)?7:0),-10, -0.02f);

		Vector3 pos = icon.transform.parent.localPosition;
		// The frame itself is pulled forward to z -0.1 so frame and picture draw above nearby map
		// sprites.
		pos.z = -0.1f;
		icon.transform.parent.localPosition = pos;
	}
	
	private void HandleButtonPressedEvent(tk2dButton source)
	{
		GameObject go = GameObject.Find("GuiCamera");
		go.GetComponent<MapInterfaceController>().ShowLevelInfo(level_index);
	}
	
	void Update () {
	}
}
