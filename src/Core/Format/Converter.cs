using System.Security.Cryptography;
using System.Text;

namespace Core.Format
{
    public static class Converter
    {
        /// <summary>
        /// MD5 of the UTF-8 bytes as lower-case hex, e.g. "" gives "d41d8cd98f00b204e9800998ecf8427e".
        /// </summary>
        public static string Md5Sum(string text)
        {
            byte[] hash;
            using (MD5 md5 = MD5.Create())
            {
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
            }

            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Clock text "m:ss", e.g. 75 gives "1:15"; below zero shows "0:00".
        /// </summary>
        public static string SecondsToTimeString(int seconds)
        {
            if (seconds < 0)
            {
                seconds = 0;
            }
            return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
        }
    }
}
