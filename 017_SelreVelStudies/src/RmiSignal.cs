/*
 * An overlay study that marks price bars where a relative momentum index climbs back out of its
 * oversold zone or drops back out of its overbought zone. The constructor builds one
 * RelativeMomentumIndex sub-study and copies the signal's price, periods, average type and limit
 * levels into it. The Parameters setter repeats that copy whenever parameters are assigned later.
 * Calculate does not read the sub-study. It computes the index through the static
 * RelativeMomentumIndex.Calculate and fills the study's single text line with one entry per bar,
 * null where no marker is placed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;
using SelreVel.Utilities;
using SelreVel.Windows.Media;
using SelreVel.Core.API.Price;

namespace SelreVel.Studies
{
    [DataContract]
    [Overlay(true)]
    public class RmiSignal : Study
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
        /// The setter stores the value in the base first, then syncs the sub-study. The sync is
        /// skipped until ListSubStudy holds a study, because the constructor assigns Parameters
        /// before GenerateSubStudy fills that list. Limit lines are matched by label, and a
        /// horizontal line matching neither label keeps its value.
        /// </summary>
        public override StudyParameters Parameters
        {
            get { return base.Parameters; }
            set
            {
                base.Parameters = value;
                if (ListSubStudy != null && ListSubStudy.Count > 0)
                {
                    // Assumes value is an RmiSignalParameters and that position 0 holds the
                    // RelativeMomentumIndex made by GenerateSubStudy. Any other type throws
                    // InvalidCastException.
                    var p = (RmiSignalParameters)value;
                    var rmi = (RelativeMomentumIndex)ListSubStudy[0];
                    var rsiP = (RelativeMomentumIndexParameters)ListSubStudy[0].Parameters;
                    rsiP.Price = p.Price; rsiP.MomentumPeriod = p.MomentumPeriod;
                    rsiP.AveragePeriod = p.AveragePeriod; rsiP.AverageType = p.AverageType;
                    foreach (StudyLine st in rmi.Lines)
                    {
                        HorizontalLine h = st as HorizontalLine;
                        if (h != null)
                        {
                            if (st.DataModel.Label == Resources.UpperLimit)
                                h.Model.Value = p.OverboughtLevel;
                            else if (st.DataModel.Label == Resources.LowerLimit)
                                h.Model.Value = p.OversoldLevel;
                        }
                    }
                }
            }
        }

        public RmiSignal()
        {
            Parameters = new RmiSignalParameters();
            DefaultScale = AspenScale.AspenScaleDecimal4;
            Lines.Add(new TextLine(Resources.RmiSignal_Label));
            GenerateSubStudy();
            IsExpertAdvisor = true;
        }
        /// <summary>
        /// Gives the sub-study its own new RelativeMomentumIndexParameters rather than this study's
        /// object, so its settings change only through the copy in the Parameters setter.
        /// </summary>
        private void GenerateSubStudy()
        {
            var p = (RmiSignalParameters)Parameters;
            RelativeMomentumIndexParameters rsiP = new RelativeMomentumIndexParameters();
            rsiP.Price = p.Price; rsiP.MomentumPeriod = p.MomentumPeriod;
            rsiP.AveragePeriod = p.AveragePeriod; rsiP.AverageType = p.AverageType;
            RelativeMomentumIndex rmi = new RelativeMomentumIndex();
            rmi.Parameters = rsiP;
            rmi.IsSubStudy = true;rmi.IsSubPanel = true;
            rmi.ParentStudy = this;
            foreach (StudyLine st in rmi.Lines)
            {
                HorizontalLine h = st as HorizontalLine;
                if (h != null)
                {
                    if (st.DataModel.Label == Resources.UpperLimit)
                        h.Model.Value = p.OverboughtLevel;
                    else if (st.DataModel.Label == Resources.LowerLimit)
                        h.Model.Value = p.OversoldLevel;
                }
            }
            // Replaces any previous list, so the index is the only sub-study and sits at position
            // 0, where the Parameters setter looks for it.
            ListSubStudy = new List<Study>();
            ListSubStudy.Add(rmi);
        }

        /// <summary>
        /// Returns true regardless of any value assigned through the base setter, such as the one
        /// in the constructor.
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
        /// Relies on Lines[0] being the TextLine added in the constructor; putting another line
        /// first would break this cast.
        /// </summary>
        [Browsable(false)]
        public TextLine TextLine
        {
            get { return (TextLine)Lines[0]; }
        }

        public override void Calculate(StudyCache cache)
        {
            var p = (RmiSignalParameters)Parameters;
            // The same parameter object is valid here because RmiSignalParameters derives from
            // RelativeMomentumIndexParameters.
            var rsiP = (RelativeMomentumIndexParameters)Parameters;
            var high = cache.HighSeries; var low = cache.LowSeries;
            IList<double> rsi = RelativeMomentumIndex.Calculate(GetDataSeries(cache, p.Price), rsiP);
            // A null result clears the markers for every bar and skips the loop.
            if (rsi == null) { TextLine.TextArray = null; return; }
            int count = rsi.Count;
            List<StudyText> textArray = new List<StudyText>(count);
            // prev holds the last non-NaN index value. NaN bars do not reset it, so crosses are
            // detected across gaps: with oversold 30, the values 28, NaN, 33 mark the bar holding
            // 33.
            double prev = double.NaN;
            for (int index = 0; index < count; index++)
            {
                StudyText st = null;
                double value = rsi[index];
                if (!double.IsNaN(value))
                {
                    if (!double.IsNaN(prev))
                    {
                        // Upward cross out of oversold: the previous value is at or below the
                        // level and the current one is strictly above it. With the level at 30,
                        // prev 30 then 30.5 marks the bar, but prev 29 then 30 does not. The arrow
                        // goes at the bar's low, or NaN when no low exists for that index.
                        if (prev <= p.OversoldLevel && value > p.OversoldLevel)
                        {
                            st = new StudyText();
                            st.Text = "RMI > " + p.OversoldLevel.ToString("0.##");
                            st.Price = low != null && index < low.Count ? low[index] : double.NaN;
                            st.DrawArrow = true;
                            st.Color = p.UpColor;
                            st.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        }
                        else if (prev >= p.OverboughtLevel && value < p.OverboughtLevel)
                        {
                            // Downward cross out of overbought: the previous value is at or above
                            // the level and the current one is strictly below it. The arrow goes
                            // at the bar's high in the down color.
                            st = new StudyText();
                            st.Text = "RMI < " + p.OverboughtLevel.ToString("0.##");
                            st.Price = high != null && index < high.Count ? high[index] : double.NaN;
                            st.DrawArrow = true;
                            st.Color = p.DownColor;
                            st.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                        }
                    }
                    prev = value;
                }
                // Every bar adds one entry, null when there is no cross, so TextArray stays
                // aligned with rsi by index.
                textArray.Add(st);
            }
            TextLine.TextArray = textArray;
            if (rsi != null)
            { rsi.Clear(); rsi = null; }
        }

    }
    /// <summary>
    /// Adds marker colors, their hex-string forms and the two limit levels to the index settings.
    /// GapFill is hidden from the property grid but still serialized.
    /// </summary>
    [DataContract]
    public class RmiSignalParameters : RelativeMomentumIndexParameters
    {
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
        /// Hex-string form of DownColor. It converts through ExtensionMethods in both directions,
        /// so setting DownColor or DownColorStr changes the same field.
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
        private double overboughtLevel = 70;
        [DataMember]
        public double OverboughtLevel
        {
            // Both levels at 0 is treated as unset and resets them to 70 and 30 on the next read
            // of either level. A pair explicitly set to 0 and 0 therefore reads back as 70 and 30,
            // while either level alone may be 0.
            get
            {
                if (overboughtLevel == 0 && oversoldLevel == 0)
                {
                    overboughtLevel = 70; oversoldLevel = 30;
                }
                return overboughtLevel;
            }
            set
            { overboughtLevel = value; }
        }
        private double oversoldLevel = 30;
        [DataMember]
        public double OversoldLevel
        {
            get
            {
                if (overboughtLevel == 0 && oversoldLevel == 0)
                {
                    overboughtLevel = 70; oversoldLevel = 30;
                }
                return oversoldLevel;
            }
            set { oversoldLevel = value; }
        }

    }
}
