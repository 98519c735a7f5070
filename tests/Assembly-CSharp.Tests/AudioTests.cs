/*
 * Drives the headless engine as the game would: each test resets the world with GameWorld.Fresh,
 * registers scene builders by name, loads scenes and runs fixed frame counts, then checks
 * AudioSource players found by the GameObject named after each clip. A volume checked inside a
 * range catches a fade midway, and a later exact value or a null player shows that the fade ended.
 * Static flags in AudioController and GnomeAnimSound are set through reflection first, so each
 * test starts from a known sound state.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Music and sounds: BackGroundAudio (kept from "loading" on), AudioController players tagged
/// "AudioController", and GameAudio's players following the sound and music settings. The clips
/// are missing art, so Resources gives blank ones.
/// </summary>
public class AudioTests
{
	/// <summary>
	/// Finds the player through its GameObject, which is named after the clip, and gives null when
	/// there is none, so a caller that reads a member at once expects it to exist.
	/// </summary>
	static AudioSource Player(string clip)
	{
		GameObject go = GameObject.Find(clip);
		return go != null ? go.GetComponent<AudioSource>() : null;
	}

	static void LoadLevel(string name, int frames)
	{
		Application.LoadLevel(name);
		EngineHost.RunFrames(frames);
	}

	[Fact]
	public void MenuThemeOutsideTheLevelGameThemeInItAndTheOtherFadesOut()
	{
		GameWorld.Fresh();
		Data.Instance.music_enabled = true;
		EngineHost.RegisterScene("loading", delegate { new GameObject("BackGroundAudio").AddComponent<BackGroundAudio>(); });
		EngineHost.RegisterScene("map", null);
		EngineHost.RegisterScene("level_new", null);

		EngineHost.LoadScene("loading");
		// Seventy frames let the menu theme start and reach full volume before the first check.
		EngineHost.RunFrames(70);
		AudioSource menu = Player(BackGroundAudio.audioNameMenu);
		Assert.True(menu.loop);
		Assert.Equal(1f, menu.volume);

		LoadLevel("map", 70);
		// The same player is there after the map load, so the menu music is carried over rather
		// than started again.
		Assert.Same(menu, Player(BackGroundAudio.audioNameMenu));

		LoadLevel("level_new", 10);
		// Ten frames into the level the menu music is still fading out; sixty more have removed
		// its player and started the looping game theme.
		Assert.InRange(menu.volume, 0.01f, 0.9f);
		EngineHost.RunFrames(60);
		Assert.Null(Player(BackGroundAudio.audioNameMenu));
		Assert.True(Player(BackGroundAudio.audioNameGame).loop);

		LoadLevel("map", 70);
		Assert.Null(Player(BackGroundAudio.audioNameGame));
		Assert.Equal(1f, Player(BackGroundAudio.audioNameMenu).volume);
	}

	[Fact]
	public void AudioControllerFadesTheMenuMusicInAndOutAroundTheLevel()
	{
		GameWorld.Fresh();
		Data.Instance.music_enabled = true;
		// A new process: no menu music playing yet.
		typeof(AudioController).GetField("ISMINE", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		AudioClip menuClip = (AudioClip)Resources.Load("ResourcesAudio/" + BackGroundAudio.audioNameMenu, typeof(AudioClip));
		EngineHost.RegisterScene("map", delegate
		{
			GameObject music = new GameObject("Music");
			music.tag = "AudioController";
			music.AddComponent<AudioSource>();
			AudioController controller = music.AddComponent<AudioController>();
			controller.is_menu = true;
			controller.menu_clip = menuClip;
		});
		EngineHost.RegisterScene("level_new", null);

		EngineHost.LoadScene("map");
		EngineHost.RunFrames(60);
		AudioSource source = GameObject.Find("Music").GetComponent<AudioSource>();
		Assert.Same(menuClip, source.clip);
		// Sixty frames in, the menu music is partway through its fade-in; after sixty more it is
		// at full volume.
		Assert.InRange(source.volume, 0.5f, 0.7f);
		EngineHost.RunFrames(60);
		Assert.Equal(1f, source.volume);

		LoadLevel("level_new", 20);
		Assert.InRange(source.volume, 0.15f, 0.9f);
		EngineHost.RunFrames(20);
		Assert.Null(GameObject.Find("Music"));

		LoadLevel("map", 2);
		source = GameObject.Find("Music").GetComponent<AudioSource>();
		Assert.Same(menuClip, source.clip);
		// Menu music already plays: the next menu scene's player leaves and this one plays on.
		LoadLevel("map", 2);
		Assert.Same(source, GameObject.Find("Music").GetComponent<AudioSource>());
	}

	[Fact]
	public void ASoundOnTheCallersPlayerLeavesThatPlayerWhenItEnds()
	{
		GameWorld.Fresh();
		GameObject snd = new GameObject("soundLevelComplete");
		HelperAudio helper = GameAudio.Play("HighScore", snd.AddComponent<AudioSource>());
		EngineHost.RunFrames(40);
		// For an engine Object, == counts a destroyed one as null even though the reference
		// remains, and Assert.Null would not see that.
		Assert.True(helper == null);
		Assert.False(snd == null);
	}

	[Fact]
	public void SoundsAndMusicFollowTheirSettings()
	{
		GameWorld.Fresh();
		Data.Instance.sounds_enabled = false;
		Data.Instance.music_enabled = false;
		typeof(GnomeAnimSound).GetField("soundActive", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		GameObject gnome = new GameObject("gnome");
		gnome.AddComponent<tk2dAnimatedSprite>().SetSprite("gnom_work_0002");
		gnome.AddComponent<GnomeAnimSound>();
		HelperAudio music = GameAudio.Play(BackGroundAudio.audioNameGame, true, true);
		EngineHost.RunFrames(2);

		// Either dig sound may be the one playing, so both names are tried.
		AudioSource dig = Player("dig 01") ?? Player("dig 02");
		Assert.Equal(0f, dig.volume);
		Assert.Equal(0f, music.Audio.volume);

		Data.Instance.sounds_enabled = true;
		// One frame is enough for the sound volume to follow its setting, while the music stays
		// silent until its own setting changes.
		EngineHost.Frame();
		Assert.Equal(1f, dig.volume);
		Assert.Equal(0f, music.Audio.volume);

		Data.Instance.music_enabled = true;
		EngineHost.RunFrames(30);
		Assert.Equal(1f, music.Audio.volume);
		Assert.Null(Player("dig 01") ?? Player("dig 02"));
	}
}
