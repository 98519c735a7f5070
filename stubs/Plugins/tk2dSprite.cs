// Stand-in for 2D Toolkit: tk2dSprite keeps the sprite name and colour the game sets, and carries the renderer the code switches.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public string spriteName;
	public Color color = Color.white;

	protected void Awake()
	{
		if (GetComponent<Renderer>() == null)
			gameObject.AddComponent<Renderer>();
	}

	public void SetSprite(string name)
	{
		spriteName = name;
	}

	public void ForceBuild()
	{
	}

	// A unit quad, in the sprite's own space.
	public Bounds GetBounds()
	{
		return new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
	}

	// Like the plug-in, leaves a new "SpriteCollection" object in the scene beside the sprite.
	public static GameObject CreateFromTexture(Texture2D texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor)
	{
		new GameObject("SpriteCollection");
		GameObject go = new GameObject("Sprite");
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.spriteName = texture != null ? texture.name : null;
		return go;
	}
}

public class tk2dSpriteCollectionSize
{
	public static tk2dSpriteCollectionSize Explicit(float width, float height)
	{
		return new tk2dSpriteCollectionSize();
	}
}
