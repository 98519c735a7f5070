// Stand-in for 2D Toolkit: tk2dAnimatedSprite plays named clips of a fixed length and reports their end.
using UnityEngine;

public class tk2dAnimatedSprite : tk2dSprite
{
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);

	// Every clip lasts this long in engine time.
	const float ClipLength = 0.5f;

	public AnimationCompleteDelegate animationCompleteDelegate;

	float clipTime;
	bool playing;
	bool paused;

	public tk2dSpriteDefinition CurrentSprite
	{
		get { return new tk2dSpriteDefinition(spriteName); }
	}

	public void Play(string name)
	{
		clipTime = 0f;
		playing = true;
	}

	public void Pause()
	{
		paused = true;
	}

	public void Resume()
	{
		paused = false;
	}

	void Update()
	{
		if (!playing || paused)
			return;
		clipTime += Time.deltaTime;
		if (clipTime < ClipLength)
			return;
		playing = false;
		if (animationCompleteDelegate != null)
			animationCompleteDelegate(this, 0);
	}
}

public class tk2dSpriteDefinition
{
	public string name;

	public tk2dSpriteDefinition(string name)
	{
		this.name = name;
	}
}
