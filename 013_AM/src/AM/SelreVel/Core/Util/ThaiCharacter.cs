namespace ThaiCharacter.Silverlight
{
    /// <summary>
    /// Thai text of the server's single-byte code page (Windows-874, TIS-620 with its extra
    /// punctuation): the character of each byte, one string a byte. Bytes the code page leaves
    /// undefined read as "?".
    /// </summary>
    public static class ThaiCharacter
    {
        public static readonly string[] ThaiCharacterTable = BuildTable();

        private static string[] BuildTable()
        {
            string[] table = new string[256];
            for (int i = 0; i < 256; i++)
            {
                int c;
                if (i < 0x80)
                    c = i;
                else if (i >= 0xA1 && i <= 0xDA)
                    c = 0x0E01 + (i - 0xA1);       // KO KAI .. PHINTHU
                else if (i >= 0xDF && i <= 0xFB)
                    c = 0x0E3F + (i - 0xDF);       // BAHT .. KHOMUT
                else
                {
                    switch (i)
                    {
                        case 0x80: c = 0x20AC; break;
                        case 0x85: c = 0x2026; break;
                        case 0x91: c = 0x2018; break;
                        case 0x92: c = 0x2019; break;
                        case 0x93: c = 0x201C; break;
                        case 0x94: c = 0x201D; break;
                        case 0x95: c = 0x2022; break;
                        case 0x96: c = 0x2013; break;
                        case 0x97: c = 0x2014; break;
                        case 0xA0: c = 0x00A0; break;
                        default: c = '?'; break;
                    }
                }
                table[i] = ((char)c).ToString();
            }
            return table;
        }
    }
}
