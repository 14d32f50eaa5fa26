/*
 * Places up and down arrow labels on the price chart where the short and long MACDD series line
 * up. Calculate gets both MACD series and their signals from the static Macdd helpers. It then
 * compares each valid bar with the previous valid bar and emits a StudyText or null per bar. One
 * Macdd sub-study is created in the constructor and kept in step by the Parameters setter.
 */
namespace SelreVel.Studies
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Windows;
    using SelreVel.Studies.Properties;

    /// <summary>
    /// MACDD-Cross.
    /// </summary>
    [DataContract]
    [Overlay(true)]
    public class MacddCross : Study
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MacddCross"/> class.
        /// </summary>
        public MacddCross()
        {
            // Parameters must be set before GenerateSubStudy, which reads them; the setter's copy
            // step does nothing while no sub-study exists.
            Parameters = new MacddCrossParameters();
            DefaultScale = Core.API.Price.AspenScale.AspenScaleDecimal4;
            // TextLine and BCLine read indexes 0 and 1, so this order must be kept.
            Lines.Add(new TextLine(Resources.MacddCross_Label));
            Lines.Add(new StudyLine(Resources.BarsCount, 1, Windows.Media.ThemeColor.Volume, PlotType.NotDrawn));
            this.GenerateSubStudy();

            this.IsExpertAdvisor = true;
        }

        /// <summary>
        /// Gets the Scale of the study.
        /// </summary>
        [Browsable(false)]
        [IgnoreDataMember]
        [TypeConverter(typeof(StudyScaleConverter))]
        public override Core.API.Price.AspenScale Scale
        {
            get
            {
                // Both accessors defer to the base; the override only attaches the attributes that
                // hide the property, skip it in serialization and convert it with
                // StudyScaleConverter.
                return base.Scale;
            }

            set
            {
                base.Scale = value;
            }
        }

        /// <summary>
        /// Gets or sets the Study Parameters.
        /// </summary>
        public override StudyParameters Parameters
        {
            get
            {
                return base.Parameters;
            }

            set
            {
                base.Parameters = value;
                // The nine average types and periods are copied into the sub-study's existing
                // parameter object; prices, colors and labels are not. Both casts throw on any
                // other parameter type.
                if (this.ListSubStudy != null && this.ListSubStudy.Count > 0)
                {
                    var parms = (MacddCrossParameters)value;
                    var macddParms = (MacddParameters)this.ListSubStudy[0].Parameters;
                    macddParms.AverageType1 = parms.AverageType1;
                    macddParms.AverageType2 = parms.AverageType2;
                    macddParms.SignalAverageType = parms.SignalAverageType;
                    macddParms.FastPeriod1 = parms.FastPeriod1;
                    macddParms.FastPeriod2 = parms.FastPeriod2;
                    macddParms.FastSignalPeriod = parms.FastSignalPeriod;
                    macddParms.SlowPeriod1 = parms.SlowPeriod1;
                    macddParms.SlowPeriod2 = parms.SlowPeriod2;
                    macddParms.SlowSignalPeriod = parms.SlowSignalPeriod;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the indicator is a ExpertAdvisor i.e. has trade logic triggered sounds.
        /// </summary>
        [Browsable(false)]
        public override bool IsExpertAdvisor
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the BCLine.
        /// </summary>
        [Browsable(false)]
        public StudyLine BCLine
        {
            get { return this.Lines[1]; }
        }

        /// <summary>
        /// Gets the TextLine for the labels.
        /// </summary>
        [Browsable(false)]
        public TextLine TextLine
        {
            get { return (TextLine)this.Lines[0]; }
        }

        /// <summary>
        /// Performs study calculation using the values provided in the cache.
        /// </summary>
        /// <param name="cache">Study properties in cache.</param>
        public override void Calculate(StudyCache cache)
        {
            var parms = (MacddCrossParameters)this.Parameters;

            IList<double> shortSignalLine;
            // Series come from this study's own parameters; the sub-study is not consulted.
            IList<double> shortMacd = Macdd.CalculateShort(
                this.GetDataSeries(cache, parms.Price1),
                this.GetDataSeries(cache, parms.Price2),
                parms,
                out shortSignalLine);

            IList<double> longSignalLine;
            IList<double> longMacd = Macdd.CalculateLong(
                this.GetDataSeries(cache, parms.Price1),
                this.GetDataSeries(cache, parms.Price2),
                parms,
                out longSignalLine);

            // The signal lists are read with the same index, so they must match shortMacd in
            // length.
            if (shortMacd == null || shortSignalLine == null || longMacd == null || longSignalLine == null || shortMacd.Count != longMacd.Count)
            {
                this.TextLine.TextArray = null;
                return;
            }

            IList<double> highSeries = cache.HighSeries;
            IList<double> lowSeries = cache.LowSeries;

            var count = shortMacd.Count;

            IList<StudyText> txtList = new List<StudyText>(count);

            double prevShortMacd = double.NaN;
            double prevLongMacd = double.NaN;
            double prevShortSignalLine = double.NaN;

            // txtList gets one entry per bar, null where nothing fires, so indexes stay aligned
            // with bars.
            for (var i = 0; i < count; ++i)
            {
                StudyText item = null;
                double shortMacdItem = shortMacd[i];
                double longMacdItem = longMacd[i];
                double shortSignalItem = shortSignalLine[i];
                double longSignalItem = longSignalLine[i];

                if (!double.IsNaN(shortMacdItem) && !double.IsNaN(longMacdItem) && !double.IsNaN(shortSignalItem) && !double.IsNaN(longSignalItem))
                {
                    if (!double.IsNaN(prevShortMacd))
                    {
                        // Up when, on the previous valid bar, short MACD was at or below its
                        // signal or long MACD at or below zero, and now short is above its signal
                        // and long above zero. Example: previous short 0.2 with signal 0.3,
                        // current short 0.4, signal 0.35, long 0.6.
                        if ((prevShortMacd <= prevShortSignalLine || prevLongMacd <= 0) && shortMacdItem > shortSignalItem && longMacdItem > 0)
                        {
                            item = new StudyText();
                            item.Text = parms.UpLabel;
                            // Up labels sit at the low, down labels at the high; the price is NaN
                            // when that series is missing or too short.
                            item.Price = lowSeries != null && i < lowSeries.Count ? lowSeries[i] : double.NaN;
                            item.DrawArrow = true;
                            item.Color = parms.UpColor;
                            item.VerticalAlignment = VerticalAlignment.Top;
                        }
                        else if ((prevShortMacd >= prevShortSignalLine || prevLongMacd >= 0) && shortMacdItem < shortSignalItem && longMacdItem < 0)
                        {
                            item = new StudyText();
                            item.Text = parms.DownLabel;
                            item.Price = highSeries != null && i < highSeries.Count ? highSeries[i] : double.NaN;
                            item.DrawArrow = true;
                            item.Color = parms.DownColor;
                            item.VerticalAlignment = VerticalAlignment.Bottom;
                        }
                    }

                    if (!double.IsNaN(shortMacdItem))
                    {
                        // Previous values advance only on fully valid bars, so NaN gaps are
                        // bridged.
                        prevShortMacd = shortMacdItem;
                        prevLongMacd = longMacdItem;
                        prevShortSignalLine = shortSignalItem;
                    }
                }

                txtList.Add(item);
            }

            this.TextLine.TextArray = txtList;

            // The intermediate lists are emptied here, so none may be given to a line before this
            // point.
            if (shortMacd != null)
            {
                shortMacd.Clear();
            }

            if (longMacd != null)
            {
                longMacd.Clear();
            }

            if (shortSignalLine != null)
            {
                shortSignalLine.Clear();
            }

            if (longSignalLine != null)
            {
                longSignalLine.Clear();
            }
        }

        /// <summary>
        /// Creates the MACDD sub study from the current parameters.
        /// </summary>
        private void GenerateSubStudy()
        {
            // Builds parameters with the same nine fields the setter copies and attaches them to a
            // Macdd flagged as a sub-study with this as parent. ListSubStudy is replaced by a list
            // holding only that Macdd, which the setter expects at index 0.
            var parms = (MacddCrossParameters)this.Parameters;
            var macddParms = new MacddParameters();
            macddParms.AverageType1 = parms.AverageType1;
            macddParms.AverageType2 = parms.AverageType2;
            macddParms.SignalAverageType = parms.SignalAverageType;
            macddParms.FastPeriod1 = parms.FastPeriod1;
            macddParms.FastPeriod2 = parms.FastPeriod2;
            macddParms.FastSignalPeriod = parms.FastSignalPeriod;
            macddParms.SlowPeriod1 = parms.SlowPeriod1;
            macddParms.SlowPeriod2 = parms.SlowPeriod2;
            macddParms.SlowSignalPeriod = parms.SlowSignalPeriod;

            var macdd = new Macdd();
            macdd.Parameters = macddParms;
            macdd.IsSubStudy = true;
            macdd.IsSubPanel = true;
            macdd.ParentStudy = this;

            this.ListSubStudy = new List<Study>();
            this.ListSubStudy.Add(macdd);
        }
    }
}
