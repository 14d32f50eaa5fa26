using System;
using System.Text;
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg {

    /// <summary>
    /// Abstract base class for all MelneRags.
    /// </summary>
    public abstract class BaseMelneRag {

        internal const int SSL_RESERVED_OFFSET = 2;

        internal abstract byte[] Bytes {
            get;
        }

        /// <summary>
        /// Handle weird case with lens to determine whole msg len.
        /// </summary>
        internal static int getMsgLen(byte[] msg, int offset) {
            // decide if we have a weird msg len
            int len = BytePacker.unpack2ByteNum(msg, offset);
            if(len == VSPConstants.KeepAliveMsgType ||
               len == VSPConstants.SocketCloseMsgType) {
                // self contained msg with no payload
                return BytePacker.TWO_BYTE_LEN;
            }
            // Otherwise the prefix counts bytes after itself; a prefix of 10 means 12 bytes in
            // all.
            return len + BytePacker.TWO_BYTE_LEN;
        }

        /// <summary>
        /// Get an aspen msg type, taking care of special degenerate cases.
        /// </summary>
        internal static int getMsgType(byte[] msg) {
            if(msg == null) {
                // Null data gets a fixed sentinel type rather than an exception.
                return 65533;
            }
            int firstTwoBytes = BytePacker.unpack2ByteNum(msg, 0);
            if(firstTwoBytes == VSPConstants.KeepAliveMsgType) {
                return VSPConstants.KeepAliveMsgType;
            }
            if(firstTwoBytes == VSPConstants.SocketCloseMsgType) {
                return VSPConstants.SocketCloseMsgType;
            }
            // not 2 byte msg, unpack msgtype only
            // assumes len >= 4
            return BytePacker.unpack2ByteNum(msg, BytePacker.TWO_BYTE_LEN);
        }
    }

    /// <summary>
    /// Aspen msg backed by a byte array.
    /// </summary>
    public class MelneRag : BaseMelneRag {

        private byte[] data;

        protected internal MelneRag(int len) {
            data = new Byte[len];
        }

        protected internal MelneRag(byte[] msg) {
            data = msg;
        }

        /// <summary>
        /// Deep copy, so the new message shares no bytes with msg.
        /// </summary>
        protected internal MelneRag(MelneRag msg) : this(msg.data.Length) {
            Array.Copy(msg.data, 0, data, 0, data.Length);
        }

        /// <summary>
        /// Get a string repr of the msg name.
        /// Handle the case with subtypes that override.
        /// </summary>
        internal virtual string MsgName {
            get {
                switch(MsgType) {
                case VSPConstants.KeepAliveMsgType:
                    return "KeepAlive";
                case VSPConstants.SocketCloseMsgType:
                    return "SocketClose";
                case 1412:
                    return "ClientAsap";
                case VSPConstants.ASAPC_OPEN_SSL_SESSION:
                    return "ClientSSL";
                case VSPConstants.ASAPC_CONFIRM_SSL_SESSION:
                    return "ServerSSL";
                case VSPConstants.ASAPC_SERVER_SYNC_RESPONSE:
                    return "ServerAsapSync";
                case VSPConstants.ASAPC_SERVER_NOTICE:
                    return "ServerAsapAsync";
                case 0:
                    return "EchoMsg";
                default:
                    return "UnknownMelneRag";
                }
            }
        }

        /// <summary>
        /// Get the msg type.
        /// </summary>
        internal int MsgType {
            get {
                return getMsgType(data);
            }
            set {
                // Writes at offset 2; a two byte control message has no room there.
                BytePacker.pack2ByteNum(data, 2, (uint)value);
            }
        }
	  
        internal override byte[] Bytes {
            get {
                return data;
            }
        }

        /// <summary>
        /// Get the whole msg len based on the type info.
        /// </summary>
        internal int MsgLen {
            get {
                return getMsgLen(data, 0);
            }
        }

        /// <summary>
        /// Get the expFlag0.
        /// </summary>
        internal bool ExpFlag0 {
            // Needs at least 9 bytes of data.
            get {
                // packet curPacketsFollow is bit 0 
                return (data[8] & 0x01) != 0;
            }
        }

        internal virtual bool sendIfNotValidated() {
            return true;
        }

        /// <summary>
        /// Get a debug string which contains more information.
        /// </summary>
        public virtual String ToDebugString() {
            StringBuilder sb = new StringBuilder(GetType().FullName);
            sb.Append("(" + HexUtils.convert(data) + ")");
            return sb.ToString();
        }

        /// <summary>
        /// To string override.
        /// </summary>
        public override string ToString() {
            StringBuilder buf = new StringBuilder("MelneRag [");
            buf.Append("MsgType: 0x" + Convert.ToString(MsgType, VSPConstants.BIT_TO_HEX_RADIX));
            buf.Append(", ");
            
            // This is the array length, which includes the length prefix.
            buf.Append("MsgLen: " + data.Length);
            buf.Append(", ");
            return buf.ToString();
        }
    }
}
