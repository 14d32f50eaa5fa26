/*
 * Builds Renko boxes from ordinary bars, or passes the series through unchanged when the chart's
 * bar width is already Renko. The box size comes from the last ATR of the true-range series under
 * the STANDARD method, and from the fixed BoxSize otherwise. That size is turned into integer feed
 * units using the instrument's scale. BuildBarsFromPlainBars feeds each bar's open and close to
 * AddOrUpdatePlainBar, which starts a new box whenever the close clears the current box by the
 * continuation amount in its own direction or by the reversal amount against it. CompleteOutput
 * then rewrites the cache's time and price series so that each box becomes one bar, and fills the
 * High, Low and Direction lines in step with them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using SelreVel.Windows.Media;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using System.Linq;
using SelreVel.Core;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    /// <summary>
    /// The default renko study
    /// </summary>
    [DataContract]
    [Primitive(true)]
    public class RenkoStudy : Study
    {
        #region - Declaration

        /// <summary>
        /// Result of one AddOrUpdatePlainBar step. NEW_BAR_ADDED makes the caller feed the same bar
        /// again, so one large move can yield several boxes; NO_CHANGE moves on to the next bar.
        /// </summary>
        private enum ChangedVals
        {
            NO_CHANGE,

            NEW_BAR_ADDED,

            ERROR
        }

        #endregion - Declaration

        #region - Construstor

        /// <summary>
        /// Initializes a new instance of the <see cref="RenkoStudy" /> class.
        /// </summary>
        public RenkoStudy()
        {
            this.Parameters = new RenkoParameters();
            // The order is fixed: the High, Low, Direction and Close accessors read indexes 0 to
            // 3.
            this.Lines.AddRange(new StudyLine[] {
                new StudyLine(Resources.High, 1, ThemeColor.ColorCategory12, PlotType.Renko),
                new StudyLine(Resources.Low, 1, ThemeColor.ColorCategory13, PlotType.Renko),
                new DirectionLine(Resources.Direction, 1, ThemeColor.ColorCategory16, PlotType.Renko),
                new StudyLine(Resources.Close, 1, ThemeColor.ColorNone, PlotType.NotDrawn)
            });
        }

        #endregion

        /// <summary>
        /// Gets the number of pixels per bar.
        /// </summary>
        /// <value>The number of pixels per bar..</value>
        public override int BarPitch
        {
            // Fixed width per bar, whatever the chart settings.
            get { return 6; }
        }

        /// <summary>
        /// Gets the primary line.
        /// </summary>
        public override StudyLine Line
        {
            // The Low line serves as this study's primary line.
            get {return this.Low;}
        }

        #region - Properties

        /// <summary>
        /// Gets the High line.
        /// </summary>
        [Browsable(false)]
        public StudyLine High
        {
            get
            {
                return this.Lines[0];
            }
        }

        /// <summary>
        /// Gets the Low line.
        /// </summary>
        [Browsable(false)]
        public StudyLine Low
        {
            get
            {
                return this.Lines[1];
            }
        }

        /// <summary>
        /// Gets the Direction line.
        /// </summary>
        [Browsable(false)]
        public DirectionLine Direction
        {
            get
            {
                return (DirectionLine) this.Lines[2];
            }
        }

        /// <summary>
        /// Gets the Close line.
        /// </summary>
        [Browsable(false)]
        public StudyLine Close
        {
            get
            {
                return this.Lines[3];
            }
        }

        /// <summary>
        /// Gets or sets the up color.
        /// </summary>
        [IgnoreDataMember]
        public ThemeColor UpColor
        {
            get
            {
                // The up color is held on the High line and the down color on the Low line;
                // neither is serialized separately.
                return this.High.Color;
            }
            set
            {
                this.High.Color = value;
            }
        }

        /// <summary>
        /// Gets or sets the down color.
        /// </summary>
        [IgnoreDataMember]
        public ThemeColor DownColor
        {
            get
            {
                return this.Low.Color;
            }
            set
            {
                this.Low.Color = value;
            }
        }

        #endregion - Properties

        #region - Methods

        /// <summary>
        /// Calculates the specified cache.
        /// </summary>
        /// <param name="cache">The cache.</param>
        public override void Calculate(StudyCache cache)
        {
            // Manual input renko
            if (cache.BarWidth != null && cache.BarWidth.IsRenko)
            {
                // Bars that are already Renko arrive with high, low and direction set, so they are
                // shown without any box computation.
                this.High.DataArray = cache.HighSeries;
                this.Low.DataArray = cache.LowSeries;
                this.Direction.DirectionArray = cache.DirectionSeries;
            }
            else
            {
                bool matched = false;
                // Calculate renko data
                RenkoParameters param = (RenkoParameters)this.Parameters;
                // Calculate box size
                IList<double> trueRange = cache.TrueRangeSeries;
                if (trueRange != null && trueRange.Count > 0)
                {
                    var atrResult = RenkoStudy.CalculateBoxSize(trueRange, param.Method, param.Period, param.BoxSize);
                    // MinusOne is the value treated here as "no box size"; in that case the lines
                    // are cleared below.
                    if (atrResult != decimal.MinusOne)
                    {
                        // Under EnableTSE the real-time timestamp is used; otherwise the time at
                        // RefBar is used. CompleteOutput uses it as the current bar.
                        DateTime barTime = cache.EnableTSE ? ((StudyCacheDynamic)cache).RealTimeDateTime : cache.TimeSeries[cache.RefBar];
                        var scale = AspenScale.scaleFactory(cache.Instrument.InstData.Scale);
                        int instBoxSize = Function.ComputeFeedPrice(atrResult, scale);
                        // Integer arithmetic in feed units. Example: a box of 20 units with
                        // ReversalPercent 300 gives a reversal of 60. The Max(1, ...) on the open
                        // amount means a continuation always needs at least one unit: a box of 3
                        // with OpenPercent 10 gives 0, which becomes 1.
                        var reversal = instBoxSize * param.ReversalPercent / 100;
                        var openAmt = Math.Max(1, instBoxSize * param.OpenPercent / 100);
                        // lastIndex equals the close count, so every loaded bar is processed.
                        var priceUnitBars = BuildBarsFromPlainBars(cache, 0, lastIndex: cache.CloseSeries.Count, boxSize: instBoxSize, reversal: reversal, openPercent: openAmt, scale: scale);
                        CompleteOutput(cache, priceUnitBars, barTime, instBoxSize, scale, this.High, this.Low, this.Direction);
                        matched = true;
                    }
                }
                if (!matched)
                {
                    // No true range or no box size: all three lines are cleared rather than left
                    // with old data.
                    this.High.DataArray = null;
                    this.Low.DataArray = null;
                    this.Direction.DirectionArray = null;
                }
            }
        }

       
        /// <summary>
        /// Builds the bars from plain bars.
        /// </summary>
        /// <param name="cache">The cache.</param>
        /// <param name="firstIndex">The first index.</param>
        /// <param name="lastIndex">The index after the last bar.</param>
        /// <param name="boxSize">Size of the box.</param>
        /// <param name="reversal">The reversal.</param>
        /// <param name="openPercent">The open percent.</param>
        /// <param name="scale">The scale.</param>
        /// <returns></returns>
        private List<PriceUnitBar> BuildBarsFromPlainBars(StudyCache cache, int firstIndex, int lastIndex, int boxSize, int reversal, int openPercent, AspenScale scale)
        {
            var openSeries = GetDataSeries(cache, DataSeries.Open);
            var closeSeries = GetDataSeries(cache, DataSeries.Close);
            var timeSeries = cache.TimeSeries;
            var priceUnitBarList = new List<PriceUnitBar>();
            PriceUnitBar currentPriceUnitBar = null;
            for (int iBar = firstIndex; iBar < lastIndex; iBar++)
            {
                // Bars whose open is NaN add no box and do not move the current box.
                if (!double.IsNaN(openSeries[iBar]))
                {
                    var openInBox = Function.ComputeFeedPrice((decimal)openSeries[iBar], scale);
                    var closeInBox = Function.ComputeFeedPrice((decimal)closeSeries[iBar], scale);
                    var timeInUtc = timeSeries[iBar];
                    ChangedVals changeVal;
                    // Repeats on the same bar until no new box forms. Example: box 10, openAmt 10,
                    // current up box 100–110 and a close of 135: this adds 110–120, then 120–130,
                    // and stops at 140 > 135, provided 135 stays above the reversal bound.
                    do
                    {
                        changeVal = AddOrUpdatePlainBar(ref currentPriceUnitBar, openInBox, closeInBox, timeInUtc, boxSize, reversal, openPercent, iBar);
                        if (changeVal == ChangedVals.NEW_BAR_ADDED)
                        {
                            priceUnitBarList.Add(currentPriceUnitBar);
                        }
                        else if (changeVal == ChangedVals.ERROR)
                        {
                            break;
                        }
                    } 
                    while (changeVal != ChangedVals.NO_CHANGE);
                    // Leaves the outer loop as well, returning only the boxes built so far.
                    if (changeVal == ChangedVals.ERROR)
                    {
                        break;
                    }
                }
            }
            return priceUnitBarList;
        }

        /// <summary>
        /// Adds the or update plain bar.
        /// </summary>
        /// <param name="bar">The bar.</param>
        /// <param name="open">The open.</param>
        /// <param name="close">The close.</param>
        /// <param name="time">The time.</param>
        /// <param name="boxSize">Size of the box.</param>
        /// <param name="reversal">The reversal.</param>
        /// <param name="openAmt">The open amount.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        private ChangedVals AddOrUpdatePlainBar(ref PriceUnitBar bar, int open, int close, DateTime time, int boxSize, int reversal, int openAmt, int index)
        {
            // Starts the first box on the grid that contains the close. Example: box 10 and close
            // 137 give bounds 130 and 140. The direction is DOWN only when open is above close; if
            // they are equal it is UP.
            if (bar == null)
            {
                var boxRange = close / boxSize * boxSize;
                var boxRightBound = (close + boxSize) / boxSize * boxSize;
                var direction = open > close ? DirectionField.Direction.DOWN : DirectionField.Direction.UP;
                bar = new PriceUnitBar(time, boxRightBound, boxRange, direction, open, close, index);
                return ChangedVals.NEW_BAR_ADDED;
            }
            int right;
            int left;
            // Thresholds for the next box. Example: a DOWN box 100–110 with box 10, reversal 30
            // and openAmt 10 turns up at a close of 140 or more, and continues down at a close
            // below 90.
            if (bar.Dir == DirectionField.Direction.UP)
            {
                right = bar.HighBox + openAmt;
                left = bar.LowBox - reversal;
            }
            else
            {
                right = bar.HighBox + reversal;
                left = bar.LowBox - openAmt;
            }
            if (close >= right)
            {
                // A box on the same calendar date as the previous one is stamped one minute after
                // it. Because the caller passes the original time on each retry, boxes from one
                // bar get +1, +2 … minutes and stay in increasing order.
                if(time.Date == bar.Time.Date)
                {
                    time = bar.Time.AddMinutes(1);
                }
                // The new up box's top is the threshold that was crossed, and it extends one box
                // size below that.
                bar = new PriceUnitBar(time, right, right - boxSize, DirectionField.Direction.UP, open, close, index);
                return ChangedVals.NEW_BAR_ADDED;
            }
            if (close < left)
            {
                if (time.Date == bar.Time.Date)
                {
                    time = bar.Time.AddMinutes(1);
                }
                // The new down box's bottom is the threshold that was crossed, and it extends one
                // box size above that.
                bar = new PriceUnitBar(time, left + boxSize, left, DirectionField.Direction.DOWN, open, close, index);
                return ChangedVals.NEW_BAR_ADDED;
            }
            return ChangedVals.NO_CHANGE;
        }

        /// <summary>
        /// Calculate the box size
        /// </summary>
        /// <param name="trueRangeInput"></param>
        /// <param name="method"></param>
        /// <param name="period"></param>
        /// <param name="boxSize"></param>
        /// <returns></returns>
        public static decimal CalculateBoxSize(IList<double> trueRangeInput, BarWidthVal.PointAndFigureMethod method, int period, decimal boxSize)
        {
            // Returns a size in price units, before feed-unit conversion.
            decimal result = decimal.MinusOne;
            switch (method)
            {
                case BarWidthVal.PointAndFigureMethod.STANDARD:
                    // STANDARD takes the last non-NaN ATR value. If no such value exists,
                    // LastOrDefault gives 0, so the fixed BoxSize is used.
                    result = (decimal)AverageTrueRange.Calculate(trueRangeInput, period).Where(item => !double.IsNaN(item)).
                        LastOrDefault();
                    if (result == decimal.Zero)
                        result = boxSize;
                    break;
                    
                default:
                    // Every other method uses the fixed BoxSize as it is.
                    result = boxSize;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Completes the output.
        /// </summary>
        /// <param name="cache">The cache.</param>
        /// <param name="priceUnitBars">The price unit bars.</param>
        /// <param name="currentDateTime">The current date time.</param>
        /// <param name="instBoxSize">Size of the inst box.</param>
        /// <param name="scale">The scale.</param>
        /// <param name="high">The high.</param>
        /// <param name="low">The low.</param>
        /// <param name="direction">The direction.</param>
        public static void CompleteOutput(StudyCache cache, List<PriceUnitBar> priceUnitBars, DateTime currentDateTime,
           int instBoxSize, AspenScale scale, StudyLine high, StudyLine low, DirectionLine direction)
        {
            // New lists replace the line arrays. Every step below appends to all eleven lists
            // together, so they stay the same length.
            high.DataArray = new List<double>();
            low.DataArray = new List<double>();
            direction.DirectionArray = new List<DirectionField>();
            List<DateTime> newTimeSeries = new List<DateTime>();
            IList<double> newOpenSeries = new List<double>(), newHighSeries = new List<double>(), newLowSeries = new List<double>();
            IList<double> newCloseSeries = new List<double>(), newVolumeSeries = new List<double>(), newOpenInterestSeries = new List<double>();
            IList<double> newValueSeries = new List<double>();
            //to detect whether the study cache is updating 
            bool noValueSeries = cache.ValueSeries == null || cache.ValueSeries.Count == 0;
            foreach (var item in priceUnitBars)
            {
                var highPrice = new AspenPrice(item.HighBox, scale);
                var lowPrice = new AspenPrice(item.LowBox, scale);
                high.DataArray.Add(highPrice.DoubleValue);
                low.DataArray.Add(lowPrice.DoubleValue);
                direction.DirectionArray.Add(new DirectionField(item.Dir));
                newTimeSeries.Add(item.Time);
                // Index is the source bar that produced the box. Several boxes built from one bar
                // therefore repeat that bar's OHLC, volume and open interest.
                newOpenSeries.Add(cache.OpenSeries[item.Index]);
                newHighSeries.Add(cache.HighSeries[item.Index]);
                newLowSeries.Add(cache.LowSeries[item.Index]);
                newCloseSeries.Add(cache.CloseSeries[item.Index]);
                newVolumeSeries.Add(cache.VolumeSeries[item.Index]);
                newOpenInterestSeries.Add(cache.OpenInterestSeries[item.Index]);
                newValueSeries.Add(noValueSeries ? double.NaN : cache.ValueSeries[item.Index]);
            }
            DirectionField nonDirection = new DirectionField(DirectionField.Direction.EMPTY);
            // If no box carries the current time, an empty placeholder bar is added for it. This
            // also means the list is never empty when padding reads First() below.
            if(!newTimeSeries.Contains(currentDateTime))
            {
                newTimeSeries.Add(currentDateTime);
                direction.DirectionArray.Add(nonDirection);
                newOpenSeries.Add(double.NaN);
                newHighSeries.Add(double.NaN);
                newLowSeries.Add(double.NaN);
                newVolumeSeries.Add(double.NaN);
                newOpenInterestSeries.Add(double.NaN);
                newValueSeries.Add(double.NaN);
                newCloseSeries.Add(double.NaN);
                high.DataArray.Add(double.NaN);
                low.DataArray.Add(double.NaN);
            }
            //Fill empty-spaces
            int targetCounts = cache.EnableTSE ? cache.ActualBarBacks : Math.Max(cache.BarWindow.BarsBack, cache.CloseSeries.Count - cache.BarWindow.BarsForward);
            if (newTimeSeries.Count < targetCounts)
            {
                var emptySpaces = targetCounts - newTimeSeries.Count();
                // Padding bars go in front of the first time, one day apart: T−1 day, T−2 days,
                // and so on, each carrying NaN values.
                var fillTime = newTimeSeries.First();
                for (int i = 1; i <= emptySpaces; i++)
                {
                    fillTime = fillTime.AddDays(-1);
                    newTimeSeries.Insert(0, fillTime);
                    newOpenSeries.Insert(0, double.NaN);
                    newHighSeries.Insert(0, double.NaN);
                    newLowSeries.Insert(0, double.NaN);
                    newCloseSeries.Insert(0, double.NaN);
                    newVolumeSeries.Insert(0, double.NaN);
                    newOpenInterestSeries.Insert(0, double.NaN);
                    newValueSeries.Insert(0, double.NaN);
                    high.DataArray.Insert(0, double.NaN);
                    low.DataArray.Insert(0, double.NaN);
                    direction.DirectionArray.Insert(0, nonDirection);
                }
            }

            // Times after the current one in the original series are appended as empty bars. If
            // the current time is not found, IndexOf returns -1, so every original time is
            // appended.
            var currentIndex = cache.TimeSeries.IndexOf(currentDateTime) + 1;
            for (int i = currentIndex; i < cache.TimeSeries.Count; i++)
            {
                newTimeSeries.Add(cache.TimeSeries[i]);
                newOpenSeries.Add(double.NaN);
                newHighSeries.Add(double.NaN);
                newLowSeries.Add(double.NaN);
                newCloseSeries.Add(double.NaN);
                newVolumeSeries.Add(double.NaN);
                newOpenInterestSeries.Add(double.NaN);
                newValueSeries.Add(double.NaN);
                high.DataArray.Add(double.NaN);
                low.DataArray.Add(double.NaN);
                direction.DirectionArray.Add(nonDirection);
            }
            // From here on the cache's series describe the boxes, not the original bars.
            cache.SetTimeSeries(newTimeSeries);
            cache.SetOpenSeries(newOpenSeries);
            cache.SetHighSeries(newHighSeries);
            cache.SetLowSeries(newLowSeries);
            cache.SetCloseSeries(newCloseSeries);
            cache.SetVolumeSeries(newVolumeSeries);
            cache.SetOpenInterestSeries(newOpenInterestSeries);
            cache.SetValueSeries(newValueSeries);
        }
        #endregion
    }
}
