/*
 * Carries the details of one bar-cache change to event handlers: the bar index, the kind of
 * change, the cache itself, a request id and a list of instrument entries. The two shorter
 * constructors chain to the full one. They fill in request id 0 (UNREQUESTED_MESSAGE_ID) and the
 * shared empty instrument list, so InstList is not null for events built through them. ToString
 * shows the changed bar's value only when the index is positive, and the request id otherwise.
 */
using System;

namespace SelreVel.Core.API.BarCaches {
    public partial class BarCacheEventArgs : EventArgs {

        /// <summary>
        /// BAR_UPDATED is assigned CUR_BAR_CHANGED, so both names share one underlying value and no
        /// comparison or switch can tell them apart.
        /// </summary>
        public enum ChangedVals { CUR_BAR_CHANGED, NEW_BAR_ADDED, REPLACE, VOCV_CHANGED, REQUEST_SATISFIED, NO_CHANGE, BAR_UPDATED = CUR_BAR_CHANGED };

        /// <summary>
        /// Request id given to events raised without a request, through the three-argument
        /// constructor.
        /// </summary>
        internal const int UNREQUESTED_MESSAGE_ID = 0;

        private int curBar;
        private ChangedVals changedVal;
        private IBarCache barCache;
        private int requestID;
        private InstEntry[] instList;

        internal BarCacheEventArgs(int curBar, ChangedVals changedVal, IBarCache barCache, int requestID, InstEntry[] instList) {
            this.curBar = curBar;
            this.changedVal = changedVal;
            this.barCache = barCache;
            this.requestID = requestID;
            this.instList = instList;
        }
        internal BarCacheEventArgs(int curBar, ChangedVals changedVal, IBarCache barCache, int requestID)
            : this(curBar, changedVal, barCache, requestID, BarCacheEventArgs.EmptyInstList) {
        }
        internal BarCacheEventArgs(int curBar, ChangedVals changedVal, IBarCache barCache)
            : this(curBar, changedVal, barCache, UNREQUESTED_MESSAGE_ID, BarCacheEventArgs.EmptyInstList) {
        }
        /// <summary>
        /// One zero-length array shared by every event built without an instrument list, so all
        /// such events reference the same object.
        /// </summary>
        internal static InstEntry[] EmptyInstList = new InstEntry[0];

        internal int RequestID {
            get { return this.requestID; }
        }
        public int CurBar {
            get { return this.curBar; }
        }

        public ChangedVals ChangedVal {
            get { return this.changedVal; }
        }
        public IBarCache CurBarCache {
            get { return this.barCache; }
        }
        public InstEntry[] InstList {
            get { return this.instList; }
        }

        public override string ToString() {
            // An index of 0 or below takes the other branch, which prints the request id and does
            // not index barCache.
            if (curBar > 0) {
                return "ChangedVal = " + changedVal.ToString() + ", barCache[" + curBar + "] = " + barCache[curBar] + ", instListCount:" + instList.Length;
            }
            else {
                return "ChangedVal = " + changedVal.ToString() + ", requestID: " + requestID;
            }
        }
    }
}
