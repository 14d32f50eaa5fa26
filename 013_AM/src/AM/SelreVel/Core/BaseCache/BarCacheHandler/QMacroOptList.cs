/*
 * Decodes one fixed 32-byte option-list record from a byte buffer that holds consecutive records.
 * The constructor reads each field straight from the buffer through BytePacker, at the record's
 * base position plus a field offset. The instance keeps only the decoded values, not the buffer.
 */
using System;

using AM.SelreVel.Core.Util;
using AM.SelreVel.Core.API.Instruments;

namespace AM.SelreVel.Core.BaseCache.BarCacheHandler
{
    class QMacroOptList {
        /// <summary>
        /// Record layout: a 4-byte number at byte 0, a 4-byte strike at 4, a 2-byte expiration at
        /// 8, a 2-byte type code at 10, and the symbol starting at 12.
        /// </summary>
        private const int OPTLIST_INUM_OFFSET = 0;
        private const int STRIKE_OFFSET=4;
        private const int STRIKE_LEN=4;
        private const int EXPIRATION_OFFSET=8;
        private const int EXPIRATION_LEN=2;
        private const int TYPE_OFFSET=10;
        private const int TYPE_LEN=2;
        private const int SYMBOL_OFFSET=12;
        private const int OPT_LIST_LEN=32;

		private int inum;
		private int strike;
		private int expire;
		private InstrumentType type;
        private string symbol;

		/// <summary>
		/// recordOffset is a record index, not a byte position: the base is recordOffset * 32, so
		/// index 2 reads the strike at bytes 68 to 71 and the type code at bytes 74 to 75.
		/// </summary>
		internal QMacroOptList (byte[] bytes, int recordOffset) {
            this.inum = getOptListInum (bytes, recordOffset);
            this.strike = getOptListStrike (bytes, recordOffset);  
            this.expire = getOptListExpire (bytes, recordOffset);  
            this.type = getOptListType (bytes, recordOffset);
            this.symbol = getOptListSymbol (bytes, recordOffset);
        }

		internal int Inum {
			get { return inum; }      
        }

		internal int Strike {
			get { return strike; }      
        }

		internal int Expire {
			get { return expire; }      
        }

		internal InstrumentType Type {
			get { return type; }      
        }
        
        internal string Symbol {
			get { return symbol; }      
        }

        /// <summary>
        /// The text starts with the default object text, which is the class name, and a null Type
        /// prints as empty text.
        /// </summary>
        public override string ToString() {
            return base.ToString() + " "
                + this.Inum.ToString() + " "
                + this.Strike.ToString() + " "
                + this.Expire.ToString() + " "
                + this.Type?.ToString() + " "
                + this.Symbol;
        }


        private static int getOptListInum (byte[] bytes, int recordOffset) {
            return BytePacker.unpack4ByteNum (bytes, (recordOffset*OPT_LIST_LEN));
        }

        private static int getOptListStrike (byte[] bytes, int recordOffset) {
            return BytePacker.unpack4ByteNum (bytes, (recordOffset*OPT_LIST_LEN)+STRIKE_OFFSET);
        }

        private static int getOptListExpire (byte[] bytes, int recordOffset) {
            return BytePacker.unpack2ByteNum (bytes, (recordOffset*OPT_LIST_LEN)+EXPIRATION_OFFSET);
        }

        private static InstrumentType getOptListType (byte[] bytes, int recordOffset) {
            return InstrumentType.getInstrument (BytePacker.unpack2ByteNum (bytes, (recordOffset*OPT_LIST_LEN)+TYPE_OFFSET));
        }

        private static string getOptListSymbol (byte[] bytes, int recordOffset) {
            return BytePacker.unpackString (bytes, (recordOffset*OPT_LIST_LEN)+SYMBOL_OFFSET);
        }
       
    }
}
