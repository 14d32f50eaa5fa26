using System;
using System.Linq;

using System.Threading;

using System.Net.Sockets;

using System.IO;
using System.IO.Compression;

//For converting obj to byte[]
using System.Text;

//For serialize
using System.Runtime.Serialization.Formatters.Binary;


namespace NORRORIX.Monitor
{
    public class SerializeHandler
    {
        public byte[] Serialize(EventMsgs msg, string paddingEnd = null)
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream())
            {
                bf.Serialize(ms, msg);

                if (paddingEnd != null)
                {
                    byte[] arrEnd = System.Text.Encoding.Default.GetBytes(paddingEnd);
                    ms.Write(arrEnd, 0, arrEnd.Length);
                }

                return ms.ToArray();
            }
        }

        public object Deserialize(byte[] recv, string paddingEnd = null)
        {
            if (paddingEnd != null)
            {
                try
                {
                    string strMsg = System.Text.Encoding.Default.GetString(recv);
                    int pos = strMsg.IndexOf(paddingEnd);
                    if (pos > 0) strMsg = strMsg.Substring(0, pos);

                    recv = System.Text.Encoding.Default.GetBytes(strMsg);
                }
                catch (Exception) { return null; }
            }

            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream(recv);
            try
            {
                return bf.Deserialize(ms);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            return null;
        }

    } //End serializeHandler
}
