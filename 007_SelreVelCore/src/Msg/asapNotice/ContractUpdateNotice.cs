/*
 * Decodes a contract update notice. The header's Reserved field gives UpdateLen and QData gives
 * NumberOfTicks. The body holds a 4-byte inum at 17, a 2-byte checksum at 21 and packed contract
 * bytes from 23 up to MsgLen. PackedCon returns a new copy on each call.
 */
using System;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapNotice
{
    internal class ContractUpdateNotice : BaseServerNotice
    {
        private const Int32 INUM_OFFSET = 17;
        private const Int32 CHECKSUM_OFFSET  = 21;
        private const Int32 CHECKSUM_LEN = 2;
        private const Int32 CONTRACT_OFFSET = 23;

        internal ContractUpdateNotice(Byte[] msg) : base(msg) { }

        internal Int32 UpdateLen
        {
            get
            {
                return Reserved;
            }
        }

        internal Int32 NumberOfTicks
        {
            get
            {
                return QData;
            }
        }

        internal Int32 Inum
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, INUM_OFFSET);
            }
        }

     
        internal Int32 Checksum
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, CHECKSUM_OFFSET);
            }
        }

        internal Int32 PackedLen
        {
            get
            {
                // Derived from MsgLen rather than the array length. For example, an MsgLen of 50
                // gives 27 packed bytes.
                return MsgLen - CONTRACT_OFFSET;
            }
        }

        internal Byte[] PackedCon
        {
            get
            {
                Byte[] con = new Byte[PackedLen];
                // Array.Copy throws if PackedLen reaches past the end of Bytes.
                Array.Copy(Bytes, CONTRACT_OFFSET, con, 0, PackedLen);
                return con;
            }
        }

        public override String ToString()
        {
            return ("ContractUpdateNotice [Inum: 0x" + Convert.ToString(Inum, 16) + ", UpdateLen: " + Convert.ToString(UpdateLen) + ", NumberOfTicks: " + Convert.ToString(NumberOfTicks) + ", Checksum: 0x" + Convert.ToString(Checksum, 16) + ", PackedLen: " + Convert.ToString(PackedLen) + ", " + base.ToString() + "]");
        }
    }
}
