/*
 * Marks price gaps on a chart as text labels. For each bar it compares the bar's range with the
 * previous bar's range. It emits an up label when the whole bar sits above the previous high, and
 * a down label when it sits below the previous low. GapSignal reads the high and low series from
 * the StudyCache and takes labels and colors from GapSignalParameters. It writes one StudyText
 * slot per bar into its single TextLine, leaving null where there is no gap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using System.Windows.Media;
using System.ComponentModel;

using SelreVel.Core.API.Price;

using SelreVel.Utilities;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;
using SelreVel.Core.API.TSC;

namespace SelreVel.Studies
{
    [DataContract]
    [Overlay(true)]
    public class GapSignal :  Study
    {
        #region Constructor

        /// <summary>
        /// Parameters must hold a GapSignalParameters before Calculate runs, because Calculate
        /// casts them. The TextLine added here is the only line and is read back through Lines[0].
        /// </summary>
        public GapSignal()
        {
            Parameters = new GapSignalParameters();

            DefaultScale = AspenScale.AspenScaleDecimal4;

            Lines.Add(new TextLine(Resources.GapSignal));

            IsExpertAdvisor = true;
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// The getter always reports true, whatever the constructor or any caller assigns.
        /// </summary>
        [Browsable(false)]
        public override bool IsExpertAdvisor
        {
            get { return true; }
        }

        /// <summary>
        /// Casts the first line, so it relies on the constructor having added a TextLine at index
        /// 0.
        /// </summary>
        [Browsable(false)]
        public TextLine TextLine { get { return (TextLine)Lines[0]; } }


        /// <summary>
        /// Forwards to the base scale, but is left out of data-contract serialization and hidden
        /// from the property grid.
        /// </summary>
        [IgnoreDataMember]
        [Browsable(false)]
        [TypeConverter(typeof(StudyScaleConverter))]
        public override AspenScale Scale 
        {
            get { return base.Scale; }
            set { base.Scale = value; }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Builds a list index-aligned with the low series, where entry i is a StudyText for bar i
        /// or null. Example: previous high 10.50 and current low 10.70 give an up label priced at
        /// 10.70. Previous low 10.20 and current high 10.05 give a down label priced at 10.05.
        /// Overlapping ranges, or ranges touching at equal values, give null.
        /// </summary>
        public override void Calculate(StudyCache cache)
        {
            GapSignalParameters apar = (GapSignalParameters)Parameters;

            IList<double> high = cache.HighSeries;
            IList<double> low = cache.LowSeries;
            IList<DateTime> times = cache.TimeSeries;
            IList<double> closes = cache.CloseSeries;

            // Without both series no gap can be judged, so any earlier labels are cleared rather
            // than left in place.
            if (high == null || low == null)
            {
                this.TextLine.TextArray = null;
                return;
            }

            // The loop runs over the low series' length and indexes high with the same i, so high
            // is expected to hold at least as many entries.
            int len = low.Count;

            List<StudyText> arrText = new List<StudyText>(len);
            for (int i = 0; i < len; i++)
            {
                StudyText sText = null;
                // Bar 0 has no predecessor, and bars with a NaN high or low are skipped, so their
                // slots stay null. The previous bar's values are not NaN-checked; a NaN there
                // makes both comparisons false.
                if (!double.IsNaN(high[i]) && !double.IsNaN(low[i]) && (i - 1) >= 0)
                {
                        
                    if (low[i] > high[i - 1])
                    {
                        sText = new StudyText();
                        sText.Text = apar.UpLabel;
                        // Up labels sit at the gap bar's low with top alignment. Down labels
                        // mirror this at the bar's high with bottom alignment.
                        sText.Price = (low != null && i < low.Count) ? low[i] : double.NaN;
                        sText.DrawArrow = true;
                        sText.Color = apar.UpColor;
                        sText.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    }
                    else if (high[i] < low[i - 1])
                    {
                        sText = new StudyText();
                        sText.Text = apar.DownLabel;
                        sText.Price = (high != null && i < high.Count) ? high[i] : double.NaN;
                        sText.DrawArrow = true;
                        sText.Color = apar.DownColor;
                        sText.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                    }
                }
                // A null is added for bars without a gap so the list keeps exactly one entry per
                // bar.
                arrText.Add(sText);
               
            }
            TextLine.TextArray = arrText;
            
        }
        #endregion
    }

    /// <summary>
    /// Defines the labels and colors of the gap signals.
    /// </summary>
    [DataContract]
    public class GapSignalParameters : StudyParameters
    {

        #region Private Fields

        /// <summary>
        /// Both labels default to the same text, so the default colors and the alignment are what
        /// tell the two directions apart.
        /// </summary>
        private ThemeColor downColor = ThemeColors.DimGray;
        private ThemeColor upColor = ThemeColors.Green;

        #endregion
        #region Public Properties
        /// <summary>
        /// Keeps GapFill serialized but hides it from the property grid.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public override bool GapFill
        {
            get
            {
                return base.GapFill;
            }
            set
            {
                base.GapFill = value;
            }
        }
        #region TextColor
        [DataMember]
        public ThemeColor DownColor
        {
            get { return this.downColor; }
            set { this.downColor = value; }
        }
        [DataMember]
        public ThemeColor UpColor
        {
            get { return this.upColor; }
            set { this.upColor = value; }
        }
        /// <summary>
        /// Hex-string views of the two colors are serialized alongside the ThemeColor values.
        /// Assigning one converts it with ToThemeColor and overwrites the matching color.
        /// </summary>
        [DataMember]
        public string DownColorStr
        {
            get { return DownColor.ToHexColor(); }
            set { DownColor = value.ToThemeColor(); }
        }
        [DataMember]
        public string UpColorStr
        {
            get { return UpColor.ToHexColor(); }
            set { UpColor = value.ToThemeColor(); }
        }
        #endregion
  
        private string downLabel = "Gap";
        [DataMember]
        public string DownLabel
        {
            get { return downLabel; }
            set { downLabel =  value; }
        }
        private string upLabel = "Gap";
        [DataMember]
        public string UpLabel
        {
            get { return upLabel; }
            set { upLabel = value; }
        }

        #endregion

        public override string GetParamValueLabel()
        {
            return "";
        }
    }
}
