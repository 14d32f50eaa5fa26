using SelreVel.Core.API.Main;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.Util;
using System.Text;

namespace SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// Common header of synchronous server replies: system code at byte 4, service code and signal
    /// bit at byte 5, sequence number at bytes 6-7.
    /// </summary>
    internal class BaseServerSynchResp : MelneRag
    {
        internal const int SYSTEM_RET_CODE_OFFSET = 4;
        internal const int SERVICE_RET_CODE_OFFSET = SYSTEM_RET_CODE_OFFSET + 1;
        internal const int SEQNUM_OFFSET = 6;
        internal const int EXPANSION_OFFSET = SEQNUM_OFFSET + 2;

        internal const int SERVICE_RET_CODE_MASK = 0xfe;
        internal const int SERVICE_RET_CODE_SHIFT = 1;
        internal const int SIGNAL_BIT_MASK = 0x01;
        internal const int BAD_INUM = -1;
        BaseClientSynchRqst rqst = null;
        private int serviceCode = -1;

        internal BaseClientSynchRqst Rqst
        {
            get { return rqst; }
            set { rqst = value; }
        }


        internal int ExpansionLong
        {
            get
            {
                // The expansion long is the 4 bytes at offset 13.
                return BytePacker.unpack4ByteNum(Bytes, 13);
            }
            set
            {
                BytePacker.pack4ByteNum(Bytes, 13, (uint)value);
            }
        }

        /// <summary>
        ///  ServiceName
        /// </summary>
        internal override string MsgName
        {
            get
            {
                return BaseClientSynchRqst.getService(serviceCode);
            }
        }

        /// <summary>
        /// SystemRetCode: if non-zero, it is an actual system error. Refer to the system return codes in Chapter 8; but if zero, the return code is a service return code also in chapter 8.
        /// </summary>
        internal int SystemRetCode
        {
            get
            {
                return Bytes[SYSTEM_RET_CODE_OFFSET];
            }
            set
            {
                this.Bytes[SYSTEM_RET_CODE_OFFSET] = (byte)value;
            }
        }

        /// <summary>
        /// ServiceRetCode: these are explained in Chapter 5 and Chapter 8. You can retrieve the actual code by shifting the byte one bit to the right.
        /// </summary>
        internal int ServiceRetCode
        {
            get
            {
                // The service code lives in the upper 7 bits; bit 0 is the signal bit. Byte 0x0B
                // gives service code 5 with the signal bit set.
                return (this.Bytes[SERVICE_RET_CODE_OFFSET] & SERVICE_RET_CODE_MASK) >> 1;
            }
            set
            {
                // The setter only ORs bits in, so it does not clear a code already set.
                this.Bytes[SERVICE_RET_CODE_OFFSET] |= (byte)(value << 1 & SERVICE_RET_CODE_MASK);
            }
        }

        /// <summary>
        /// Seqnum Set by client request and the same sequence number returned by server
        /// </summary>
        internal int Seqnum
        {
            get
            {
                return BytePacker.unpack2ByteNum(this.Bytes, SEQNUM_OFFSET);
            }
            set
            {
                BytePacker.pack2ByteNum(this.Bytes, SEQNUM_OFFSET, (uint)value);
            }
        }
        internal int ServiceCode
        {
            set
            {
                serviceCode = value;
            }
        }

        /// <summary>
        /// SignalBit depends on the Service Code. Explained later.
        /// we only care about it being 0 or not
        /// </summary>
        internal bool SignalBit
        {
            get
            {
                return (this.Bytes[SERVICE_RET_CODE_OFFSET] & SIGNAL_BIT_MASK) != 0;
            }
        }

        /// <summary>
        /// Builds a Resp bytearray from scratch from the previous inherranted static fields (leftover from MelneRag)
        /// </summary>
        /// <param name="msgLen">message length</param>
        internal BaseServerSynchResp(int msgLen) : base(msgLen)
        {
            // The length field counts the bytes after itself, so a 30-byte message stores 28.
            BytePacker.pack2ByteNum(Bytes, 0, (uint)(msgLen - 2));//The -2 is to take up the msgLen itself
            MsgType = 1409;
        }

        internal BaseServerSynchResp(BaseServerSynchResp response) : base(response)
        {
        }


        internal BaseServerSynchResp(byte[] msg) : base(msg)
        {
        }

        /// <summary>
        /// Succeeds only when the system code is zero and the service code bits are zero; the
        /// signal bit is ignored.
        /// </summary>
        internal virtual bool wasSuccessful()
        {
            if (Bytes[SYSTEM_RET_CODE_OFFSET] != 0)
                return false;

            if ((Bytes[SERVICE_RET_CODE_OFFSET] & SERVICE_RET_CODE_MASK) != 0)
                return false;

            return true;
        }


        public override string ToString()
        {
            StringBuilder str = new StringBuilder("BaseServerSynchResp [");
            str.Append("[Rqst:" + rqst + "], ");
            str.Append("SrvRetCode: " + serviceRetCodeToString(ServiceRetCode) + ", ");
            str.Append("SysRetCode: " + systemRetCodeToString(SystemRetCode) + ", ");
            str.Append("SigBit: " + SignalBit + ", ");
            str.Append("SeqNum: " + Seqnum + ", ");
            str.Append("MsgLen: " + MsgLen);
            str.Append("]");
            return str.ToString();
        }


        internal string errorString()
        {
            // A non-zero system code takes precedence over the service code.
            if (SystemRetCode != 0)
            {
                return systemRetCodeToString(SystemRetCode);
            }
            return serviceRetCodeToString(ServiceRetCode);
        }

        /// <summary>
        /// ServiceRetCode: these are explained in Chapter 5 and Chapter 8. You can retrieve the actual code by shifting the byte one bit to the right.
        /// </summary>
        internal static string serviceRetCodeToString(int servRetCode)
        {
            return AGError.GetErrorObj(servRetCode).InvariantString;
        }

        /// <summary>
        /// SystemRetCode: if non-zero, it is an actual system error. Refer to the system return codes in Chapter 8; but if zero, the return code is a service return code also in chapter 8.
        /// </summary>
        internal static string systemRetCodeToString(int sysRetCode)
        {
            return AGError.GetErrorObj(sysRetCode).InvariantString;
        }
    }
}
