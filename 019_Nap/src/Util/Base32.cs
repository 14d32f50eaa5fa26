using System;
using System.Security.Cryptography;
using System.Text;

namespace Nap.Util
{
    /// <summary>
    /// Base32 text (RFC 4648 alphabet A-Z, 2-7, no padding) for identities used in key and
    /// folder names.
    /// </summary>
    public static class Base32
    {
        private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        /// <summary>
        /// Five bits per character, most significant first; the last character is zero-filled.
        /// </summary>
        public static String ToBase32String(byte[] data)
        {
            StringBuilder sb = new StringBuilder((data.Length * 8 + 4) / 5);
            int buffer = 0, bits = 0;
            foreach (byte b in data)
            {
                buffer = (buffer << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    bits -= 5;
                    sb.Append(Alphabet[(buffer >> bits) & 31]);
                }
            }
            if (bits > 0)
            {
                sb.Append(Alphabet[(buffer << (5 - bits)) & 31]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The Base32 text of the SHA-1 hash of the UTF-8 text.
        /// </summary>
        public static String GetBase32Hash(String text)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return ToBase32String(sha1.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }
    }
}
