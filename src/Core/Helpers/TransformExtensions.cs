using UnityEngine;

namespace Core.Helpers
{
	public static class TransformExtensions
	{
		/// <summary>
		/// Same as GameObjectHelper.SetText, so a null transform or text does nothing.
		/// </summary>
		public static void SetText (this Transform tr, string text)
		{
			GameObjectHelper.SetText (tr, text);
		}
	}
}
