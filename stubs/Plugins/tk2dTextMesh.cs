// Stand-in for 2D Toolkit: tk2dTextMesh keeps the text, colour, scale and anchor the game sets, and carries its renderer.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text = string.Empty;
	public Color color = Color.white;
	public Vector3 scale = new Vector3(1f, 1f, 1f);
	public TextAnchor anchor;

	protected void Awake()
	{
		if (GetComponent<Renderer>() == null)
			gameObject.AddComponent<Renderer>();
	}

	public void Commit()
	{
	}

	public void ForceBuild()
	{
	}
}
