/*
 * Builds and reads the client's request to open an SSL session. The frame is the 6-byte header
 * followed by a 4-byte ID at offset 6, 10 bytes in all. The int constructor fills in the header
 * and ID for sending, and the byte-array constructor wraps a received frame.
 */
using System;
using System.Linq;
using System.Text;

namespace AM.SelreVel.Core.Msg
{
    class ClientOpenSSL : BaseSSL
    {
        internal const int ID_LEN = 4;
        internal static int ID_OFFSET = SSL_HDR_LEN;
        internal static int SSL_OPEN_MSG_LEN = ID_OFFSET + ID_LEN;

        internal virtual int ID
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, ID_OFFSET);
            }
            set
            {
                BytePacker.pack4ByteNum(Bytes, ID_OFFSET, (uint)value);
            }
        }

        internal ClientOpenSSL(byte[] msg)
            : base(msg)
        {
        }

        /// <summary>
        /// The length prefix comes out as 8, because BaseSSL subtracts the two length bytes.
        /// </summary>
        internal ClientOpenSSL(int ID)
            : base(SSL_OPEN_MSG_LEN)
        {
            SSLType = MSG_TYPE_ASYNC_REQ;
            SubType = SSL_OPEN_SESSION;
            this.ID = ID;
        }

        public override string ToString()
        {
            StringBuilder buff = new StringBuilder("ClientOpenSSL [");
            buff.Append("ID: " + Convert.ToString(ID) + ", ");
            buff.Append(base.ToString() + "]");
            return buff.ToString();
        }

    }
}
