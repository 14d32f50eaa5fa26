/*
 * Wraps a message with a six-byte header: a length that excludes its own two bytes, a message type
 * at offset 2 and a service type at offset 4, followed by the payload from offset 6. Constructors
 * wrap a received array, deep-copy another message, or build a new header around a payload given
 * as a length, a string, an array or a segment. The static helpers classify raw arrays by the top
 * three bits of the message type before any instance exists.
 */
using System;
using System.Text;
using SelreVel.Core.Msg.TQExtRqst;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg {
    public class TQExtMsg : BaseMelneRag {

        private byte[] data;

        internal TQExtMsg(byte[] msg) {
            data = msg;
        }

        internal TQExtMsg(TQExtMsg msg) {
            data = new byte[msg.data.Length];
            System.Buffer.BlockCopy(msg.data, 0, data, 0, data.Length);
        }

        internal TQExtMsg(ushort msg_type, ushort service, int datalen) {
            // For a datalen of 10 the array is 16 bytes long and the length field holds 14.
            int len = BytePacker.TWO_BYTE_LEN + BytePacker.TWO_BYTE_LEN + BytePacker.TWO_BYTE_LEN + datalen;
            data = new byte[len];
            BytePacker.pack2ByteNum(data, 0, len - BytePacker.TWO_BYTE_LEN);
            BytePacker.pack2ByteNum(data, 2, msg_type);
            BytePacker.pack2ByteNum(data, 4, service);
        }

        internal TQExtMsg(ushort msg_type, ushort service, string payload) {
            // The UTF-8 byte count, not the string length, sizes the message, so multi-byte
            // characters are counted correctly.
            byte[] stringData = System.Text.UTF8Encoding.UTF8.GetBytes(payload);
            int len = BytePacker.TWO_BYTE_LEN + BytePacker.TWO_BYTE_LEN + BytePacker.TWO_BYTE_LEN + stringData.Length;
            data = new byte[len];
            BytePacker.pack2ByteNum(data, 0, len - BytePacker.TWO_BYTE_LEN);
            BytePacker.pack2ByteNum(data, 2, msg_type);
            BytePacker.pack2ByteNum(data, 4, service);
            Buffer.BlockCopy(stringData, 0, data, 6, stringData.Length);
        }

        internal TQExtMsg(ushort msg_type, ushort service, byte[] payload) : this(msg_type, service, payload.Length) {
            Buffer.BlockCopy(payload, 0, data, BytePacker.TWO_BYTE_LEN + BytePacker.TWO_BYTE_LEN + BytePacker.TWO_BYTE_LEN, payload.Length);
        }

        internal TQExtMsg(ushort msg_type, ushort service, ArraySegment<byte> payload) : this(msg_type, service, payload.Count) {
            Buffer.BlockCopy(payload.Array, payload.Offset, data, BytePacker.TWO_BYTE_LEN + BytePacker.TWO_BYTE_LEN + BytePacker.TWO_BYTE_LEN, payload.Count);
        }

        internal static bool isMelneRag(byte[] msg) {
            if(msg.Length < 4) {
                return false;
            }
            int msgType = getMsgType(msg);
            // Shifting a 16-bit type right by 13 leaves its top three bits; here MelneRag types
            // have 0 there and TQExt types have 3.
            return (msgType >> 13) == 0;
        }

        internal static bool isTQExtMsg(byte[] msg) {
            if(msg.Length < 6) {
                return false;
            }
            int msgType = getMsgType(msg);
            return (msgType >> 13) == 3;
        }

        internal static int getServiceType(byte[] msg) {
            if(msg.Length < 6) {
                // Short arrays give 0, which is also SILSymbolRqst.SvcType.
                return 0;
            }
            return BytePacker.unpack2ByteNum(msg, 4);
        }

        internal override byte[] Bytes {
            get {
                return data;
            }
        }

        internal int ServiceType {
            get {
                return BytePacker.unpack2ByteNum(data, 4);
            }
        }

        internal virtual string getPayload() {
            // These read from offset 6 onward; BaseTQExtRqst overrides them to also skip its
            // request ID.
            return UTF8Encoding.UTF8.GetString(data, 6, data.Length - 6);
        }

        internal virtual byte[] getPayloadBytes() {
            byte[] str = new byte[this.data.Length - 6];
            System.Buffer.BlockCopy(data, 6, str, 0, str.Length);
            return str;
        }

        internal virtual ArraySegment<byte> getPayloadSegment() {
            // The segment shares the backing array, so a change made through it changes the
            // message; getPayloadBytes returns a copy instead.
            return new ArraySegment<byte>(data, 6, data.Length - 6);
        }

        public override string ToString() {
            StringBuilder buf = new StringBuilder("TQExtMsg [");
            buf.Append("MsgType: 0x" + Convert.ToString(getMsgType(data), 16) + ", ");
            buf.Append("MsgLen: " + data.Length + ", ");
            return buf.ToString();
        }
    }
}
