using System;
using System.Collections.Generic;

namespace SQLiteEntity
{
    public class GetBarsResponseMessage : TSSResponseMessage
    {
        // IntBarIncludeOutsideMarket
        public bool IsIncOutsideMkt;

        // TSSBarResponse
        public List<TSSBarResponse> Bars;
        /// <summary>
        /// MinValue means the value was not supplied.
        /// </summary>
        public DateTime StampCompleteTime = DateTime.MinValue;

        // Last edit
        public DateTime LastEditTime = DateTime.MinValue;

        // Last time updated
        public DateTime LastTimeUpdate = DateTime.MinValue;

        /// <summary>
        /// Null unless the response sets it; nothing here initializes it.
        /// </summary>
        public List<String> TimeGap;

        // Snapshot or Backfwd request (intraday)
        public GetBarsUpdateType UpdateType;

        // Constructor
        public GetBarsResponseMessage() : base()
        {
        }
    }

    /// <summary>
    /// One bar as returned by the service. Any price or volume field may be null.
    /// </summary>
    public class TSSBarResponse
    {
        // The Time of the movement reported by the Bar in UTC time.
        public DateTime D;

        // The opening price of the Bar
        public Nullable<double> O;

        // The highest price observed for this time interval
        public Nullable<double> H;

        // The lowest price observed for this time interval
        public Nullable<double> L;

        // The closing price of the Bar (the last price seen in the interval)
        public Nullable<double> C;

        // The volume of transactions observed during this time interval
        public Nullable<long> V;

        // The buyer volume of transactions observed during this time interval
        public Nullable<long> B;

        // The seller volume of transactions observed during this time interval
        public Nullable<long> S;

        // The ATO volume of transactions observed during this time interval
        public Nullable<long> A;

        // The value of transactions observed during this time interval
        public Nullable<long> VA;

        // The buyer value of transactions observed during this time interval
        public Nullable<long> BVA;

        // The seller value of transactions observed during this time interval
        public Nullable<long> SVA;

        // The ATO value of transactions observed during this time interval
        public Nullable<long> AVA;

        // The OpenInterest
        public Nullable<long> OI;

        /// <summary>
        /// Parameterless constructor, so JSON deserialization can create the object.
        /// </summary>
        public TSSBarResponse()
        {
        }
    }
}
