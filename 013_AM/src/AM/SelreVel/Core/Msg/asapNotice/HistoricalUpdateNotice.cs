using System;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapNotice
{
    /// <summary>
    /// Description of HistoricalUpdateNotice.
    /// </summary>
    // A RT_NOTICE/NL_NEW_HISTORY.
    internal class HistoricalUpdateNotice: BaseServerNotice
    {
        // History types carcarried in QData.
		internal const int TICKS_UPDATE 	= 0;
		internal const int INTRADAY_UPDATE 	= 1;
		internal const int DAILY_UPDATE 	= 2;
        
        // Expansion fields.
		private const int INUM_OFFSET = 17;
		private const int START_OFFSET = 21;
		private const int START_LEN = 4;
		private const int END_OFFSET = 25;
		private const int END_LEN = 4;
		private const int DBID_OFFSET = 29;
		private const int DBID_LEN = 2;
        
		// Constructs a history update notice.
        internal HistoricalUpdateNotice(byte[] msg):base(msg) {}
        
		// Returns the inum field.
		internal int Inum {
			get {
				return BytePacker.unpack4ByteNum(this.Bytes, INUM_OFFSET);
			}
		}
		
		// Returns the start field.
        internal int Start {
			get {
				return BytePacker.unpack4ByteNum(this.Bytes, START_OFFSET);
			}
		}

		// Returns the end field.
		internal int End {
			get {
				return BytePacker.unpack4ByteNum(this.Bytes, END_OFFSET);
			}
		}
		
		// Returns the dbid field.
		internal int DbID {
			get {
				return BytePacker.unpack2ByteNum(this.Bytes, DBID_OFFSET);
			}
		}
		
        public override string ToString() {
			string res = "HistoricalUpdateNotice [Inum: 0x" + Convert.ToString(this.Inum, 16) + ", Start: " 
				+ Convert.ToString(this.Start) + "End: " + Convert.ToString(this.End) + "DbID: "
					+ Convert.ToString(this.DbID)+" "+base.ToString()+"]";
			return res;
		}
    }
}
