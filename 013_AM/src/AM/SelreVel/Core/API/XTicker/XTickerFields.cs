/*
 * Holds the fixed settings for an XTicker request: which data to include, three timer values, a
 * type number and an input list string. The two constructors differ only in the ID, which the
 * shorter one sets to 0. Every value can then only be read back through getters, because nothing
 * shown changes it after construction.
 */
using System;

namespace AM.SelreVel.Core.API.XTicker
{
    public class XTickerFields
    {
        private int xtickerID;
        private int cTimer;
        private int iTimer;
        private int rTimer;
        private int type;
        private string inlist;
        private XTickerFields.xtickerFlags flags;

        public XTickerFields(XTickerFields.xtickerFlags flags, int cTimer, int iTimer, int rTimer, int type, string inlist)
        {
            this.xtickerID = 0;
            this.flags = flags;
            this.cTimer = cTimer;
            this.iTimer = iTimer;
            this.rTimer = rTimer;
            this.type = type;
            this.inlist = inlist;
        }

        public XTickerFields(int xTickerID, XTickerFields.xtickerFlags flags, int cTimer, int iTimer, int rTimer, int type, string inlist)
        {
            this.xtickerID = xTickerID;
            this.flags = flags;
            this.cTimer = cTimer;
            this.iTimer = iTimer;
            this.rTimer = rTimer;
            this.type = type;
            this.inlist = inlist;
        }

        public int XTickerID
        {
            get
            {
                return xtickerID;
            }
        }

        public XTickerFields.xtickerFlags Flags
        {
            get
            {
                return flags;
            }
        }

        public int CTimer
        {
            get
            {
                return cTimer;
            }
        }

        public int ITimer
        {
            get
            {
                return iTimer;
            }
        }

        public int RTimer
        {
            get
            {
                return rTimer;
            }
        }

        public int Type
        {
            get
            {
                return type;
            }
        }

        public string Inlist
        {
            get
            {
                return inlist;
            }
        }

        /// <summary>
        /// Builds a readable summary of every setting except the ID; because the enum has [Flags],
        /// a Flags value of 6 prints as "GT_TRADE, GT_BIDASK".
        /// </summary>
        public string toString()
        {
            return "XTickerFields:  Flags: " + (object)this.Flags + " CTimer: " + (object)this.CTimer + " ITimer: " + (object)this.ITimer + " RTimer: " + (object)this.RTimer + " Type: " + (object)this.Type + " Inlist: " + this.Inlist;
        }

        /// <summary>
        /// Members other than GT_BY_EXCHANGE are single bits meant to be OR-ed together, so
        /// GT_BY_SYMBOL | GT_TRADE | GT_BIDASK gives 7.
        /// </summary>
        [Flags]
        public enum xtickerFlags
        {
            /// <summary>
            /// This member is zero, so it is not a bit of its own: it describes any value whose
            /// GT_BY_SYMBOL bit is clear, and HasFlag(GT_BY_EXCHANGE) returns true for every value.
            /// </summary>
            GT_BY_EXCHANGE = 0,
            GT_BY_SYMBOL = 1,
            GT_TRADE = 2,
            GT_BIDASK = 4,
            GT_PREV = 8,
            GT_TRADESIZE = 16,
            GT_VOLUME = 32,
            GT_SYMBOL = 64,
            GT_TRADETIME = 128,
            GT_BATE = 256,
            GT_DOSPIN = 512,
            GT_BIDASKSIZE = 1024,
            GT_NO_DUPS = 2048,
            GT_UNITS = 4096,
            GT_OPEN = 8192,
            GT_DELETE = 16384,
            GT_BUYSELL_IND = 32768,
        }
    }
}
