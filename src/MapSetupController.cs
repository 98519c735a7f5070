/*
 * Builds the map scene. It loads the map description into Data, grows the saved level list to
 * cover every level the map names, unlocks the first level of blocks that have earned it, and
 * saves. It then creates the background sprites, a fog sprite over each fully locked block, and
 * one LevelIcon prefab per map level. Each icon gets its one-based level_index and its locked
 * flag. The level right after the last unlocked one also gets the player's Facebook id when
 * Facebook is connected, and LevelInfoController reads these in its Start.
 */
using UnityEngine;

using Core.Render;

public class MapSetupController : MonoBehaviour {
	
	public int lastOpenedLevel = 1;
	public int goToLevelNow = -1;
	
	void Awake ()
    {
		// Done in Awake so the icons exist before MapMoveController and MoveToNextLevel look them
		// up by name in their Start.
		Data.Instance.levelsData.currentLevel = -1;
		Data.Instance.levelsData.map_data = THHelper.ParseLastMap();
		SetupAndUnlockLevels();
	}
	
	void SetupAndUnlockLevels()
	{
		// sz ends as the larger of the saved count and the highest map index; e.g. 20 saved
		// entries and a map naming level 35 add 15 entries.
		int sz = Data.Instance.levelsData.levels.Count;
		for(int i = 0; i < Data.Instance.levelsData.map_data.level_blocks.Count; i++)
		{
			for(int j = 0; j < Data.Instance.levelsData.map_data.level_blocks[i].levels.Count; j++)
			{
				if(Data.Instance.levelsData.map_data.level_blocks[i].levels[j].index > sz)
				{
					sz = Data.Instance.levelsData.map_data.level_blocks[i].levels[j].index;
				}
			}
		}
		if(sz > Data.Instance.levelsData.levels.Count)
		{
			int missing = sz - Data.Instance.levelsData.levels.Count;
			for(int i = 0; i < missing; i++)
			{
				// New entries are five zeros, as LevelsData makes them; slot 0 is the unlocked
				// flag and slot 2 the star count.
				int[] levelEntry = new int[5];
				Data.Instance.levelsData.levels.Add(levelEntry);
			}
		}
		
		// A block after the first whose levels are all locked opens its first level once the level
		// before it is won and the stars of the blocks before it reach its unlock_stars.
		int starsBefore = 0;
		for(int i = 0; i < Data.Instance.levelsData.map_data.level_blocks.Count; i++)
		{
			LevelsData.MapData.LevelsBlock lb = Data.Instance.levelsData.map_data.level_blocks[i];
			// Entry index - 2 is the level just before the block's first one: a block starting at
			// level 21 checks entry 19, level 20, for at least one star.
			if(i > 0 && lb.levels.Count > 0 && IsBlockLocked(lb) && Data.Instance.levelsData.levels[lb.levels[0].index - 2][2] > 0 && starsBefore >= lb.unlock_stars)
			{
				Data.Instance.levelsData.levels[lb.levels[0].index - 1][0] = 1;
				// Only the first block opened this way is recorded, as a zero-based index.
				if(Data.Instance.levelsData.firstNowUnlockedLevel == -1)
				{
					Data.Instance.levelsData.firstNowUnlockedLevel = lb.levels[0].index - 1;
				}
			}
			// Stars are added after the check, so each block is compared only with the blocks
			// before it.
			starsBefore += CountStarsInLevelBlock(lb);
		}
		
		Data.Instance.Save();
		
		tk2dSpriteCollectionSize size = tk2dSpriteCollectionSize.Explicit(480, 960);
		Transform tfLevels = transform.FindChild("levels");
		Transform tfBacks = transform.FindChild("backs");
		
		for(int i = 0; i < Data.Instance.levelsData.map_data.backs.Count; i++)
		{
			LevelsData.MapData.Back back = Data.Instance.levelsData.map_data.backs[i];
			Texture2D tex = THHelper.LoadTexture(back.map_back_filename, back.map_back_filename, true);
			if(tex!=null)
			{
				Rect spriteRect = new Rect(0, 0, tex.width, tex.height);
				Vector2 newSpriteCenter = new Vector2(spriteRect.width/2, spriteRect.height/2);
				
				GameObject go = tk2dSprite.CreateFromTexture(tex, size, spriteRect, newSpriteCenter);
				go.name = "back"+ string.Format("{0:00}", i);
				
				go.transform.parent = tfBacks;
				// Each later back sits 0.001 nearer the camera, so overlaps draw in order.
				go.transform.localPosition = new Vector3(back.x, back.y, 0 -i*0.001f);
			}
		}
		for(int i = 0; i < Data.Instance.levelsData.map_data.level_blocks.Count; i++)
		{
			LevelsData.MapData.LevelsBlock lb = Data.Instance.levelsData.map_data.level_blocks[i];
			bool show_fog = IsBlockLocked(lb);
			if(show_fog)
			{
				Texture2D tex = THHelper.LoadTexture(Data.Instance.levelsData.map_data.fog_filename, Data.Instance.levelsData.map_data.fog_filename, true);
				if(tex!=null)
				{
					Rect spriteRect = new Rect(0, 0, tex.width, tex.height);
					Vector2 newSpriteCenter = new Vector2(spriteRect.width/2, spriteRect.height/2);
					
					GameObject go = tk2dSprite.CreateFromTexture(tex, size, spriteRect, newSpriteCenter);
					go.name = "fog"+ string.Format("{0:00}", i);
					
					go.transform.parent = tfBacks;
					// Fog at z -15.5 or less draws in front of both backs and icons (z -0.01),
					// with later blocks slightly nearer.
					go.transform.localPosition = new Vector3(lb.fog_x, lb.fog_y, 0 -15.5f-i*0.01f);
				}
			}
			
			for(int j = 0; j < lb.levels.Count; j++)
			{ 
				int index = lb.levels[j].index;
				bool loked = Data.Instance.levelsData.levels[index-1][0]==0;
				Vector3 pos = new Vector3(lb.levels[j].x, lb.levels[j].y, -0.01f);
				GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/LevelIcon"), pos, new Quaternion()) as GameObject;
				if(go != null)
				{
					go.name = "level"+ string.Format("{0:000}", index);
					go.transform.parent = tfLevels;
					go.GetComponent<LevelInfoController>().level_index = index;
					go.GetComponent<LevelInfoController>().locked = loked;
					
					int lastLevel = THHelper.GetLastUnlockedLevel();
					// Only the icon at lastLevel+1 gets an id, the same icon LevelInfoController
					// draws as current.
					string fbId = (index == lastLevel+1 && Data.Instance.profileData.isFacebookConnected)?Data.Instance.profileData.FacebookId:string.Empty;
					go.GetComponent<LevelInfoController>().fbId = fbId;
				}
			}
		}
	}
	
	
	/// <summary>
	/// A block counts as locked when no level has its unlocked flag at 1; an empty block counts as
	/// locked.
	/// </summary>
	bool IsBlockLocked(LevelsData.MapData.LevelsBlock lb)
	{
		for(int j = 0; j < lb.levels.Count; j++)
		{
			if(Data.Instance.levelsData.levels[lb.levels[j].index - 1][0]==1)
			{
				return false;
			}
		}
		return true;
	}
	
	int CountStarsInLevelBlock(LevelsData.MapData.LevelsBlock lb)
	{
		int cnt = 0;
		// A null block contributes no stars.
		if(lb == null)
			return cnt;
		for(int i = 0; i < lb.levels.Count; i++)
		{
			cnt += Data.Instance.levelsData.levels[lb.levels[i].index-1][2];
		}
		return cnt;
	}
}
