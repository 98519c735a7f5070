// Stand-in for the Unity engine (UnityEngine): Texture, an image's size (no pixels are drawn).
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int widthValue;
		internal int heightValue;

		public int width
		{
			get { return widthValue; }
		}

		public int height
		{
			get { return heightValue; }
		}
	}
}
