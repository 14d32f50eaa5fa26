/*
 * Wraps the SSL session control messages: after the two-byte length come a two-byte SSL type and a
 * two-byte service code, the sub type, which marks an open request, an open reply, a rejection or
 * a close. The static create method picks the concrete class from the sub type. The properties
 * read and write their fields in place in the backing array held by MelneRag. MsgName, ToString
 * and getSubType share one table of sub type names.
 */
using System;
using System.Text;
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg {

    /// <summary>
    /// Base class for SSL msgs.
    /// </summary>
    internal abstract class BaseSSL : MelneRag {

        /// <summary>
        /// The SSL header starts at reserved offset 2, right after the length field; with two-byte
        /// fields the service code lands at offset 4 and the header length is 6, which
        /// ClientOpenSSL and ServerOpenSSL use as their ID offset.
        /// </summary>
        internal const int SSL_HDR_OFFSET = BaseMelneRag.SSL_RESERVED_OFFSET;
        internal const int TYPE_OFFSET = SSL_HDR_OFFSET;
        internal const int TYPE_LEN = BytePacker.TWO_BYTE_LEN;
        internal const int SERVICE_CODE_OFFSET = TYPE_OFFSET + TYPE_LEN;
        internal const int SERVICE_CODE_LEN = BytePacker.TWO_BYTE_LEN;
        internal const int SSL_HDR_LEN = SERVICE_CODE_OFFSET + SERVICE_CODE_LEN;

        /// <summary>
        /// Debug override.
        /// </summary>
        internal override string MsgName {
            get {
                switch(SubType) {
                case 1:
                    return "SSL_OPEN_SESSION";
                case 2:
                    return "SSL_SESSION_OPENED";
                case 3:
                    return "SSL_SESSION_REJECTED";
                case 4:
                    return "SSL_NO_PACKAGE";
                case 5:
                    return "SSL_NO_RESOURCE";
                case 6:
                    return "SSL_CLOSE_SESSION";
                default:
                    // Other sub types fall back to the base message name plus the sub type in the
                    // radix named by BIT_TO_HEX_RADIX.
                    return base.MsgName + ":" + Convert.ToString(SubType, VSPConstants.BIT_TO_HEX_RADIX);
                }
            }
        }

        /// <summary>
        /// Get the msg service code.
        /// </summary>
        internal virtual int SubType {
            get {
                return BytePacker.unpack2ByteNum(Bytes, SERVICE_CODE_OFFSET);
            }
            set {
                BytePacker.pack2ByteNum(Bytes, SERVICE_CODE_OFFSET, (uint)value);
            }
        }

        /// <summary>
        /// Write-only; it targets the same bytes as TYPE_OFFSET and the MsgType setter, so it sets
        /// the type that getMsgType reads later.
        /// </summary>
        internal virtual int SSLType {
            set {
                BytePacker.pack2ByteNum(Bytes, BaseMelneRag.SSL_RESERVED_OFFSET, (uint)value);
            }
        }

        /// <summary>
        /// Follow pattern.
        /// </summary>
        internal BaseSSL(byte[] msg) : base(msg) {

        }

        internal BaseSSL(int len) : base(len) {
            // Stores the length minus the two-byte length field, and getMsgLen adds it back: a
            // length of 8 is stored as 6 and read back as 8.
            BytePacker.pack2ByteNum(Bytes, 0, (uint)(len - SSL_RESERVED_OFFSET));
        }

        internal override bool sendIfNotValidated() {
            return true;
        }

        /// <summary>
        /// Factory method.
        /// </summary>
        internal static MelneRag create(int msgType, byte[] msg) {
            // Only the single byte at SERVICE_CODE_OFFSET is taken as the sub type here.
            int subType = msg[SERVICE_CODE_OFFSET];
            switch(subType) {
                case 1:
				    return new ClientOpenSSL(msg);
                case 2:
                case 3:
                case 4:
                case 5:
				    return new ServerOpenSSL(msg);
                case 6:
				    // A close builds a new fixed message instead of keeping the received bytes:
				    // the OPEN_SSL type gives ClientCloseSSL, and any other type gives
				    // ServerCloseSSL.
				    if(msgType == VSPConstants.ASAPC_OPEN_SSL_SESSION) {
					    return new ClientCloseSSL();
				    }
				    return new ServerCloseSSL();
                default:
                    throw new ArgException("Unknown msgtype/subType combo: " + msgType + ", subType:" + subType);
            }
        }

        /// <summary>
        /// Override.
        /// </summary>
        public override string ToString() {
            StringBuilder buf = new StringBuilder("BaseSSL [");
            buf.Append("subType: " + getSubType(SubType) + ", ");
            buf.Append(base.ToString() + "]");
            return buf.ToString();
        }

        /// <summary>
        /// Get an sslSubType as a strin.
        /// </summary>
        internal static string getSubType(int subType) {
            switch(subType) {
            case 1:
                return "SSL_OPEN_SESSION";
            case 2:
                return "SSL_SESSION_OPENED";
            case 3:
                return "SSL_SESSION_REJECTED";
            case 4:
                return "SSL_NO_PACKAGE";
            case 5:
                return "SSL_NO_RESOURCE";
            case 6:
                return "SSL_CLOSE_SESSION";
            default:
                return "0x" + Convert.ToString(subType, VSPConstants.BIT_TO_HEX_RADIX);
            }
        }
    }
}
