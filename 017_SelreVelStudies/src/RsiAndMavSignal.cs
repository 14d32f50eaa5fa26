/*
 * An overlay study that marks bars where a relative strength index crosses a moving average of
 * itself. The constructor builds a two-level sub-study tree: an RSI whose own sub-study is a
 * moving average. The Parameters setter keeps both levels in step with this study's period, price,
 * average type and average period. Calculate uses a separate private RelativeStrengthIndex
 * instance, averages its line with MovingAverage.CalculateMovingAverage, and compares the two
 * series bar by bar, optionally limiting signals to an RSI range. The result is one text entry per
 * bar in the study's single text line.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;
using SelreVel.Utilities;
using SelreVel.Windows.Media;
using SelreVel.Core.API.Price;
using System.Windows;

namespace SelreVel.Studies
{
    [DataContract]
    [Overlay(true)]
    public class RsiAndMavSignal : Study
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
        /// Updates the RSI found at ListSubStudy[0], then the average at that RSI's own
        /// ListSubStudy[0]. The average is updated only when the RSI has that child, and nothing
        /// changes before GenerateSubStudy has run.
        /// </summary>
        public override StudyParameters Parameters
        {
            get { return base.Parameters; }
            set
            {
                base.Parameters = value;
                if (ListSubStudy != null && ListSubStudy.Count > 0)
                {
                    var p = (RsiAndMavSignalParameters)value;
                    var rsiP = (RelativeStrengthIndexParameters)ListSubStudy[0].Parameters;
                    rsiP.Period = p.Period; rsiP.Price = p.Price;
                    if (ListSubStudy[0].ListSubStudy != null && ListSubStudy[0].ListSubStudy.Count > 0)
                    {
                        var mavP = (MovingAverageParameters)ListSubStudy[0].ListSubStudy[0].Parameters;
                        mavP.AverageType = p.AverageType;
                        mavP.Period = p.MAVPeriod;
                    }
                }
            }
        }

        /// <summary>
        /// This is the instance Calculate uses. It is separate from the RSI in ListSubStudy, so the
        /// setter's sync does not reach it; Calculate hands it the parameters on each run instead.
        /// </summary>
        private RelativeStrengthIndex _rsi = new RelativeStrengthIndex();

        public RsiAndMavSignal()
        {
            Parameters = new RsiAndMavSignalParameters();
            DefaultScale = AspenScale.AspenScaleDecimal4;
            Lines.Add(new TextLine(Resources.RsiAndMavSignal_Label));
            GenerateSubStudy();
            IsExpertAdvisor = true;
        }
        /// <summary>
        /// Builds the average, then the RSI, then links the average under the RSI through
        /// ParentStudy and ListSubStudy. The result is the chain this study, RSI, average, each at
        /// index 0 where the Parameters setter looks for it.
        /// </summary>
        private void GenerateSubStudy()
        {
            var p = (RsiAndMavSignalParameters)Parameters;
            MovingAverageParameters movP = new MovingAverageParameters
            {
                AverageType = p.AverageType,
                Period = p.MAVPeriod,
            };
            MovingAverage mav = new MovingAverage { IsSubStudy = true, Parameters = movP };
            RelativeStrengthIndexParameters rsiP = new RelativeStrengthIndexParameters
            {
                Period = p.Period,
                Price = p.Price,
            };
            RelativeStrengthIndex rsi = new RelativeStrengthIndex
            {
                Parameters = rsiP,
                IsSubStudy = true,
                IsSubPanel = true,
                ParentStudy = this
            };
            mav.ParentStudy = rsi;
            rsi.ListSubStudy = new List<Study>();
            rsi.ListSubStudy.Add(mav);
            ListSubStudy = new List<Study>();
            ListSubStudy.Add(rsi);
        }
        [Browsable(false)]
        public override bool IsExpertAdvisor
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Creates a new instance when the field is null, so Calculate always gets an RSI to work
        /// with.
        /// </summary>
        private RelativeStrengthIndex Rsi
        {
            get
            {
                if (_rsi == null)
                {
                    _rsi = new RelativeStrengthIndex();
                }
                return _rsi;
            }
        }
        [Browsable(false)]
        public TextLine TextLine
        {
            get { return (TextLine)Lines[0]; }
        }

        public override void Calculate(StudyCache cache)
        {
            var p = (RsiAndMavSignalParameters)Parameters;
            var high = cache.HighSeries; var low = cache.LowSeries;
            // RsiAndMavSignalParameters derives from RelativeStrengthIndexParameters, so p carries
            // the Period and Price the RSI needs. Afterward the RSI's Line.DataArray holds one
            // value per bar, and that line is averaged with the MAV type and period.
            Rsi.Calculate(cache, p);
            var rsi = Rsi.Line.DataArray;
            var rMav = MovingAverage.CalculateMovingAverage(Rsi.Line.DataArray,
                p.AverageType, p.MAVPeriod, p.GapFill);
            // A missing RSI, a missing average, or missing high or low series clears all markers.
            if (rsi == null || rMav == null || high == null || low == null)
            { TextLine.TextArray = null; return; }
            int count = rsi.Count;
            List<StudyText> textArray = new List<StudyText>(count);
            for (int i = 0; i < count; i++)
            {
                StudyText st = null;
                // Previous-bar values. At i = 0 the i - 1 >= 0 test below rejects the bar whatever
                // GetPrevData returns for index -1.
                var mavR = GetPrevData(rMav, i - 1);
                var rsiR = GetPrevData(rsi, i - 1);
                // All four values must be numbers, so bars inside the RSI or average warm-up never
                // signal.
                if (!double.IsNaN(mavR) && !double.IsNaN(rsiR)
                    && !double.IsNaN(rsi[i]) && !double.IsNaN(rMav[i])
                    && i - 1 >= 0)
                {
                    // Upward cross: the RSI is now strictly above its average after being at or
                    // below it on the previous bar. Example: previous RSI 48 against average 50,
                    // then 52 against 51, marks an up arrow at the bar's low.
                    if (rsi[i] > rMav[i] && rsiR <= mavR)
                    {
                        // With CheckRSIRange on, the RSI must lie strictly inside UpTrendMin and
                        // UpTrendMax, 30 and 100 by default. An RSI of exactly 30 is therefore
                        // dropped.
                        if (!p.CheckRSIRange || (rsi[i] > p.UpTrendMin && rsi[i] < p.UpTrendMax))
                        {
                            st = new StudyText();
                            st.Text = p.UpLabel;
                            st.Price = low != null && i < low.Count ? low[i] : double.NaN;
                            st.DrawArrow = true;
                            st.Color = p.UpColor;
                            st.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        }
                    }
                    else if (rsi[i] < rMav[i] && rsiR >= mavR)
                    {
                        // Downward cross range, both ends exclusive, defaults to 0 and 70.
                        if (!p.CheckRSIRange || (rsi[i] > p.DownTrendMin && rsi[i] < p.DownTrendMax))
                        {
                            st = new StudyText();
                            st.Text = p.DownLabel;
                            st.Price = high != null && i < high.Count ? high[i] : double.NaN;
                            st.DrawArrow = true;
                            st.Color = p.DownColor;
                            st.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                        }
                    }
                }
                // Bars without a marker add null, so TextArray stays indexed like the RSI.
                textArray.Add(st);
            }
            TextLine.TextArray = textArray;
        }
        /// <summary>
        /// Falls back to the base text when no name is set.
        /// </summary>
        public override string ToString()
        {
            if (Name != null)
                return Name;
            return base.ToString();
        }

    }
    /// <summary>
    /// Extends the RSI settings with the average type and period, labels, range bounds and colors,
    /// each marked for serialization.
    /// </summary>
    [DataContract]
    public class RsiAndMavSignalParameters : RelativeStrengthIndexParameters
    {
        [Browsable(false)]
        [DataMember]
        public override bool GapFill
        {
            get { return base.GapFill; }
            set { base.GapFill = value; }
        }
        private MovingAverageType averageType;
        [DataMember]
        public MovingAverageType AverageType
        {
            get { return averageType; }
            set { averageType = value; }
        }
        private string downLabel = "RSI";
        [DataMember]
        public string DownLabel
        {
            get { return downLabel; }
            set { downLabel = value; }
        }
        private string upLabel = "RSI";
        [DataMember]
        public string UpLabel
        {
            get { return upLabel; }
            set { upLabel = value; }
        }
        public override string ToString()
        {
            return "";
        }
        /// <summary>
        /// Period of the moving average taken over the RSI values, 9 by default.
        /// </summary>
        private int mAVPeriod = 9;
        [DataMember]
        public int MAVPeriod
        {
            get { return mAVPeriod; }
            set { mAVPeriod = value; }
        }
        /// <summary>
        /// Off by default, so every cross signals whatever the RSI level.
        /// </summary>
        private bool checkRSIRange;
        [DataMember]
        public bool CheckRSIRange
        {
            get { return checkRSIRange; }
            set { checkRSIRange = value; }
        }
        private double upTrendMin = 30;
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
        private double downTrendMax = 70;
        [DataMember]
        public double DownTrendMax
        {
            get { return downTrendMax; }
            set { downTrendMax = value; }
        }

        private ThemeColor downColor = SelreVel.Windows.Media.ThemeColor.BearishResistanceDown;
        [DataMember]
        public ThemeColor DownColor
        {
            get { return downColor; }
            set { downColor = value; }
        }
        private ThemeColor upColor = SelreVel.Windows.Media.ThemeColor.BullishSupportUp;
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

    }
}
