/*
 * Carries the server's answer to an open request, with the same 10-byte layout as ClientOpenSSL:
 * the header, then a 4-byte ID at offset 6. BaseSSL.create wraps every opened, rejected,
 * no-package and no-resource reply in this class. checkSslOpenMsg then decides whether the session
 * really opened.
 */
using System;
using System.Linq;
using System.Text;

namespace AM.SelreVel.Core.Msg
{
    internal class ServerOpenSSL : BaseSSL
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

        internal ServerOpenSSL(byte[] msg)
            : base(msg)
        {
        }

        internal ServerOpenSSL(int id)
            : base(SSL_OPEN_MSG_LEN)
        {
            SSLType = MSG_TYPE_ASYNC_RESP;
            SubType = SSL_SESSION_OPENED;
            ID = id;
        }

        /// <summary>
        /// The checks run in order and the first failure throws. The length must be 10, so the ID
        /// is read only from a full frame. The ID must then match jaccId and MsgType must be the
        /// server type. Last, any subtype other than opened, such as 3 for rejected, is reported as
        /// a rejection code.
        /// </summary>
        internal virtual void checkSslOpenMsg(int jaccId)
        {
            if (Bytes.Length != SSL_OPEN_MSG_LEN)
                throw new Exception("Got len: " + Convert.ToString(Bytes.Length) + ", expected len: " + Convert.ToString(SSL_OPEN_MSG_LEN));
            if (ID != jaccId)
                throw new Exception("ID mismatch, got:" + Convert.ToString(ID) + ", expecting:" + Convert.ToString(jaccId));
            if (MsgType != MSG_TYPE_ASYNC_RESP)
                throw new Exception("Unexpected type got:" + Convert.ToString(MsgType) + ", expecting:" + Convert.ToString(MSG_TYPE_ASYNC_RESP));
            if (SubType != SSL_SESSION_OPENED)
                throw new Exception("SSL Session Reject by server with code:" + Convert.ToString(SubType));
        }

        public override string ToString()
        {
            StringBuilder buff = new StringBuilder("ServerOpenSSL [");
            buff.Append("ID: " + Convert.ToString(ID) + ", ");
            buff.Append(base.ToString() + "]");
            return buff.ToString();
        }
    }
}
