/*
 * Gnome block with an animated sprite that cycles through idle, work, smile and sad animations on
 * timers and finally walks off the field. Start picks one of three gnome variants; its suffix is
 * added to every animation name and also selects per-animation position offsets. Update counts
 * wait_gnome down and switches animations, holding sad while the block's obstacle lock is on, and
 * a locked gnome only matches when a neighbour of the trapped colour is destroyed. Once the gnome
 * is removed from the data it raises its leave events, walks down and then sideways with iTween,
 * and destroys itself. EventManager events can pause the sprite, make the gnome smile or switch it
 * to the final sad pose.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
public class GnomeController : BaseBlock {
    
    /// <summary>
    /// Shared by all gnomes and built by the first Start. Keys are variant suffixes ("" for variant
    /// 1); values map animation names to offsets added to the base sprite position.
    /// </summary>
    static Dictionary<string, Dictionary<string, Vector2>> animOffsets = null;
    
    tk2dAnimatedSprite anim_sprite;
    
    string random_gnome = string.Empty;
    
    /// <summary>
    /// Seconds left before Update changes the animation.
    /// </summary>
    float wait_gnome = 0;
    
    string current_anim = string.Empty;
    
    /// <summary>
    /// Set once the end-of-match sad pose or the walk-off begins; from then on the timer no longer
    /// changes the animation.
    /// </summary>
    bool complead_anim_play = false;
    
    /// <summary>
    /// Makes the switch from the starting sad pose to idle after unlocking happen only once.
    /// </summary>
    bool unlock_gnome = false;
    
    void GnomeEscaped(object obj) {
        // Only an active gnome that is not already ending reacts, smiling for two seconds.
        if (!complead_anim_play && GetStatus == BlockStatus.Active) {
            PlayAnimation("smile");
            wait_gnome = 2.0f;
        }
    }

    void EndMatch(object obj) {
        if (!complead_anim_play) {
            complead_anim_play = true;
            PlayAnimation("sad");
        }
    }

    static GameObject goGameField = null;

	public static System.Object GnomeAnimation = null;

    /// <summary>
    /// While true, Update returns at once and the sprite stays paused.
    /// </summary>
    bool locketGnome = false;
    /// <summary>
    /// Makes sure GnomeDel and GnomStartForward are raised at most once, even if DelBlockInData
    /// runs again.
    /// </summary>
    bool _leaveEventsSent = false;

    void ChangeStatusGnome(System.Object obj)
    {
        // The payload must be a boxed bool; any other type throws InvalidCastException when
        // unboxed.
        bool status = (bool)obj;
        locketGnome = status;
        if (anim_sprite != null)
        {
            if (status == true)
            {
                anim_sprite.Pause();
            }
            else
            {
                anim_sprite.Resume();
            }
        }
    }

    void Awake()
    {
        // Registered in Awake, which runs before Start, unlike the other listeners, which are
        // added in Start.
        EventManager.ListenEvent("ChangeStatusGnome", ChangeStatusGnome);
    }
    
    void Start() {
		InitButton();

        EventManager.ListenEvent("escapedgnome", GnomeEscaped);
        EventManager.ListenEvent("CompleadGameRM", EndMatch);

        if (goGameField == null)
        {
            goGameField = GameObject.Find("GameField");
        }
        if (animOffsets == null) {
            animOffsets = new Dictionary<string, Dictionary<string, Vector2>>() {
                {"", new Dictionary<string, Vector2>() {
                        {"idle", new Vector2(0, -10)},
                        {"work", new Vector2(0, -20)},
                        {"smile", new Vector2(0, -11)},
                        {"sad", new Vector2(0, -6)}

                    }
                },
                {"2", new Dictionary<string, Vector2>() {
                        {"idle", new Vector2(0, -12)},
                        {"work", new Vector2(0, -12)},
                        {"smile", new Vector2(0, -12)}
                    }
                }
                ,
                {"3", new Dictionary<string, Vector2>() {
                        {"idle", new Vector2(0, -15)},
                        {"work", new Vector2(0, -15)},
                        {"smile", new Vector2(0, -15)}
                    }
                }
            };
        }
        
		// The prefab is loaded once and kept in a static for all gnomes; if loading fails,
		// anim_sprite stays null and PlayAnimation does nothing.
		if (GnomeAnimation == null)
			GnomeAnimation = Resources.Load("Prefabs/gameplay2/gnome_anim");
		
		if (GnomeAnimation != null) {
			GameObject anim_gnome = Object.Instantiate((GameObject)GnomeAnimation) as GameObject;
			anim_gnome.transform.parent = transform;
            // Base position sits lower by half of LevelsData.OFFSET_Y; PlayAnimation applies this
            // base again, plus the variant offset, on every change.
            anim_gnome.transform.localPosition = new Vector3(0, -(LevelsData.OFFSET_Y/2), 0);
			anim_gnome.transform.localRotation = Quaternion.identity;
			anim_sprite = anim_gnome.GetComponent<tk2dAnimatedSprite>();
		}
		
        // Integer Range excludes its upper bound, so this gives 1, 2 or 3. Variant 1 uses the
        // empty suffix, so idle plays "idle" for variant 1 and "idle3" for variant 3.
        random_gnome = (UnityEngine.Random.Range(1, 4)).ToString();
        if (random_gnome == "1")
        { random_gnome = string.Empty;  }
        
        if (GetObstacles.GetLockMatch)
        { PlayAnimation("sad");  }
        else
        { PlayAnimation("idle"); }

        // The first idle spell lasts a whole number of seconds from 6 to 15.
        wait_gnome = UnityEngine.Random.Range(6, 16);

        BoxCollider c = GetComponent<BoxCollider>();
        if (c != null) {
            // A fixed 65 by 65 collider receives the clicks handled in OnMouseDown.
            c.size = new Vector3(65, 65, 0);
        }
    }
    
    void Update() {
        if (locketGnome == true)
            return;

        // Once the lock is released, the sad pose set in Start turns into idle a single time.
        if (current_anim == "sad" && !GetObstacles.GetLockMatch && !unlock_gnome) {
            unlock_gnome = true;
            PlayAnimation("idle");
        }
        if (!complead_anim_play) {
            wait_gnome -= Time.deltaTime;
            // When the timer runs out, a work, sad or smile pose goes back to idle for another 6
            // to 15 s, unless the gnome is locked. While locked it stays sad and the timer is not
            // reset, so this branch runs again every frame. Any other pose, such as idle, starts a
            // 5 s work pose.
            if (wait_gnome <= 0) {
                if (current_anim == "work" || current_anim == "sad" || current_anim == "smile") {
                    if (!GetObstacles.GetLockMatch) {
                        PlayAnimation("idle");
                        wait_gnome = UnityEngine.Random.Range(6, 16);
                    }
                    else {
                        if (current_anim != "sad")
                            PlayAnimation("sad");
                    }
                } else {
                    wait_gnome = 5;
                    PlayAnimation("work");
                }
            } 
        }
    }
    
    public void PlayAnimation(string anim) {
        if (anim_sprite != null)
        {
            current_anim = anim;
            anim_sprite.Play(anim + random_gnome);
            // Example: variant "2" playing work ends at (0, -OFFSET_Y/2 - 12). Only variant 1 has
            // a sad entry, and no variant has a walk entry, so those cases use the plain base
            // position.
            Vector3 pos = new Vector3(0, -(LevelsData.OFFSET_Y / 2), 0);

            if (animOffsets.ContainsKey(random_gnome)
                && animOffsets[random_gnome].ContainsKey(anim)) {
                    pos.x += animOffsets[random_gnome][anim].x;
                    pos.y += animOffsets[random_gnome][anim].y;
            }
            anim_sprite.gameObject.transform.localPosition = pos;
        }
    }
    
    void OnMouseDown() {
        if (!GetObstacles.GetLockMatch) {
            PlayAnimation("smile");
            wait_gnome = 2.0f;
        }
    }

    /// <summary>
    /// Starts the walk-off instead of destroying the object at once; complead_anim_play keeps the
    /// timers from replacing the walk animation.
    /// </summary>
    protected override void DelBlockInData()
    {
        if (!_leaveEventsSent)
        {
            _leaveEventsSent = true;
            EventManager.CreateEvent("GnomeDel", this);
            EventManager.CreateEvent("GnomStartForward", this);
        }
        // Raised on every call; other gnomes listening for escapedgnome smile for two seconds if
        // they are still active.
        EventManager.CreateEvent("escapedgnome", this);
        complead_anim_play = true;

        PlayAnimation("walk");
        MoveCompleadAnim();
    }

    void MoveCompleadAnim() {
        // Detached from its parent, so moving the field no longer carries the gnome along.
        transform.parent = null;
        Vector3 pos = transform.position;
        pos.z = -10;
        transform.position = pos;

        // Target y scales with the field's x scale: at a scale of 0.5 the gnome walks down to y
        // -132.5, and with no GameField object it walks to -265.
        pos.y = -265 * (goGameField == null ? 1f : goGameField.transform.localScale.x);

        iTween.MoveTo(gameObject, iTween.Hash(
            "position", pos,
            "oncomplete", "CompleadMove1",
            "oncompletetarget", gameObject,
            "easetype", "linear",
            "isLocal", true,
            "speed", 200
        ));
    }

    void CompleadMove1() {
        Vector3 pos = transform.position;
        // Second leg keeps y and slides to x 350 at the same speed; CompleadMove2 then raises
        // GnomStartForwardEnd and destroys the object.
        pos.x = 350;
        iTween.MoveTo(gameObject, iTween.Hash(
            "position", pos,
            "oncomplete", "CompleadMove2",
            "oncompletetarget", gameObject,
            "easetype", "linear",
            "isLocal", false,
            "speed", 200
        ));
    }

    void CompleadMove2() {
        EventManager.CreateEvent("GnomStartForwardEnd", this);
        DestroyObject(gameObject);
    }

    protected override bool ISDElBlock() {
        return false;
    }

    /// <summary>
    /// Counts as a match only while locked and only when a destroyable neighbour has the colour in
    /// Data.ColorTrapped.
    /// </summary>
    protected override bool CheckMatch() {
        if (GetObstacles.GetLockMatch) {
            BaseBlock[] neighors = GetNeighoringBlock();
            for (int i = 0; i < neighors.Length; i++) {
                if (neighors[i].CheckDestroy() && neighors[i].Data.color == Data.ColorTrapped) {
                    return true;
                }
            }
            return false;
        } else {
            return false;
        }
    }

    protected override void DelBlock(bool startblock, bool searchneighbors) {
        if (!GetObstacles.GetLockMatch) return;
        // Calls that are not the starting block only move the lock on by one step.
        if (!startblock) {
            GetObstacles.PreUnLock();
            return;
        }
        BaseBlock[] neighors = GetNeighoringBlock();

        // The lock moves on once per call, however many matching neighbours are removed.
        bool lockAdvanced = false;
        for (int i = 0; i < neighors.Length; i++) {
            if (neighors[i].CheckDestroy() && neighors[i].Data.color == Data.ColorTrapped) {
                if (!lockAdvanced) {
                    GetObstacles.PreUnLock();
                    lockAdvanced = true;
                }
                GPC.DelBlock(neighors[i]);
                neighors[i].DestroyObject(true, true);
            }
        }
    }

    protected override bool ISMove() {
        return true;
    }

    protected override bool UseDefaultMove() {
        return true;
    }

    protected override void OnCompleadMove() {
        // On reaching the bottom row unlocked, the gnome is removed along with any unbroken column
        // of unlocked gnomes straight above it. For example, gnomes at y 0, 1 and 2 with a normal
        // block at 3 remove three.
        if (Data.Y == 0 && !GetObstacles.GetLockMatch) {
            GPC.DelBlock(this);

            int i = 0;
            while (true) {
                var above = GPC.GetBlock(Data.X, Data.Y + 1 + i);
                if (above != null && above.Data.type == BlockData.BLOCK_TYPE.GNOME && !above.GetObstacles.GetLockMatch) {
                    GPC.DelBlock(above);
                    i++;
                    continue;
                }
                break;
            }
        }
    }
}
