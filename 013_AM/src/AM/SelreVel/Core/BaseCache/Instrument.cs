/*
 * Instrument adapts BaseInst for the cache. Found, watching and not-found transitions run the base
 * logic inside a lock on the instance and then update the fields kept here. The server inum passed
 * to SetFound becomes the lookup inum, and that value also decides whether the instrument is
 * marked pseudo. Two flags record outstanding find and get-con requests, and moving to stale data
 * clears both.
 */
using System;
using AM.SelreVel.Core.API.Instruments;
using AM.SelreVel.Core.BaseCache.Instruments;

namespace AM.SelreVel.Core.BaseCache {

    public class Instrument : BaseInst {

        private int lookupInum;
        private bool isPseudoInst;
        /// <summary>
        /// Sets bits 31 and 29. IsPseudoInum treats an inum as pseudo when either bit is set, so
        /// every negative inum counts as pseudo.
        /// </summary>
        private const uint PSEUDO_INUM_MASK= 0xa0000000;
        private bool findInstRqstOutstanding;
        public bool getConRqstOutstanding;
        public bool getFundamental = false;
        public bool unauthorizeSymbol = false;

        internal static int NoNum {
	        get { return InstEnums.NoNum;}
        }
 
         internal static int SkipNum {
            get { return InstEnums.SkipNum;}
        }
 
	    internal static int MinNum {
	        get { return InstEnums.MinNum;}
        }
 

	    internal static int MaxBidAskDelta {
	        get { return 32767;}
        }

	    internal bool IsPending{
	        get { return State == InstState.PENDING;}
        }
	    internal bool IsNotFound{
	        get { return State == InstState.NOT_FOUND;}
        }
	    internal bool IsWatching{
	        get { return State == InstState.WATCHING;}
        }
	    internal bool IsStale{
	        get { return State == InstState.STALE_DATA;}
        }

        internal Instrument(string lookupSymbol)
            : base(lookupSymbol) {
        }

        public override string LookupSymbol {
            get { return base.LookupSymbol; }
        }

        public override String Symbol {
            get { return instData.Symbol; }
        }

        public override String Description {
            get { return instData.Description; }
        }

        internal int LookupInum {
            get { return lookupInum; }
            // The setter can only raise isPseudoInst. Assigning a non-pseudo value later leaves
            // the flag as it was.
            set {
                lookupInum = value;
                if (IsPseudoInum(value)) {
                    isPseudoInst = true;
                }
            }
        }

        /// <summary>
        /// The base transition runs before serverInum is stored as the lookup inum. Both steps sit
        /// in the same lock, so other code that locks this instance sees both updates or neither.
        /// </summary>
        internal override void SetFound(int serverInum) {
            lock (this) {
                base.SetFound(serverInum);
                LookupInum = serverInum;
            }
        }

        internal override void SetWatching() {
            lock (this) {
                base.SetWatching();
            }
        }

        internal override void SetNotFound(String lookupSymbol, String description) {
            lock (this) {
                base.SetNotFound(lookupSymbol, description);
                // Leaving the watching-fundamentals flag set after not-found would suggest
                // fundamentals are still being followed for a symbol that was not found.
                watchingFundamentals = false;
            }
        }

        /// <summary>
        /// The int and uint operands are widened to long before the AND. Example: 0x20000001 gives
        /// a nonzero result and counts as pseudo, while 0x00001234 gives zero and does not.
        /// </summary>
        internal bool IsPseudoInum(int inum) {
            return (inum & PSEUDO_INUM_MASK) != 0;
        }

        internal bool FindInstRqstOutstanding {
            get { return findInstRqstOutstanding; }
            set { findInstRqstOutstanding = value;}
        }
        internal bool GetConRqstOutstanding {
            get { return getConRqstOutstanding; }
            set { getConRqstOutstanding = value; }
        }
        /// <summary>
        /// Runs the base transition first. Afterwards the instrument no longer reports any find or
        /// get-con request as outstanding.
        /// </summary>
        internal override void SetStaleData(string message) {
            base.SetStaleData(message);
            findInstRqstOutstanding = false;
            getConRqstOutstanding = false;
        }
        internal void BarRequestFulfilled(String requestID)
        {
        }
    }
}
