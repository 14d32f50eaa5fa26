/*
 * Gives scripts a view of one instrument's latest price series. Update copies the series out of an
 * InstUpdate and falls back to a shared empty list for any that are missing. The High, Low, Open,
 * Close, Vol and OpInt properties therefore never return null.
 */
using System;
using System.Collections.Generic;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Studies;

namespace SelreVel.Formulas
{
    public class ScriptInstrument
    {
        private IInstrument inst;
        private InstUpdate update;

        private List<double> high = EmptyList;
        private List<double> low = EmptyList;
        private List<double> open = EmptyList;
        private List<double> close = EmptyList;
        private List<double> vol = EmptyList;
        private List<double> opint = EmptyList;
        /// <summary>
        /// Static fields are set before any instance is built, so the instance initializers above
        /// receive this list and not null. Because it is shared, anything added to it would appear
        /// in every instance.
        /// </summary>
        private static List<double> EmptyList = new List<double>();

        public ScriptInstrument(IInstrument inst)
        {
            this.inst = inst;
        }

        /// <summary>
        /// BarCount follows Close alone, so an update with no close series gives 0 even if High is
        /// present.
        /// </summary>
        public int BarCount { get { return close.Count; } }
        public IInstrument Instrument { get { return inst; } }
        public String Symbol { get { return inst.Symbol; } }
        public List<double> High { get { return high; } }
        public List<double> Low { get { return low; } }
        public List<double> Open { get { return open; } }
        public List<double> Close { get { return close; } }
        public List<double> Vol { get { return vol; } }
        public List<double> OpInt { get { return opint; } }

        internal void Update(InstUpdate update)
        {
            // A null update resets every series to the empty list.
            this.update = update;
            if (update != null)
            {
                high = update.HighSeries ?? EmptyList;
                low = update.LowSeries ?? EmptyList;
                open = update.OpenSeries ?? EmptyList;
                close = update.CloseSeries ?? EmptyList;
                vol = update.VolumeSeries ?? EmptyList;
                opint = update.OpenInterestSeries ?? EmptyList;
            }
            else
            {
                high = EmptyList;
                low = EmptyList;
                open = EmptyList;
                close = EmptyList;
                vol = EmptyList;
                opint = EmptyList;
            }
        }
    }
}
