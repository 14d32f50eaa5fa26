/*
 * Builds FIND_MULTIPLE lookups either by symbol strings or by 4-byte inums. The factories first
 * size the message, then OR flag bits into Bytes[5], then pack the list starting after two 4-byte
 * mode fields. findID is kept in the object and is not packed. maxSymbolsReached is a separate
 * check of whether an instrument list's symbols would reach the size threshold.
 */
using System;
using System.Collections.Generic;

using SelreVel.Core.API.Util;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapClientRqst
{
    internal class FindMultipleRqst : BaseClientSynchRqst
    {
        /// <summary>
        /// Bit values ORed into Bytes[5] by packRqstType, alongside the bare bits 1 and 2.
        /// </summary>
        private const byte QDATA_FIND_INUM = 4;
        private const byte QDATA_GET_CONTRACT = 8;
        private const byte QDATA_FUND_DATA = 16;

        private const int IBTMODE_OFFSET = FIRST_DATA_OFFSET; //17-20 IBTMODE   
        private const int IBTMODE_LEN = 4;
        private const int IFDMODE_OFFSET = IBTMODE_OFFSET + IBTMODE_LEN; //21-24 IFDMODE
        private const int IFDMODE_LEN = 4;

        private const int SYMBOL_INUM_OFFSET = IFDMODE_OFFSET + IFDMODE_LEN;
        private const int THRESHOLD_LEN = 1024;
        private int findID;

        private FindMultipleRqst(int len, int findID)
            : base(len, ClientMsgType.FIND_MULTIPLE)
        {
            this.findID = findID;
        }

        /// <summary>
        /// Returns true only when there are at least 100 instruments and SYMBOL_INUM_OFFSET plus
        /// each lookup symbol's length plus one terminator reaches 1024. Example: 200 symbols of 5
        /// characters add 1200 and return true, while 100 symbols of 4 characters add 500. Null or
        /// fewer than 100 instruments return false without summing.
        /// </summary>
        internal static bool maxSymbolsReached(ICollection<Instrument> instList)
        {
            if (instList == null || instList.Count < 100)
                return false;
            int len = SYMBOL_INUM_OFFSET;
            foreach (Instrument inst in instList)
            {
                len += inst.LookupSymbol.Length + 1;
            }
            if (len < THRESHOLD_LEN)
                return false;
            return true;
        }

        internal static FindMultipleRqst symbolFactory(int findID, ICollection<String> symbols, bool rtUpdateOriginal, bool rtUpdateFlex, bool getFund)
        {
            // Each symbol takes its length plus one terminator byte, matching how packSymbols
            // advances.
            int len = SYMBOL_INUM_OFFSET;
            foreach (String symbol in symbols)
                len += symbol.Length + 1;
            FindMultipleRqst rqst = new FindMultipleRqst(len, findID);
            rqst.packRqstType(true, rtUpdateOriginal, rtUpdateFlex, getFund);
            rqst.packSymbols(symbols);
            return rqst;
        }

        internal static FindMultipleRqst inumFactory(int findID, ICollection<int> inums, bool rtUpdateOriginal, bool rtUpdateFlex, bool getFund)
        {
            // Four bytes per inum, for example 10 inums add 40 bytes after SYMBOL_INUM_OFFSET.
            FindMultipleRqst rqst = new FindMultipleRqst(SYMBOL_INUM_OFFSET + inums.Count*4, findID);
            rqst.packRqstType(false, rtUpdateOriginal, rtUpdateFlex, getFund);
            rqst.packInums(inums);
            return rqst;
        }

        internal int FindID
        {
            get
            {
                return findID;
            }
        }

        /// <summary>
        /// QDATA_FIND_INUM is set when find is true, which is the symbol path, and
        /// QDATA_GET_CONTRACT is always set. Bits 2 and 1 come from rtUpdateFlex and
        /// rtUpdateOriginal. Only getFund writes IBTMODE, with the Equal search value; IFDMODE is
        /// never written here.
        /// </summary>
        private void packRqstType(bool find, bool rtUpdateOriginal, bool rtUpdateFlex, bool getFund)
        {
            if (find)
            {
                Bytes[5] |= QDATA_FIND_INUM;
            }
            Bytes[5] |= QDATA_GET_CONTRACT;
            if (rtUpdateFlex)
            {
                Bytes[5] |= 2;
            }
            if (rtUpdateOriginal)
            {
                Bytes[5] |= 1;
            }
            if (getFund)
            {
                Bytes[5] |= QDATA_FUND_DATA;
                BytePacker.pack4ByteNum(Bytes, IBTMODE_OFFSET, BTSearchType.Equal.SearchVal);
            }
        }

        private void packSymbols(ICollection<String> symbols)
        {
            int curPos = SYMBOL_INUM_OFFSET;
            foreach (String symbol in symbols)
            {
                String curSymbol = symbol;
                // Symbols are uppercased unless AspenSymbol reports them as quoted or mixed case,
                // in which case they go out as given.
                if (!AspenSymbol.IsQuoted(curSymbol) && !AspenSymbol.IsMixedCase(curSymbol))
                {
                    curSymbol = curSymbol.ToUpper() ;
                }
                BytePacker.writeString(Bytes, curSymbol, curPos, curSymbol.Length + 1);
                curPos += curSymbol.Length + 1;
            }
        }

        private void packInums(ICollection<int> inums)
        {
            int curPos = SYMBOL_INUM_OFFSET;
            foreach (int inum in inums)
            {
                BytePacker.pack4ByteNum(Bytes, curPos, inum);
                curPos += 4;
            }
        }
    }
}
