// Stand-in for the Unity engine (UnityEngine): TextAsset, a text file from the Resources folder.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] data;

		public string text
		{
			get { return TextAsset.Decode(data); }
		}

		/// <summary>UTF-8 text without a leading byte order mark.</summary>
		internal static string Decode(byte[] data)
		{
			int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
			return System.Text.Encoding.UTF8.GetString(data, skip, data.Length - skip);
		}
	}
}
