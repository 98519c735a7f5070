// Stand-in for 2D Toolkit: tk2dClippedSprite keeps its clip rectangle (0..1 of the sprite).
using UnityEngine;

public class tk2dClippedSprite : tk2dSprite
{
	public Vector2 clipBottomLeft = new Vector2(0f, 0f);
	public Vector2 clipTopRight = new Vector2(1f, 1f);

	public Rect ClipRect
	{
		get { return new Rect(clipBottomLeft.x, clipBottomLeft.y, clipTopRight.x - clipBottomLeft.x, clipTopRight.y - clipBottomLeft.y); }
		set
		{
			clipBottomLeft = new Vector2(value.x, value.y);
			clipTopRight = new Vector2(value.x + value.width, value.y + value.height);
		}
	}
}
