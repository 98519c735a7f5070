// Stand-in for the Unity engine (UnityEngine): Texture2D, an image's size (its pixels are not kept).
namespace UnityEngine
{
	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
			: this(width, height, format, mipmap, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			widthValue = width;
			heightValue = height;
		}

		/// <summary>Reads a PNG or JPEG file's bytes; the texture takes the size its header gives.</summary>
		public bool LoadImage(byte[] data)
		{
			int w;
			int h;
			if (data == null || !ReadSize(data, out w, out h))
			{
				return false;
			}
			// Only the size changes and the pixels are never decoded, while Unity's LoadImage also
			// replaces the texture's pixels and format.
			widthValue = w;
			heightValue = h;
			return true;
		}

		static bool ReadSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return true;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF)
					{
						i++;
						continue;
					}
					int marker = d[i + 1];
					if (marker == 0xFF)
					{
						i++;
						continue;
					}
					if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
					{
						i += 2;
						continue;
					}
					int length = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return true;
					}
					i += 2 + length;
				}
			}
			return false;
		}
	}
}
