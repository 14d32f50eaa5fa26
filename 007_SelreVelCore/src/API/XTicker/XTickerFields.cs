using System;

namespace SelreVel.Core.API.XTicker {
    /// <summary>
    /// Encapsulates requested fields for an XTicker update subscription
    /// </summary>
    public class XTickerFields {
        
        /// <summary> Flags options for XTickerFields </summary>
        [FlagsAttribute]
        public enum xtickerFlags {
            /// <summary>
            /// The flags travel to the server as their int value, so these numbers are part of the
            /// request. GT_BY_EXCHANGE is 0 and cannot be tested with a bitwise AND or HasFlag; it
            /// is chosen by leaving GT_BY_SYMBOL clear.
            /// </summary>
            GT_BY_EXCHANGE = 0x0000,
            GT_BY_SYMBOL = 0x0001,
            GT_TRADE = 0x0002,
            GT_BIDASK = 0x0004,
            GT_PREV = 0x0008,
            GT_TRADESIZE = 0x0010,
            GT_VOLUME = 0x0020,
            GT_SYMBOL = 0x0040,
            GT_TRADETIME = 0x0080,
            GT_BATE = 0x0100,
            GT_DOSPIN = 0x0200,
            GT_BIDASKSIZE = 0x0400,
            GT_NO_DUPS = 0x0800,
            GT_UNITS = 0x1000,
            GT_OPEN = 0x2000,
            /// <summary>
            /// XTickerHandler checks this bit on the request to tell a cancel from a subscription.
            /// A successful response to it clears the handler's subscription id instead of setting
            /// it.
            /// </summary>
            GT_DELETE = 0x4000, // also used to cancel subscriptions
        };

        /// <summary>
        /// When known, the ID of the requested XTicker
        /// </summary>
        private int xtickerID;
        /// <summary>
        /// All values are fixed at construction and passed unchanged into GetXTickerRqst by
        /// XTickerHandler.
        /// </summary>
        private int cTimer;
        private int iTimer;
        private int rTimer;
        private int type;
        private string inlist;
        private xtickerFlags flags;

        /// <summary>
        /// Most public constructor, initializes the XTickerFields with an id of 0
        /// </summary>
        /// <param name="flags">GT flags for the XTicker</param>
        /// <param name="cTimer">Confirm timer in milliseconds</param>
        /// <param name="iTimer">Incremental timer in milliseconds</param>
        /// <param name="rTimer">Refresh timer in milliseconds</param>
        /// <param name="type">Type value</param>
        /// <param name="inlist">Inlist name for the subscription</param>
        public XTickerFields(xtickerFlags flags, int cTimer, int iTimer, int rTimer, int type, String inlist)
        {
            // Id 0 means no subscription id is known yet. XTickerHandler likewise treats 0 as
            // having nothing to cancel.
            this.xtickerID = 0;
            this.flags = flags;
            this.cTimer = cTimer;
            this.iTimer = iTimer;
            this.rTimer = rTimer;
            this.type = type;
            this.inlist = inlist;
        }

        /// <summary>
        /// "Full" constructor, allows the caller to set all values
        /// </summary>
        /// <param name="xTickerID">ID for the subscription</param>
        /// <param name="flags">GT flags for the XTicker</param>
        /// <param name="cTimer">Confirm timer in milliseconds</param>
        /// <param name="iTimer">Incremental timer in milliseconds</param>
        /// <param name="rTimer">Refresh timer in milliseconds</param>
        /// <param name="type">Type value</param>
        /// <param name="inlist">Inlist name for the subscription</param>
        public XTickerFields(int xTickerID, xtickerFlags flags, int cTimer, int iTimer, int rTimer, int type, String inlist) 
        {
            // A request with a known id and GT_DELETE has the same shape as the cancel that
            // XTickerHandler.Dispose sends.
            this.xtickerID = xTickerID;
            this.flags = flags;
            this.cTimer = cTimer;
            this.iTimer = iTimer;
            this.rTimer = rTimer;
            this.type = type;
            this.inlist = inlist;
        }

        /// <summary>
        /// Returns the ID of the requested subscription
        /// </summary>
        public int XTickerID {
            get { return xtickerID; }
        }

        /// <summary>
        /// Returns the flags in use by the requested subscription
        /// </summary>
        public xtickerFlags Flags {
            get { return flags; }
        }

        /// <summary>
        /// Returns confirm timer value (in milliseconds) for the requested subscription
        /// </summary>
        public int CTimer { 
            get { return cTimer; }
        }

        /// <summary>
        /// Returns the incremental timer value (in milliseconds) for the requested subscription
        /// </summary>
        public int ITimer { 
            get { return iTimer; }
        }

        /// <summary>
        /// Returns the refresh timer value (in milliseconds) for the requested subscription
        /// </summary>
        public int RTimer { 
            get { return rTimer; }
        }

        /// <summary>
        /// Returns the type value for the requested subscription
        /// </summary>
        public int Type { 
            get { return type; }
        }

        /// <summary>
        /// Returns the name of the inlist for the requested subscription
        /// </summary>
        public string Inlist {
            get { return inlist; }
        }

        /// <summary>
        /// Returns a simple string representation of the object
        /// </summary>
        public string toString() {
            return "XTickerFields:  Flags: " + this.Flags + " CTimer: " + this.CTimer + " ITimer: " + this.ITimer +
                " RTimer: " + this.RTimer + " Type: " + this.Type + " Inlist: " + this.Inlist;
        }
    }
}
