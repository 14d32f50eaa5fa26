/*
 * Base for synchronous server replies, giving typed access to a shared 17-byte header. The header
 * holds a 2-byte length at 0, a system return code at byte 4, a byte at 5 that packs a 7-bit
 * service return code above a 1-bit signal flag, a 2-byte sequence number at 6 and an expansion
 * byte at 8. Subclasses read their bodies from offset 17 onward and use wasSuccessful to decide
 * whether those bodies hold data. The length-based constructors write the length prefix and the
 * reply type for outgoing replies, while the byte-array and copy constructors wrap existing ones.
 * ServiceCode and Rqst are kept only in fields, not in the bytes.
 */
using System;
using System.Linq;
using System.Text;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    class BaseServerSynchResp
        : MelneRag
    {
        internal const int SYSTEM_RET_CODE_OFFSET = 4;
        internal const int SERVICE_RET_CODE_OFFSET = 5;
        internal const int SEQNUM_OFFSET = 6;
        internal const int EXPANSION_OFFSET = 8;
        /// <summary>A reply's body starts after the 17-byte header (the return codes are in it).</summary>
        internal const int ASAP_ASSIGNED_LEN = 17;
        internal const int RTN_LEN = ASAP_ASSIGNED_LEN;
        internal const int SMSG_LEN_OFFSET = 0;
        internal const int SMSG_LEN_LEN = 2;
        internal const int MSG_TYPE_SYNCH_RESP = ServerSynchResp.MSG_TYPE;
        /// <summary>System and service return codes of a good reply.</summary>
        internal const int ACSS_GOOD = 0;
        internal const int ACMD_VALID = 0;

        internal const int SERVICE_RET_CODE_MASK = 0xFE;
        internal const int SERVICE_RET_CODE_SHIFT = 1;
        internal const int SIGNAL_BIT_MASK = 0x01;

        internal const int BAD_INUM = -1;

        /// <summary>
        /// The request this reply answers, set by the caller; only ToString reads it here.
        /// </summary>
        Msg.asapClientRqst.BaseClientSynchRqst rqst;
        internal Msg.asapClientRqst.BaseClientSynchRqst Rqst
        {
            get
            {
                return (rqst);
            }
            set
            {
                rqst = value;
            }
        }

        internal override String MsgName
        {
            get
            {
                return (Msg.asapClientRqst.BaseClientSynchRqst.getService(serviceCode));
            }
        }

        internal int SystemRetCode
        {
            get
            {
                return (Bytes[SYSTEM_RET_CODE_OFFSET]);
            }
            set
            {
                Bytes[SYSTEM_RET_CODE_OFFSET] = (byte)value;
            }
        }

        internal int ServiceRetCode
        {
            get
            {
                // Drops the signal bit and shifts down, so a byte of 0x07 gives service code 3.
                return ((Bytes[SERVICE_RET_CODE_OFFSET] & SERVICE_RET_CODE_MASK) >> SERVICE_RET_CODE_SHIFT);
            }
            set
            {
                // The code is ORed in, so bits already set in byte 5 stay set and the signal bit
                // is kept.
                Bytes[SERVICE_RET_CODE_OFFSET] = (byte)(Bytes[SERVICE_RET_CODE_OFFSET] | (byte)((value << SERVICE_RET_CODE_SHIFT) & SERVICE_RET_CODE_MASK));
            }
        }

        internal int Seqnum
        {
            get
            {
                return (BytePacker.unpack2ByteNum(Bytes, SEQNUM_OFFSET));
            }
            set
            {
                BytePacker.pack2ByteNum(Bytes, SEQNUM_OFFSET, (uint)value);
            }
        }

        /// <summary>
        /// Starts at -1 until a caller sets it; MsgName passes it to
        /// BaseClientSynchRqst.getService.
        /// </summary>
        int serviceCode = BAD_INUM;
        internal int ServiceCode
        {
            get
            {
                return (serviceCode);
            }
            set
            {
                serviceCode = value;
            }
        }

        internal bool SignalBit
        {
            get
            {
                if ((Bytes[SERVICE_RET_CODE_OFFSET] & SIGNAL_BIT_MASK) == 0)
                    return (false);
                else
                    return (true);
            }
            set
            {
                // Setting true sets bit 0; setting false leaves byte 5 unchanged.
                Bytes[SERVICE_RET_CODE_OFFSET] = (byte)(Bytes[SERVICE_RET_CODE_OFFSET] | (value ? (byte)1 : (byte)0));
            }
        }

        internal BaseServerSynchResp(byte[] msg)
            : base(msg)
        {
        }

        /// <summary>
        /// A 30-byte reply stores 28 here, because the length does not count its own two bytes.
        /// </summary>
        internal BaseServerSynchResp(int msgLen)
            : base(msgLen)
        {
            // Set the msg len
            BytePacker.pack2ByteNum(Bytes, SMSG_LEN_OFFSET, (uint)(msgLen - SMSG_LEN_LEN));
            MsgType = MSG_TYPE_SYNCH_RESP;
        }

        internal BaseServerSynchResp(BaseServerSynchResp response)
            : base(response)
        {
        }

        internal BaseServerSynchResp(int msgLen, int seqOfNative)
            : base(msgLen)
        {
            // Set the msg len
            BytePacker.pack2ByteNum(Bytes, SMSG_LEN_OFFSET, (uint)(msgLen - SMSG_LEN_LEN));
            MsgType = MSG_TYPE_SYNCH_RESP;
            Seqnum = seqOfNative;
        }

        internal BaseServerSynchResp(int msgLen, int seqOfNative, int lastResp)
            : base(msgLen)
        {
            // Set the msg len
            BytePacker.pack2ByteNum(Bytes, SMSG_LEN_OFFSET, (uint)(msgLen - SMSG_LEN_LEN));
            MsgType = MSG_TYPE_SYNCH_RESP;
            Seqnum = seqOfNative;
            // lastResp is written as the whole raw byte, so it sets the signal bit and the service
            // code together: 1 sets only the signal bit.
            Bytes[SERVICE_RET_CODE_OFFSET] = (byte)lastResp;
        }

        internal virtual bool wasSuccessful()
        {
            // Both codes must be zero and the signal bit is ignored, so a byte 5 of 0x01 still
            // counts as success while 0x02 does not.
            if (Bytes[SYSTEM_RET_CODE_OFFSET] != ACSS_GOOD)
                return (false);
            else if ((Bytes[SERVICE_RET_CODE_OFFSET] & SERVICE_RET_CODE_MASK) != ACMD_VALID)
                return (false);
            return (true);
        }

        public override String ToString()
        {
            StringBuilder buff = new StringBuilder("BaseServerSynchResp [");
            buff.Append("[Rqst:" + rqst + "], ");
            buff.Append("SrvRetCode: " + serviceRetCodeToString(ServiceRetCode) + ", ");
            buff.Append("SysRetCode: " + systemRetCodeToString(SystemRetCode) + ", ");
            buff.Append("SigBit: " + SignalBit + ", ");
            buff.Append("SeqNum: " + Seqnum + ", ");
            buff.Append("MsgLen: " + MsgLen);
            buff.Append("]");
            return (buff.ToString());
        }

        internal String errorString()
        {
            // A nonzero system code takes precedence over the service code.
            if (SystemRetCode != ACSS_GOOD)
                return (systemRetCodeToString(SystemRetCode));
            else
                return (serviceRetCodeToString(ServiceRetCode));
        }

        internal static String serviceRetCodeToString(int servRetCode)
        {
            return (servRetCode.ToString());
        }

        internal static String systemRetCodeToString(int sysRetCode)
        {
            return (sysRetCode.ToString());
        }

    }
}
