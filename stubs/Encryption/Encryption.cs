// Stand-in for the program's two text-cipher modules, EncryptionModule (app state and page data) and
// GennerateAuthenKey (web authentication): outside modules, not in the tree and not served. Its own
// cipher, not theirs: AES-CBC under a key derived from the given key string, with an HMAC-SHA256, as
// Base64 text. A text encoded under another key, or never encoded, decodes to null.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace EncryptionModule
{
    public static class Encryption
    {
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("velritix stand-in cipher");

        private static void Keys(string key, out byte[] aesKey, out byte[] macKey)
        {
            using (var kdf = new Rfc2898DeriveBytes(key, Salt, 1000))
            {
                aesKey = kdf.GetBytes(32);
                macKey = kdf.GetBytes(32);
            }
        }

        public static string EncodeText(string text, string key)
        {
            if (text == null)
                return null;
            Keys(key, out byte[] aesKey, out byte[] macKey);
            using (Aes aes = Aes.Create())
            using (var mac = new HMACSHA256(macKey))
            {
                aes.Key = aesKey;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] data;
                using (ICryptoTransform enc = aes.CreateEncryptor())
                    data = aes.IV.Concat(enc.TransformFinalBlock(plain, 0, plain.Length)).ToArray();
                return Convert.ToBase64String(data.Concat(mac.ComputeHash(data)).ToArray());
            }
        }

        public static string DecodeText(string text, string key)
        {
            byte[] all;
            try
            {
                all = Convert.FromBase64String(text ?? "");
            }
            catch (FormatException)
            {
                return null;
            }
            // IV, at least one block, HMAC.
            if (all.Length < 16 + 16 + 32)
                return null;
            Keys(key, out byte[] aesKey, out byte[] macKey);
            byte[] data = all.Take(all.Length - 32).ToArray();
            using (var mac = new HMACSHA256(macKey))
                if (!mac.ComputeHash(data).SequenceEqual(all.Skip(data.Length)))
                    return null;
            using (Aes aes = Aes.Create())
            {
                aes.Key = aesKey;
                aes.IV = data.Take(16).ToArray();
                using (ICryptoTransform dec = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 16, data.Length - 16));
            }
        }
    }
}

namespace GennerateAuthenKey
{
    /// <summary>The web authentication cipher: the same stand-in cipher as EncryptionModule's.</summary>
    public static class Encryption
    {
        public static string EncodeText(string text, string key)
        {
            return EncryptionModule.Encryption.EncodeText(text, key);
        }

        public static string DecodeText(string text, string key)
        {
            return EncryptionModule.Encryption.DecodeText(text, key);
        }
    }
}
