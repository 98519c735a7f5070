/*
 * Plays sound effects and background music. BackGroundAudio outlives scene loads; on each load it
 * starts the menu or game music after two seconds and fades out and destroys the other track.
 * GameAudio loads clips by name from Resources/ResourcesAudio and either adds a HelperAudio to a
 * caller's AudioSource or creates a new object named after the clip. HelperAudio plays the clip,
 * mutes it when Data.Instance turns sounds or music off, follows later changes to those settings
 * in Update, and removes itself once a non-looping clip ends.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

using Object = UnityEngine.Object;

// BackGroundAudio
public class BackGroundAudio : MonoBehaviour
{
	public const string audioNameMenu = "Treasure Hunters_Theme Menu";
	public const string audioNameGame = "Treasure Hunters_Gnome's Fete";
	public const string nameGameScene = "level_new";

	HelperAudio gameHelperAudio;
	HelperAudio menuHelperAudio;

	string oldMap = string.Empty;
	string currentSoundName = string.Empty;

	void Start()
	{
		// Kept across scene loads so that OnLevelWasLoaded can run for every new scene.
		Application.DontDestroyOnLoad( gameObject );
		UpdateSoundInfo();
	}

	void OnLevelWasLoaded( int level )
	{
		UpdateSoundInfo();
	}

	/// <summary>
	/// The comparison with oldMap means the music changes only when the game scene is entered or
	/// left; the loading scene also starts the menu music. oldMap must be updated after these
	/// checks.
	/// </summary>
	void UpdateSoundInfo()
	{
		Debug.Log( "Sound Map: " + Application.loadedLevelName );

		// play game audio
		if ( Application.loadedLevelName == nameGameScene && oldMap != nameGameScene )
		{
			Debug.Log("Play Game");
			StartCoroutine( "PlayGameAudio" );
			currentSoundName = audioNameGame;
			FadeSoundHelper( menuHelperAudio, 0f, 10, true );
		}
		else if ( Application.loadedLevelName != nameGameScene && ( oldMap == nameGameScene || Application.loadedLevelName == "loading" ) )
		{
			Debug.Log("Play Menu");
			StartCoroutine( "PlayMenuAudio" );
			currentSoundName = audioNameMenu;
			FadeSoundHelper( gameHelperAudio, 0f, 10, true );
		}

		oldMap = Application.loadedLevelName;
	}

	/// <summary>
	/// After the two-second delay it plays only if currentSoundName still names this track, so a
	/// quick second scene change cancels the stale start. Any object with the same name is
	/// destroyed first so two copies don't play.
	/// </summary>
	IEnumerator PlayGameAudio()
	{
		yield return new WaitForSeconds( 2 );

		if ( currentSoundName == audioNameGame )
		{
			GameObject gm = GameObject.Find( audioNameGame );
			if ( gm != null )
				DestroyObject( gm );
			gameHelperAudio = GameAudio.Play( audioNameGame, true, true );
		}
	}

	IEnumerator PlayMenuAudio()
	{
		yield return new WaitForSeconds( 2 );

		if ( currentSoundName == audioNameMenu )
		{
			GameObject gm = GameObject.Find( audioNameMenu );
			if ( gm != null )
				DestroyObject( gm );
			menuHelperAudio = GameAudio.Play( audioNameMenu, true, true );
		}
	}


	/// <summary>
	/// The arguments are packed into a Hashtable because StartCoroutine with a method name takes a
	/// single object argument. A null helper means no fade and nothing is destroyed.
	/// </summary>
	public void FadeSoundHelper( HelperAudio helperAudio, float toVolue, float speedFade, bool del  ){
		Hashtable hashtable = new Hashtable();
		hashtable.Add( "helperAudio", helperAudio );
		hashtable.Add( "toVolue", toVolue );
		hashtable.Add( "speedFade", speedFade );
		hashtable.Add( "del", del );
		StartCoroutine( "FadeSound", hashtable );
	}

	IEnumerator FadeSound( Hashtable hashtable )
	{
		HelperAudio helperAudio = (HelperAudio)hashtable[ "helperAudio" ];
		float toVolue = (float)hashtable[ "toVolue" ];
		float speedFade = (float)hashtable[ "speedFade" ];
		bool del = (bool)hashtable[ "del" ];

		AudioSource audioSource = null;
		if ( helperAudio != null )
			audioSource = helperAudio.audio;

		if ( audioSource != null )
		{
			float volumeAudio = audioSource.volume;

			// The loop ends close to a target of 0 or 1 and then jumps to the exact value; for a
			// target between them it doesn't run and the volume is set at once. With speed 10 and
			// a deltaTime of 0.016, each step moves about 16% of the remaining gap and then waits
			// 0.1 s.
			while ( ( toVolue <= 0 && volumeAudio > 0.1f ) ||  ( toVolue >= 1 && volumeAudio < 0.9f ) )
			{
				volumeAudio = Mathf.Lerp( volumeAudio, toVolue, speedFade * Time.deltaTime );
				audioSource.volume = volumeAudio;
				yield return new WaitForSeconds(0.1f);
			}
			audioSource.volume = toVolue;
		}

		if ( del && helperAudio != null )
			DestroyObject( helperAudio.gameObject );
	}
}


// GameAudio
public static class GameAudio
{
	/// <summary>
	/// The HelperAudio is attached to the caller's object and isn't marked to survive scene loads.
	/// </summary>
	public static HelperAudio Play( string name, AudioSource _as )
	{
		AudioClip clip = GetClipInName( name );
		if ( clip == null )
			return null;
		HelperAudio helperAudio = _as.gameObject.AddComponent< HelperAudio >();
		helperAudio.Setup( _as, clip, false );
		return helperAudio;
	}

	public static HelperAudio Play( string name )
	{
		return _Play( name, false, false );
	}

	public static HelperAudio Play( string name, bool loop )
	{
		return _Play( name, loop, false );
	}

	public static HelperAudio Play( string name, bool loop, bool backGround )
	{
		return _Play( name, loop, backGround );
	}

	static HelperAudio _Play( string name, bool loop, bool backGround )
	{
		AudioClip clip = GetClipInName( name );
		if ( clip == null ) 
			return null;

		// The object takes the clip's name, which lets BackGroundAudio find an earlier copy and
		// destroy it.
		GameObject go = new GameObject();
		go.name = name;
		go.transform.position = Vector3.zero;
		HelperAudio helperAudio = go.AddComponent< HelperAudio >();
		Object.DontDestroyOnLoad( helperAudio );

		helperAudio.Setup( clip, loop, backGround );

		return helperAudio;
	}

	public static AudioClip GetClipInName( string name ){
		return LoadAudio( name );
	}

	/// <summary>
	/// Returns null when Resources holds no AudioClip under ResourcesAudio with this name; each
	/// caller then returns null.
	/// </summary>
	static AudioClip LoadAudio( string patch ){
		object audioObject = Resources.Load( "ResourcesAudio/" + patch, typeof( AudioClip ) );
		if( audioObject != null )
			return (audioObject as AudioClip);
		
		return null;
	}
}


// HelperAudio
public class HelperAudio : MonoBehaviour
{
	bool backGround;

	/// <summary>
	/// Returns the caller's AudioSource when Setup was given one; otherwise it uses this object's
	/// AudioSource, adding one if there is none.
	/// </summary>
	public AudioSource Audio
	{
		get
		{
			if ( audioSource != null )
				return audioSource;

			AudioSource source = GetComponent< AudioSource >();
			if ( source == null ) 
				source = gameObject.AddComponent< AudioSource >();
			
			return source;
		}
	}

	AudioSource audioSource;
	public void Setup( AudioSource _as, AudioClip clip, bool backGround ){
		this.backGround = backGround;
		audioSource = _as;
		Audio.clip = clip;
		StartCoroutine( "logic" );

		if ( !backGround )
		{
			if ( !Data.Instance.sounds_enabled )
				Audio.volume = 0;
		}
		else
		{
			if ( !Data.Instance.music_enabled )
				Audio.volume = 0;
		}
	}

	/// <summary>
	/// A null clip destroys the new object at once, so nothing plays.
	/// </summary>
	public void Setup( AudioClip sound, bool loop, bool backGround ){
		this.backGround = backGround;
		if ( sound == null )
		{
			DestroyObject( gameObject );
			return;
		}
		Audio.clip = sound;
		Audio.loop = loop;

		Application.DontDestroyOnLoad( gameObject );

		// The coroutine runs up to its first yield right away, so playback starts before the mute
		// checks below.
		StartCoroutine( "logic" );

		if ( !backGround )
		{
			if ( !Data.Instance.sounds_enabled )
				Audio.volume = 0;
		}
		else
		{
			if ( !Data.Instance.music_enabled )
				Audio.volume = 0;
		}
	}

	/// <summary>
	/// Non-looping sounds destroy their whole object after one clip length; on a caller's
	/// AudioSource only this HelperAudio goes.
	/// </summary>
	IEnumerator logic()
	{

		if ( !backGround )
		{
			if ( !Data.Instance.sounds_enabled )
				Audio.volume = 0;
		}
		else
		{
			if ( !Data.Instance.music_enabled )
				Audio.volume = 0;
		}

		Audio.Play();

		if ( !Audio.loop )
		{
			if ( Audio.clip != null )
				yield return new WaitForSeconds( Audio.clip.length );
			DestroyObject( audioSource != null ? (Object)this : gameObject );
		}
	}

	/// <summary>
	/// Both start false, so if a setting is on, the first Update sets the volume to 1. After that
	/// the volume changes only when a setting is switched.
	/// </summary>
	bool soundsEnabled, musicEnabled;
	void Update()
	{
		if ( Audio == null )
			return;

		if ( !backGround )
		{
			if ( soundsEnabled != Data.Instance.sounds_enabled )
			{
				soundsEnabled = Data.Instance.sounds_enabled;
				if ( soundsEnabled ) Audio.volume = 1;
				else Audio.volume = 0;
			}
		}
		else
		{
			if ( musicEnabled != Data.Instance.music_enabled )
			{
				musicEnabled = Data.Instance.music_enabled;
				if ( musicEnabled ) Audio.volume = 1;
				else Audio.volume = 0;
			}
		}
	}
}
