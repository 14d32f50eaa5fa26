/*
 * Maps each one-character string that code page 1252 decodes from a byte value 0 through 255 back
 * to that byte, and can print the table or save it to ANSI.txt in the same encoding.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace mellaRex
{
    public class ANSI
    {
        public Dictionary<string, int> Table
        {
            get { return table; }
        }
        Dictionary<string, int> table = new Dictionary<string, int>();

        public ANSI()
        {
            for (int i = 0; i < 256; i++)
            {
                table.Add(Encoding.GetEncoding(1252).GetString(new Byte[] { Convert.ToByte(i) }), i);
            }
        }

        public void WriteLine()
        {
            table.WriteLine();
        }

        public void WriteToFile()
        {
            System.IO.File.WriteAllText("ANSI.txt", table.ToStringLines(), Encoding.GetEncoding(1252));
        }
    }
}
