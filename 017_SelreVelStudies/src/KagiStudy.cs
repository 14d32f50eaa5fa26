/*
 * Draws Kagi lines for an instrument. When the chart's bar width already produces Kagi bars,
 * KagiStudy copies the cache's high, low and direction series straight onto its lines. Otherwise
 * it rebuilds Kagi bars from close values, using a reversal amount derived from KagiParameters
 * through RenkoStudy.CalculateBoxSize. It then hands those bars to RenkoStudy.CompleteOutput to
 * fill the lines. Prices are converted to integer feed units at the instrument's scale before any
 * comparison, so reversals are tested in whole units.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using SelreVel.Core.API;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Studies.Properties;
using SelreVel.Utilities;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
    [DataContract]
    [Primitive(true)]
    public class KagiStudy : Study
    {
        /// <summary>
        /// Line order is fixed, because the High, Low, Direction and Close properties read Lines by
        /// position; reordering here breaks them. The Close line is transparent and not drawn, and
        /// Calculate never assigns it.
        /// </summary>
        public KagiStudy()
        {
            Parameters = new KagiParameters();
            Lines.AddRange(new StudyLine[]
            {
                new StudyLine(Resources.High, 2, (ThemeColor)12, PlotType.Kagi),
                new StudyLine(Resources.Low, 1, (ThemeColor)13, PlotType.Kagi),
                new DirectionLine(Resources.Direction, 1, (ThemeColor)16, PlotType.Kagi),
                new StudyLine(Resources.Close, 1, ThemeColors.Transparent, PlotType.NotDrawn),
            });
        }

        public override int BarPitch
        {
            get
            {
                return 6;
            }
        }
        /// <summary>
        /// The Low line serves as the study's primary line.
        /// </summary>
        public override StudyLine Line
        {
            get
            {
                return Low;
            }
        }
        [Browsable(false)]
        public StudyLine High
        {
            get
            {
                return Lines[0];
            }
        }
        [Browsable(false)]
        public StudyLine Low
        {
            get
            {
                return Lines[1];
            }
        }
        [Browsable(false)]
        public DirectionLine Direction
        {
            get
            {
                return (DirectionLine)Lines[2];
            }
        }
        [Browsable(false)]
        public StudyLine Close
        {
            get
            {
                return Lines[3];
            }
        }
        /// <summary>
        /// The up and down colors are just the High and Low line colors; they are not serialized as
        /// separate members.
        /// </summary>
        [IgnoreDataMember]
        public ThemeColor UpColor
        {
            get { return High.Color; }
            set { High.Color = value; }
        }
        [IgnoreDataMember]
        public ThemeColor DownColor
        {
            get { return Low.Color; }
            set { Low.Color = value; }
        }

        /// <summary>
        /// Both branches write High, Low and Direction. When there is no close data they are set to
        /// null so old lines are not shown.
        /// </summary>
        public override void Calculate(StudyCache cache)
        {
            if (cache.BarWidth != null && cache.BarWidth.IsKagi)
            {
                High.DataArray = cache.HighSeries;
                Low.DataArray = cache.LowSeries;
                Direction.DirectionArray = cache.DirectionSeries;
            }
            else
            {
                bool fCalcWorked = false;
                //  this uses cache.CloseSeries, so make sure they are both using midpoint or close.
                if (cache.CloseSeries != null && cache.CloseSeries.Count > 0)
                {
                    KagiParameters kagiParameters = (KagiParameters)Parameters;
                    // The box size follows the configured method, period and fixed size, using the
                    // true-range series. It is then turned into an integer reversal in feed units
                    // at the instrument's scale.
                    decimal boxSize = RenkoStudy.CalculateBoxSize(cache.TrueRangeSeries, kagiParameters.Method, kagiParameters.Period, kagiParameters.BoxSize);
                    AspenScale scale = AspenScale.scaleFactory(cache.Instrument.InstData.Scale);
                    // With EnableTSE on, the cache must be a StudyCacheDynamic, since the cast
                    // result is dereferenced directly. Otherwise the time of the reference bar is
                    // used.
                    DateTime curTime = cache.EnableTSE ? (cache as StudyCacheDynamic).RealTimeDateTime : cache.TimeSeries[cache.RefBar];
                    int kagiReversal = PriceUnitBar.ComputeFeedPrice(boxSize, scale);
                    // All close values from index 0 to the end are rebuilt on every call.
                    List<PriceUnitBar> allBars = BuildBarsFromPlainBars(cache, 0, cache.CloseSeries.Count, kagiReversal, scale);
                    RenkoStudy.CompleteOutput(cache, allBars, curTime, kagiReversal, scale, High, Low, Direction);

                    fCalcWorked = true;
                }

                if (!fCalcWorked)
                {
                    High.DataArray = null;
                    Low.DataArray = null;
                    Direction.DirectionArray = null;
                }
            }
        }
        /// <summary>
        /// Scans closes in the range [firstIndex, lastIndex), skipping NaN, and adds each bar to
        /// the list the moment it starts. Later updates change that same bar object through curBar,
        /// so the list reflects them. An ERROR result ends the scan with the bars gathered so far.
        /// </summary>
        private List<PriceUnitBar> BuildBarsFromPlainBars(StudyCache cache, int firstIndex, int lastIndex, int reversal, AspenScale scale)
        {
            IList<double> curSeries = GetDataSeries(cache, DataSeries.Close);
            IList<DateTime> timeSeries = cache.TimeSeries;
            List<PriceUnitBar> output = new List<PriceUnitBar>();
            PriceUnitBar curBar = null;

            for (int i = firstIndex; i < lastIndex; i++)
            {
                if (!double.IsNaN(curSeries[i]))
                {
                    int curVal = Function.ComputeFeedPrice((decimal)curSeries[i], scale);
                    DateTime curTime = timeSeries[i];
                    ChangedVals changes = AddOrUpdatePlainBar(ref curBar, curVal, curTime, reversal, i);
                    if (changes == ChangedVals.NEW_BAR_ADDED)
                    {
                        output.Add(curBar);
                    }
                    else if (changes == ChangedVals.ERROR)
                    {
                        break;
                    }
                }
            }

            return output;
        }
        /// <summary>
        /// Advances the Kagi state by one close. The first value opens an UP bar. An UP bar extends
        /// on any higher close and reverses only when the close falls more than reversal below its
        /// current close; a DOWN bar mirrors this. Example with reversal 5 and an UP bar closing at
        /// 100: 103 moves Close and HighBox to 103, then 99 changes nothing, then 97 is below 98,
        /// so a new DOWN bar is made from 103 and 97.
        /// </summary>
        private ChangedVals AddOrUpdatePlainBar(ref PriceUnitBar bar, int close, DateTime time, int reversal, int index)
        {
            int val = close;

            // if bar hasn't been defined.
            if (bar == null)
            {
                bar = new PriceUnitBar(time, val, val, DirectionField.Direction.UP, val, val, index);
                return ChangedVals.NEW_BAR_ADDED;
            }

            if (bar.Dir == DirectionField.Direction.UP)
            {
                if (val > bar.Close)
                {
                    bar.Close = val;
                    bar.HighBox = val;
                    // The flags are OR-ed together so callers can test which fields changed.
                    return ChangedVals.HIGH_CHANGED | ChangedVals.CLOSE_CHANGED;
                }
                else if (val < bar.Close - reversal)
                {
                    bar = new PriceUnitBar(time, bar.Close, val, DirectionField.Direction.DOWN, bar.Close, val, index);
                    return ChangedVals.NEW_BAR_ADDED;
                }
            }
            else
            {
                if (val < bar.Close)
                {
                    bar.Close = val;
                    bar.LowBox = val;
                    return ChangedVals.LOW_CHANGED | ChangedVals.CLOSE_CHANGED;
                }
                else if (val > bar.Close + reversal)
                {
                    bar = new PriceUnitBar(time, val, bar.Close, DirectionField.Direction.UP, bar.Close, val, index);
                    return ChangedVals.NEW_BAR_ADDED;
                }
            }

            return ChangedVals.NO_CHANGE;
        }
    }

    /// <summary>
    /// Defines the reversal amount used to build the Kagi lines.
    /// </summary>
    [DataContract]
    public class KagiParameters : StudyParameters
    {
        private BarWidthVal.PointAndFigureMethod method;
        private decimal boxSize = 1m;
        private int period = 14;

        [DataMember]
        public decimal BoxSize
        {
            get { return boxSize; }
            // Non-positive sizes are ignored and the previous value is kept.
            set { if (value > 0) boxSize = value; }
        }
        [DataMember]
        public int Period
        {
            get { return period; }
            set { period = value; }
        }
        [DataMember]
        public BarWidthVal.PointAndFigureMethod Method
        {
            get { return method; }
            set { method = value; }
        }
        public override string GetParamValueLabel()
        {
            return "";
        }
    }
}
