using System;
using System.Text;

namespace SelreVel.Core.Util
{
    /// <summary>Bytes to upper-case hex text (two digits a byte) and back.</summary>
    internal static class HexUtils
    {
        internal static string convert(byte[] data)
        {
            return data == null ? "" : convert(data, 0, data.Length);
        }

        internal static string convert(byte[] data, int offset, int len)
        {
            StringBuilder sb = new StringBuilder(len * 2);
            for (int i = offset; i < offset + len; i++)
                sb.Append(data[i].ToString("X2"));
            return sb.ToString();
        }

        internal static byte[] HexToByteArray(string hex)
        {
            try { return convert(hex); } catch (Exception) { return null; }
        }

        internal static byte[] convert(string hex)
        {
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
                data[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return data;
        }
    }
}
