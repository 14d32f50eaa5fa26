using System;
using System.Text;

namespace NORRORIX.Logger
{
    public class ConsoleLogger : ILogger
    {
        /// <summary> write a string to console (stdout) </summary>
        public void WriteMessage(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary> write a bytearray to console (stdout) </summary>
        public void WriteMessage(byte[] msgByte)
        {
            // Bytes are decoded with the system's default code page, so binary batches show up as
            // raw text.
            Console.WriteLine(Encoding.Default.GetString(msgByte));
        }
    }
}
