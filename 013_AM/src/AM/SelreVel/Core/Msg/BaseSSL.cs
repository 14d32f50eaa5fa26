/*
 * Models the small session frames exchanged to open and close an SSL session: a 2-byte length, a
 * 2-byte frame type at offset 2 and a 2-byte subtype at offset 4, with any body after the 6-byte
 * header. The length-based constructor writes the length prefix, and subclasses then set SSLType
 * and SubType through the properties. The byte-array constructor keeps a received frame as it is.
 * The static create picks the concrete class for a received frame from its subtype, and for a
 * close also from the frame type. MsgName, ToString and getSubType turn subtypes into readable
 * names for logging.
 */
using AM.SelreVel.Core.Util;
using System;
using System.Linq;
using System.Text;

namespace AM.SelreVel.Core.Msg
{
    internal abstract class BaseSSL : MelneRag
    {
        /// <summary>
        /// SubType and SSLType below read and write at literal offsets 4 and 2, which match
        /// SERVICE_CODE_OFFSET and TYPE_OFFSET here.
        /// </summary>
        internal const int SSL_HDR_OFFSET = 2;
        internal const int TYPE_OFFSET = 2;
        internal const int TYPE_LEN = 2;

        internal const int SERVICE_CODE_OFFSET = 4;
        internal const int SERVICE_CODE_LEN = 2;

        internal const int SSL_HDR_LEN = 6;
        // The pseudo-SSL frame types (the core's VSPConstants) and subtypes.
        internal const int CLIENT_SSL_MSG_TYPE = VSPConstants.ASAPC_OPEN_SSL_SESSION;
        internal const int SERVER_SSL_MSG_TYPE = VSPConstants.ASAPC_CONFIRM_SSL_SESSION;
        /// <summary>
        /// create compares the received frame type with this alias to tell a client close from a
        /// server close.
        /// </summary>
        internal const int MSG_TYPE_ASYNC_REQ = CLIENT_SSL_MSG_TYPE;
        internal const int MSG_TYPE_ASYNC_RESP = SERVER_SSL_MSG_TYPE;
        internal const int SSL_OPEN_SESSION = 1;
        internal const int SSL_SESSION_OPENED = 2;
        internal const int SSL_SESSION_REJECTED = 3;
        internal const int SSL_NO_PACKAGE = 4;
        internal const int SSL_NO_RESOURCE = 5;
        internal const int SSL_CLOSE_SESSION = 6;

        internal override string MsgName
        {
            get
            {
                switch (SubType)
                {
                    case SSL_OPEN_SESSION:
                        return "SSL_OPEN_SESSION";

                    case SSL_SESSION_OPENED:
                        return "SSL_SESSION_OPENED";

                    case SSL_SESSION_REJECTED:
                        return "SSL_SESSION_REJECTED";

                    case SSL_NO_PACKAGE:
                        return "SSL_NO_PACKAGE";

                    case SSL_NO_RESOURCE:
                        return "SSL_NO_RESOURCE";
                    case SSL_CLOSE_SESSION:
                        return "SSL_CLOSE_SESSION";

                    default:
                        // An unknown subtype falls back to the base name plus the subtype in hex,
                        // so subtype 10 gives the base name followed by ":a".
                        return base.MsgName + ":" + Convert.ToString(SubType, 16);
                }
            }
        }

        internal virtual int SubType
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, 4);
            }
            set
            {
                BytePacker.pack2ByteNum(Bytes, 4, (uint)value);
            }
        }

        internal virtual int SSLType
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, 2);
            }
            set
            {
                BytePacker.pack2ByteNum(Bytes, 2, (uint)value);
            }
        }

        internal BaseSSL(byte[] msg)
            : base(msg)
        {
        }

        internal BaseSSL(int len)
            : base(len)
        {
            // The length prefix excludes its own two bytes, so a 10-byte frame stores 8.
            BytePacker.pack2ByteNum(Bytes, 0, (uint) (len - 2));
        }

        internal override bool sendIfNotValidated()
        {
            return true;
        }

        internal static MelneRag create(int msgType, byte[] msg)
        {
            // The class is chosen from the single byte at index 4 only.
            int subType = msg[4];
            switch (subType)
            {
                case SSL_OPEN_SESSION:
                    return new ClientOpenSSL(msg);

                case SSL_SESSION_OPENED:
                case SSL_SESSION_REJECTED:
                case SSL_NO_PACKAGE:
                case SSL_NO_RESOURCE:
                    return new ServerOpenSSL(msg);

                case SSL_CLOSE_SESSION:
                    // For a close the received bytes are not kept: a new 8-byte close frame is
                    // built, client or server according to msgType.
                    if (msgType == MSG_TYPE_ASYNC_REQ)
                        return new ClientCloseSSL();
                    else
                        return new ServerCloseSSL();

                default:
                    // Any other subtype, including zero, throws.
                    throw new Exception("Unknown msgtype/subType combo: " + Convert.ToString(msgType) + ", subType:" + Convert.ToString(subType));
            }
        }

        public override string ToString()
        {
            StringBuilder buff = new StringBuilder("BaseSSL [");
            buff.Append("subType: " + getSubType(SubType) + ", ");
            buff.Append(base.ToString() + "]");
            return buff.ToString();
        }

        static internal string getSubType(int subType)
        {
            switch (subType)
            {
                case SSL_OPEN_SESSION:
                    return "SSL_OPEN_SESSION";

                case SSL_SESSION_OPENED:
                    return "SSL_SESSION_OPENED";

                case SSL_SESSION_REJECTED:
                    return "SSL_SESSION_REJECTED";

                case SSL_NO_PACKAGE:
                    return "SSL_NO_PACKAGE";

                case SSL_NO_RESOURCE:
                    return "SSL_NO_RESOURCE";

                case SSL_CLOSE_SESSION:
                    return "SSL_CLOSE_SESSION";

                default:
                    // Unlike MsgName, an unknown value gets an "0x" prefix and no base name, so
                    // 255 gives "0xff".
                    return "0x" + Convert.ToString(subType, 16);
            }
        }
    }
}
