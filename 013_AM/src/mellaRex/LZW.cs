using System;
using System.Collections.Generic;
using System.Text;

namespace mellaRex
{
    /// <summary>
    /// LZW over code page 1252 text (one char per byte, the ANSI table as the first 256 codes).
    /// Each code goes out as two bytes, low byte first; the table stops growing at 65536 codes.
    /// </summary>
    public static class LZWEncoder
    {
        public static byte[] EncodeToByteList(string text)
        {
            Dictionary<string, int> dictionary = new ANSI().Table;
            List<byte> output = new List<byte>();
            string w = "";
            foreach (char c in text)
            {
                string wc = w + c;
                if (dictionary.ContainsKey(wc))
                {
                    w = wc;
                    continue;
                }
                AddCode(output, dictionary[w]);
                if (dictionary.Count < 65536)
                    dictionary.Add(wc, dictionary.Count);
                w = c.ToString();
            }
            if (w != "")
                AddCode(output, dictionary[w]);
            return output.ToArray();
        }

        static void AddCode(List<byte> output, int code)
        {
            output.Add((byte)(code & 0xFF));
            output.Add((byte)(code >> 8));
        }
    }

    public static class LZWDecoder
    {
        /// <summary>The text back from the codes LZWEncoder wrote.</summary>
        public static string DecodeFromCodes(byte[] codes)
        {
            List<string> dictionary = new List<string>();
            Encoding ansi = Encoding.GetEncoding(1252);
            for (int i = 0; i < 256; i++)
                dictionary.Add(ansi.GetString(new byte[] { (byte)i }));
            if (codes.Length < 2)
                return "";
            string w = dictionary[codes[0] | (codes[1] << 8)];
            StringBuilder sb = new StringBuilder(w);
            for (int i = 2; i + 1 < codes.Length; i += 2)
            {
                int k = codes[i] | (codes[i + 1] << 8);
                string entry = k < dictionary.Count ? dictionary[k] : w + w[0];
                sb.Append(entry);
                if (dictionary.Count < 65536)
                    dictionary.Add(w + entry[0]);
                w = entry;
            }
            return sb.ToString();
        }
    }
}
