/*
 * An overlay study that marks bars where the stochastic %K line crosses its %D average. The
 * constructor adds a SlowStochastic sub-study and copies the K and D settings into it, and the
 * Parameters setter repeats the copy later. Calculate does not read that sub-study. It computes
 * raw %K with ModifiedStochastic from the cache's high, low and close, smooths it when the K
 * average period exceeds 1, averages it again for %D, and lets Function.Cross report the crossing
 * direction. Each bar gets one text entry, null when no marker is placed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;
using SelreVel.Utilities;
using SelreVel.Core.API.Util;
using SelreVel.Windows.Media;
using SelreVel.Core.API.Price;
using System.Windows;

namespace SelreVel.Studies
{
    [DataContract]
    [Overlay(true)]
    public class StochasticCross : Study
    {
        [Browsable(false)]
        [IgnoreDataMember]
        [TypeConverter(typeof(StudyScaleConverter))]
        public override AspenScale Scale
        {
            get { return base.Scale; }
            set { base.Scale = value; }
        }

        /// <summary>
        /// Writes straight into the SlowStochastic's own parameter object. This happens only after
        /// GenerateSubStudy has added that study at position 0.
        /// </summary>
        public override StudyParameters Parameters
        {
            get { return base.Parameters; }
            set
            {
                base.Parameters = value;
                if (ListSubStudy != null && ListSubStudy.Count > 0)
                {
                    var p = (StochasticCrossParameters)value;
                    var sP = (StochasticParameters)ListSubStudy[0].Parameters;
                    sP.KAverageType = p.KAverageType;
                    sP.KAveragePeriod = p.KAveragePeriod;
                    sP.DAverageType = p.DAverageType;
                    sP.DAveragePeriod = p.DAveragePeriod;
                    sP.KPeriod = p.KPeriod;
                }
            }
        }

        public StochasticCross()
        {
            Parameters = new StochasticCrossParameters();
            Lines.Add(new TextLine(Resources.StochasticCross_Label));
            GenerateSubStudy();
            IsExpertAdvisor = true;
        }
        /// <summary>
        /// Reuses the parameter object the SlowStochastic already holds and overwrites only its K
        /// and D settings, so its other settings keep the values that object started with.
        /// </summary>
        private void GenerateSubStudy()
        {
            SlowStochastic s = new SlowStochastic();
            StochasticParameters sP = (StochasticParameters)s.Parameters;
            var p = (StochasticCrossParameters)Parameters;
            sP.KPeriod = p.KPeriod;
            sP.KAverageType = p.KAverageType;
            sP.KAveragePeriod = p.KAveragePeriod;
            sP.DAverageType = p.DAverageType;
            sP.DAveragePeriod = p.DAveragePeriod;
            s.IsSubStudy = true;s.IsSubPanel = true;
            s.ParentStudy = this;
            ListSubStudy = new List<Study>();
            ListSubStudy.Add(s);
        }
        [Browsable(false)]
        public override bool IsExpertAdvisor
        {
            get
            {
                return true;
            }
        }
        [Browsable(false)]
        public TextLine TextLine
        {
            get { return (TextLine)Lines[0]; }
        }

        public override void Calculate(StudyCache cache)
        {
            var p = (StochasticCrossParameters)Parameters;
            var high = cache.HighSeries; var low = cache.LowSeries;
            var close = cache.CloseSeries; var timeArray = cache.TimeSeries;
            var rawK = ModifiedStochastic.CalculateStochastic(high, low, cache.CloseSeries, p.KPeriod);
            // A K average period of 1 or less skips smoothing, leaving %K raw; a larger period
            // averages it once before %D is taken.
            if (p.KAveragePeriod > 1) rawK = MovingAverage.CalculateMovingAverage(rawK, p.KAverageType,
                 p.KAveragePeriod, p.GapFill);
            // %D is always an average of %K as it stands after the optional smoothing, using the D
            // type and period.
            var rawD = MovingAverage.CalculateMovingAverage(rawK, p.DAverageType, p.DAveragePeriod, p.GapFill);
            var dir = Function.Cross(rawK, rawD);
            // A null cross result clears every marker.
            if (dir == null) { TextLine.TextArray = null; return; }
            int count = dir.Count;
            List<StudyText> textArray = new List<StudyText>(count);
            for (int i = 0; i < count; i++)
            {
                StudyText st = null;
                double d = dir[i];
                // A value of 1 is handled as an upward cross, marked at the bar's low in the up
                // color. A value of -1 is handled as a downward cross, marked at the high. Any
                // other value leaves the bar empty.
                if (d == 1)
                {
                    // The range test uses %K on the cross bar with both ends exclusive. With the
                    // default 20 to 100, a %K of exactly 20 is dropped.
                    if (!p.CheckKValueRange || (rawK[i] > p.UpTrendMin && rawK[i] < p.UpTrendMax))
                    {
                        st = new StudyText();
                        st.Text = p.UpLabel;
                        st.Price = low != null && i < low.Count ? low[i] : double.NaN;
                        st.DrawArrow = true;
                        st.Color = p.UpColor;
                        st.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    }
                }
                else if (d == -1)
                {
                    // Downward range defaults to 0 through 80, both ends exclusive.
                    if (!p.CheckKValueRange || (rawK[i] > p.DownTrendMin && rawK[i] < p.DownTrendMax))
                    {
                        st = new StudyText();
                        st.Text = p.DownLabel;
                        st.Price = high != null && i < high.Count ? high[i] : double.NaN;
                        st.DrawArrow = true;
                        st.Color = p.DownColor;
                        st.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                    }
                }
                // Bars without a marker add null, keeping TextArray indexed like the cross series.
                textArray.Add(st);
            }
            TextLine.TextArray = textArray;
            // Both working lists are cleared once the markers have been built.
            if (rawK != null) rawK.Clear(); if (rawD != null) rawD.Clear();
        }

    }
    /// <summary>
    /// Adds colors, labels and a %K range check to the stochastic settings, each marked for
    /// serialization.
    /// </summary>
    [DataContract]
    [LocalizationResourceType(typeof(StochasticCross))]
    public class StochasticCrossParameters : StochasticParameters
    {
        /// <summary>
        /// Passes 9, 3 and 3 to the StochasticParameters constructor as the starting settings.
        /// </summary>
        public StochasticCrossParameters() : base(9, 3, 3) { }
        [Browsable(false)]
        [DataMember]
        public override bool GapFill
        {
            get { return base.GapFill; }
            set { base.GapFill = value; }
        }

        private ThemeColor downColor = ThemeColor.BearishResistanceDown;
        [DataMember]
        public ThemeColor DownColor
        {
            get { return downColor; }
            set { downColor = value; }
        }
        private ThemeColor upColor = ThemeColor.BullishSupportUp;
        [DataMember]
        public ThemeColor UpColor
        {
            get { return upColor; }
            set { upColor = value; }
        }
        /// <summary>
        /// Hex-string form of DownColor; it reads and writes the same field as DownColor.
        /// </summary>
        [DataMember]
        public string DownColorStr
        {
            get { return ExtensionMethods.ToHexColor(DownColor); }
            set { DownColor = ExtensionMethods.ToThemeColor(value); }
        }
        [DataMember]
        public string UpColorStr
        {
            get { return ExtensionMethods.ToHexColor(UpColor); }
            set { UpColor = ExtensionMethods.ToThemeColor(value); }
        }
        
        private string downLabel = "%K";
        [DataMember]
        public string DownLabel
        {
            get { return downLabel; }
            set { downLabel = value; }
        }
        private string upLabel = "%K";
        [DataMember]
        public string UpLabel
        {
            get { return upLabel; }
            set { upLabel = value; }
        }
        /// <summary>
        /// Off by default, so every cross signals whatever the %K level.
        /// </summary>
        private bool checkKValueRange;
        [DataMember]
        public bool CheckKValueRange
        {
            get { return checkKValueRange; }
            set { checkKValueRange = value; }
        }
        private double upTrendMin = 20;
        [DataMember]
        public double UpTrendMin
        {
            get { return upTrendMin; }
            set { upTrendMin = value; }
        }
        private double upTrendMax = 100;
        [DataMember]
        public double UpTrendMax
        {
            get { return upTrendMax; }
            set { upTrendMax = value; }
        }
        private double downTrendMin = 0;
        [DataMember]
        public double DownTrendMin
        {
            get { return downTrendMin; }
            set { downTrendMin = value; }
        }
        private double downTrendMax = 80;
        [DataMember]
        public double DownTrendMax
        {
            get { return downTrendMax; }
            set { downTrendMax = value; }
        }
    }
}
