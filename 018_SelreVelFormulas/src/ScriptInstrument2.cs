/*
 * Builds newest-first High, Low, Open and Close lists, one bar at a time, from the series of the
 * latest InstUpdate. Update swaps in the source series, Reset rewinds and empties the built lists,
 * and each Increment prepends the next bar.
 */
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.TSC;
using System.Collections.Generic;

namespace SelreVel.Formulas
{
    public class ScriptInstrument2
    {
        private IInstrument inst;
        private InstUpdate update;

        private List<double> high;
        private List<double> low;
        private List<double> open;
        private List<double> close;

        private List<double> highSeries = EmptyList;
        private List<double> lowSeries = EmptyList;
        private List<double> openSeries = EmptyList;
        private List<double> closeSeries = EmptyList;

        private int index;

        /// <summary>
        /// Shared empty list used whenever a series is absent, so the source series fields are
        /// never null.
        /// </summary>
        private static List<double> EmptyList = new List<double>();

        public ScriptInstrument2(IInstrument inst)
        {
            this.inst = inst;
            this.high = new List<double>();
            this.low = new List<double>();
            this.open = new List<double>();
            this.close = new List<double>();    
        }

        /// <summary>
        /// Counts only the close series. The other series may differ in length, and shorter ones
        /// yield NaN once exhausted.
        /// </summary>
        public int BarCount
        {
            get { return closeSeries.Count; }
        }

        public IInstrument Instrument
        {
            get { return inst; }
        }

        public string Symbol
        {
            get { return inst.Symbol; }
        }

    
        public List<double> High
        {
            get { return high; }
        }
            
        public List<double> Low
        {
            get { return low; }
        }

        public List<double> Open
        {
            get { return open; }
        }

        public List<double> Close
        {
            get { return close; }
        }

        /// <summary>
        /// Example: with closeSeries [10, 11, 12], Close becomes [10], then [11, 10], then [12, 11,
        /// 10], and a fourth call prepends NaN. Index 0 always holds the bar added last.
        /// </summary>
        internal void Increment()
        {
            high.Insert(0, index < highSeries.Count ? highSeries[index] : double.NaN);
            low.Insert(0, index < lowSeries.Count ? lowSeries[index] : double.NaN);
            open.Insert(0, index < openSeries.Count ? openSeries[index] : double.NaN);
            close.Insert(0, index < closeSeries.Count ? closeSeries[index] : double.NaN);
            index++;
        }

        /// <summary>
        /// Rewinds to the first bar without touching the source series set by Update.
        /// </summary>
        internal void Reset()
        {
            index = 0;
            high.Clear();
            low.Clear();
            open.Clear();
            close.Clear();
        }

        internal void Update(InstUpdate update)
        {
            this.update = update;
            // A null update, or a null series within one, falls back to EmptyList, so a missing
            // close series makes BarCount 0.
            if (update != null)
            {
                highSeries = update.HighSeries ?? EmptyList;
                lowSeries = update.LowSeries ?? EmptyList;
                openSeries = update.OpenSeries ?? EmptyList;
                closeSeries = update.CloseSeries ?? EmptyList;
            }
            else
            {
                highSeries = EmptyList;
                lowSeries = EmptyList;
                openSeries = EmptyList;
                closeSeries = EmptyList;
            }
        }
    }
}
