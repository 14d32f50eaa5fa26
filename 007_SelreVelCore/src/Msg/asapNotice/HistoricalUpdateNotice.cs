/*
 * Decodes a historical update notice. It holds a 4-byte inum at byte 17, 4-byte start and end
 * values at 21 and 25, and a database ID in the low three bits of the 2-byte field at 29.
 */
using SelreVel.Core.Util;
using System;
namespace SelreVel.Core.Msg.asapNotice
{
    internal class HistoricalUpdateNotice : BaseServerNotice
    {
        internal const int TICKS_UPDATE = 0x0;
        internal const int INTRADAY_UPDATE = 0x1;
        internal const int DAILY_UPDATE = 0x2;

        private const int INUM_OFFSET = 17;

        private const int START_OFFSET = 21;
        private const int START_LEN = 4;

        private const int END_OFFSET = 25;
        private const int END_LEN = 4;

        private const int DBID_OFFSET = 29;
        private const int DBID_LEN = 2;

        internal HistoricalUpdateNotice(byte[] msg) : base(msg) { }

        internal int Inum
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, INUM_OFFSET);
            }
        }

        internal int Start
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, START_OFFSET);
            }
        }

        internal int End
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, END_OFFSET);
            }
        }

        internal int DbID
        {
            get
            {
                // The mask keeps 0–7 only. For example, a field of 0x000A gives DbID 2.
                return BytePacker.unpack2ByteNum(Bytes, DBID_OFFSET) & 0x0007;
            }
        }

        public override String ToString()
        {
            return "HistoricalUpdateNotice [Inum: 0x" + Convert.ToString(Inum, 16) + ", Start: " + Convert.ToString(Start) + "End: " + Convert.ToString(End) + "DbID: " + Convert.ToString(DbID) + " " + base.ToString() + "]";
        }
    }
}
