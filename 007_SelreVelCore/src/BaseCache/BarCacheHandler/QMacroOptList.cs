/*
 * Reads one fixed-size option-list record out of a byte array. The constructor takes a record
 * index and calls one static helper per field. Each helper finds the record's first byte by
 * multiplying the index by OPT_LIST_LEN, adds its field offset, and has BytePacker unpack a number
 * or a string there. The values are kept in private fields that are only exposed through getters.
 */
using System;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.Util;

namespace SelreVel.Core.BaseCache.BarCacheHandler
{
    /// <summary>
    /// This is a help class that provides read services of the given
    /// opt list.
    /// </summary>
    internal class QMacroOptList
    {
        /// <summary>
        /// These are byte offsets within one record. For record 2 the record starts at byte 64, so
        /// the strike is read at 68, the expiration at 72, the type at 74 and the symbol at 76.
        /// </summary>
        private const int OPTLIST_INUM_OFFSET = 0;
        private const int STRIKE_OFFSET = 4;
        private const int STRIKE_LEN = 4;
        private const int EXPIRATION_OFFSET = 8;
        private const int EXPIRATION_LEN = 2;
        private const int TYPE_OFFSET = 10;
        private const int TYPE_LEN = 2;
        private const int SYMBOL_OFFSET = 12;
        /// <summary>
        /// Bytes per record. A record index times this value gives the position of that record's
        /// first byte.
        /// </summary>
        private const int OPT_LIST_LEN = 32;

        private int inum;
        private int strike;
        private int expire;
        private InstrumentType type;
        private string symbol;

        /// <summary>
        /// Reads one OPT LIST record out of the given BYTE array.
        /// </summary>
        /// <param name="bytes">Contents of the opt list, typically OPT1.TXT</param>
        /// <param name="recordOffset">Index of the record to read</param>
        internal QMacroOptList(byte[] bytes, int recordOffset)
        {

            // recordOffset is a record index, not a byte position. Each getter converts it to a
            // byte position on its own.
            this.inum = getOptListInum(bytes, recordOffset);
            this.strike = getOptListStrike(bytes, recordOffset);
            this.expire = getOptListExpire(bytes, recordOffset);
            this.type = getOptListType(bytes, recordOffset);
            this.symbol = getOptListSymbol(bytes, recordOffset);
        }

        internal int Inum
        {
            get { return this.inum; }
        }

        internal int Strike
        {
            get { return this.strike; }
        }

        internal int Expire
        {
            get { return this.expire; }
        }

        internal InstrumentType Type
        {
            get { return this.type; }
        }

        internal string Symbol
        {
            get { return this.symbol;  }
        }

        public override string ToString()
        {
            return base.ToString() + " " + this.Inum + " " + this.Strike + 
                " " + this.Expire + " " + this.Type + " " + this.Symbol;
        }

        // ---------- static helper methods to extract the pieces. -------------

        private static int getOptListInum(byte[] bytes, int recordOffset)
        {
            // The inum comes from the first four bytes of the record.
            return BytePacker.unpack4ByteNum(bytes, recordOffset * OPT_LIST_LEN);
        }

        private static int getOptListStrike(byte[] bytes, int recordOffset)
        {
            return BytePacker.unpack4ByteNum(bytes, recordOffset * OPT_LIST_LEN + STRIKE_OFFSET);
        }

        private static int getOptListExpire(byte[] bytes, int recordOffset)
        {
            // The expiration is a 2-byte number.
            return BytePacker.unpack2ByteNum(bytes, recordOffset * OPT_LIST_LEN + EXPIRATION_OFFSET);
        }

        private static InstrumentType getOptListType(byte[] bytes, int recordOffset)
        {
            int type = BytePacker.unpack2ByteNum(bytes, recordOffset * OPT_LIST_LEN + TYPE_OFFSET);
            // The raw 2-byte code is turned into an InstrumentType by getInstrument.
            return InstrumentType.getInstrument(type);
        }

        private static string getOptListSymbol(byte[] bytes, int recordOffset)
        {
            // How many bytes the symbol spans is decided by BytePacker.unpackString.
            return BytePacker.unpackString(bytes, recordOffset * OPT_LIST_LEN + SYMBOL_OFFSET);
        }
    }
}
