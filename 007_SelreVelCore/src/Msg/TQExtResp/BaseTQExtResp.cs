/*
 * Wraps a response message whose raw buffer is held by the base message type, and reads and writes
 * its header fields in place. Byte 6 holds a 7-bit system return code under a compression flag in
 * the top bit, and byte 7 holds a 7-bit service return code under a more-data flag. Bytes 8–9 hold
 * a two-byte response ID, and the payload runs from byte 10 to the end of the buffer. The payload
 * constructors build an outgoing message, the byte-array constructor wraps a received one, and
 * equality and hashing look only at header fields.
 */
using System;
using System.Text;

using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.TQExtResp
{
    /*
     * TQ_Resp_Data v0.003
     * 
     *  Bit     0    1    2    3    4    5    6     7  ...  8   9  10
     * 
     * Byte1   Request ID
     *                     Byte 2   Headerseq(高两位)   客户端系统级返回码
     * 
     * Byte3                        服务端返回码
     *                     Byte 4   HeaderSeq（低两位）   BodyLength（高六位）
     *                     
     * Byte5               每个live值100000(10,0000)历史值200000 (20,0000)的值(高两位)       BodyLength（低六位）
     *                     
     * Byte6                    每个live值100000(10,0000)历史值200000 (20,0000)的值(低两位)
     *                     
     * Byte7                    压缩标志（最高位）            HeaderSeq的值（六位）
     * 
     * Byte 8 - 9          ReqeustID
     * 
     * Byte 10 - N         Body
     * 
     */
    abstract class BaseTQExtResp : TQExtMsg
    {
        /// <summary>
        /// Bytes 6 and 7 each pack a 7-bit return code under a one-bit flag, so these masks keep
        /// the low seven bits, and ~mask in the flag getters picks out the top bit.
        /// </summary>
        internal const int TQEXTRESP_SYSTEM_RC_OFFSET = 6;
        internal const int TQEXTRESP_SYSTEM_RC_MASK = 0x7F;
        internal const int TQEXTRESP_SERVICE_RC_OFFSET = 7;
        internal const int TQEXTRESP_SERVICE_RC_MASK = 0x7F;
        internal const int TQEXTRESP_ID_OFFSET = 8;
        internal const int TQEXTRESP_ID_LEN = 2;
        /// <summary>
        /// The payload offset is the ID offset plus its two-byte length, and bytes 6 to 9 are the
        /// four extra bytes the constructors ask of the base beyond the payload.
        /// </summary>
        internal const int TQEXTRESP_PAYLOAD_OFFSET = 10;

        // Creation for public response
        internal BaseTQExtResp(ushort svc, ushort respId, string payload, byte sysRC = 0, byte svcRC = 0, bool isCompress = false, bool hasMoreData = false)
            : base(25985, svc, "    " + payload)
        {
            this.SystemRC = sysRC;
            this.ServiceRC = svcRC;
            this.ResponseID = respId;
            this.Compress = isCompress;
            this.MoreData = hasMoreData;
        }

        /// <summary>
        /// Asks the base for payload.Length + 4 bytes to make the same four-byte header room, sets
        /// the header fields, then copies the payload in at offset 10.
        /// </summary>
        internal BaseTQExtResp(ushort svc, ushort respId, byte[] payload, byte sysRC = 0, byte svcRC = 0, bool isCompress = false, bool hasMoreData = false)
            : base(25985, svc, payload.Length + 4)
        {
            this.SystemRC = sysRC;
            this.ServiceRC = svcRC;
            this.ResponseID = respId;
            this.Compress = isCompress;
            this.MoreData = hasMoreData;
            Buffer.BlockCopy(payload, 0, base.Bytes, TQEXTRESP_PAYLOAD_OFFSET, payload.Length);
        }

        /// <summary>
        /// Works like the byte-array form but copies only the segment's window: payload.Count bytes
        /// starting at payload.Offset of its underlying array.
        /// </summary>
        internal BaseTQExtResp(ushort svc, ushort respId, ArraySegment<byte> payload, byte sysRC = 0, byte svcRC = 0, bool isCompress = false, bool hasMoreData = false)
            : base(25985, svc, payload.Count + 4)
        {
            this.SystemRC = sysRC;
            this.ServiceRC = svcRC;
            this.ResponseID = respId;
            this.Compress = isCompress;
            this.MoreData = hasMoreData;
            Buffer.BlockCopy(payload.Array, payload.Offset, base.Bytes, TQEXTRESP_PAYLOAD_OFFSET, payload.Count);
        }

        /// <summary>
        /// Wraps an already framed message, and the header properties read straight from it with no
        /// checks here.
        /// </summary>
        internal BaseTQExtResp(byte[] data) : base(data) { }

        internal byte SystemRC
        {
            get { return (byte)(Bytes[TQEXTRESP_SYSTEM_RC_OFFSET] & TQEXTRESP_SYSTEM_RC_MASK); }
            set
            {
                // Clearing all but the top bit before OR-ing keeps the Compress flag that shares
                // this byte, so byte 0x85 set to 3 becomes 0x83.
                Bytes[TQEXTRESP_SYSTEM_RC_OFFSET] &= 0x80;
                Bytes[TQEXTRESP_SYSTEM_RC_OFFSET] |= (byte)(value & TQEXTRESP_SYSTEM_RC_MASK);
            }
        }

        internal byte ServiceRC
        {
            get { return (byte)(Bytes[TQEXTRESP_SERVICE_RC_OFFSET] & TQEXTRESP_SERVICE_RC_MASK); }
            set
            {
                // Keeps the MoreData flag in the top bit of byte 7 the same way.
                Bytes[TQEXTRESP_SERVICE_RC_OFFSET] &= 0x80;
                Bytes[TQEXTRESP_SERVICE_RC_OFFSET] |= (byte)(value & TQEXTRESP_SERVICE_RC_MASK);
            }
        }

        internal bool Compress
        {
            // True when the top bit of byte 6 is set, so 0x85 reads as Compress true and SystemRC
            // 5.
            get { return (Bytes[TQEXTRESP_SYSTEM_RC_OFFSET] & ~TQEXTRESP_SYSTEM_RC_MASK) != 0; }
            set
            {
                // Setting ORs in 0x80 and clearing ANDs with the 7-bit mask, so the system return
                // code is untouched either way.
                if(value)
                    Bytes[TQEXTRESP_SYSTEM_RC_OFFSET] |= 0x80;
                else
                    Bytes[TQEXTRESP_SYSTEM_RC_OFFSET] &= TQEXTRESP_SYSTEM_RC_MASK;
            }
        }

        internal bool MoreData
        {
            // The top bit of byte 7 marks that more parts follow, and TQExtRespBatch uses it to
            // decide when a batch is complete.
            get { return (Bytes[TQEXTRESP_SERVICE_RC_OFFSET] & ~TQEXTRESP_SERVICE_RC_MASK) != 0; }
            set
            {
                if(value)
                    Bytes[TQEXTRESP_SERVICE_RC_OFFSET] |= 0x80;
                else
                    Bytes[TQEXTRESP_SERVICE_RC_OFFSET] &= TQEXTRESP_SERVICE_RC_MASK;
            }
        }

        internal ushort ResponseID
        {
            // Stored in bytes 8–9 through BytePacker, whose byte order applies to both the read
            // and the write.
            get { return (ushort)BytePacker.unpack2ByteNum(Bytes, TQEXTRESP_ID_OFFSET); }
            set { BytePacker.pack2ByteNum(Bytes, TQEXTRESP_ID_OFFSET, value); }
        }

        internal override string getPayload()
        {
            // Decodes everything from offset 10 to the end of the buffer as UTF-8, and an empty
            // payload gives an empty string.
            return Encoding.UTF8.GetString(Bytes, TQEXTRESP_PAYLOAD_OFFSET, Bytes.Length - TQEXTRESP_PAYLOAD_OFFSET);
        }

        internal override byte[] getPayloadBytes()
        {
            // Returns a fresh copy, so changes to it do not touch the message buffer.
            byte[] buf = new byte[Bytes.Length - TQEXTRESP_PAYLOAD_OFFSET];
            Buffer.BlockCopy(Bytes, TQEXTRESP_PAYLOAD_OFFSET, buf, 0, buf.Length);
            return buf;
        }

        internal override ArraySegment<byte> getPayloadSegment()
        {
            // Unlike getPayloadBytes, the segment shares the message buffer, so later writes to
            // Bytes show through it.
            return new ArraySegment<byte>(Bytes, TQEXTRESP_PAYLOAD_OFFSET, Bytes.Length - TQEXTRESP_PAYLOAD_OFFSET);
        }

        public override bool Equals(object obj)
        {
            BaseTQExtResp that = obj as BaseTQExtResp;
            if(that == null)
                return false;

            // MoreData and the payload are not compared, so two parts of one response with
            // different content count as equal.
            return ServiceType == that.ServiceType &&
                SystemRC == that.SystemRC &&
                ServiceRC == that.ServiceRC &&
                ResponseID == that.ResponseID &&
                Compress == that.Compress;
        }

        public override int GetHashCode()
        {
            // Uses only ServiceType and ResponseID, both also compared in Equals, so equal objects
            // hash alike; service 3 with ID 7 gives 0x30007.
            return ServiceType << 16 | ResponseID;
        }
    }
}
