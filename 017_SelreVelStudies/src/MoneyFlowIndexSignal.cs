/*
 * Puts text markers on the price chart when the money flow index leaves its oversold or overbought
 * zone. The constructor builds a MoneyFlowIndex sub-study drawn in its own panel and copies the
 * period and the two limit-line levels into it. The Parameters setter repeats that copy whenever
 * parameters are replaced. Calculate does not read the sub-study. It runs a private MoneyFlowIndex
 * with this study's parameters and compares each bar's value with the previous bar's, writing one
 * entry per bar into the text line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.Serialization;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Utilities;
using SelreVel.ComponentModel;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;


namespace SelreVel.Studies
{
    [DataContract]
    [Overlay(true)]
    public class MoneyFlowIndexSignal : Study
    {
        #region Constructor and Initializers
        public MoneyFlowIndexSignal()
        {
            Parameters = new MoneyFlowIndexSignalParameters();
            DefaultScale = AspenScale.AspenScaleDecimal4;
            Lines.Add(new TextLine(Resources.MoneyFlowIndexSignal_Label));
            GenerateSubStudy();
            IsExpertAdvisor = true;
        }

        #endregion

        #region Properties
        private void GenerateSubStudy()
        {
            // The cast throws InvalidCastException unless Parameters is a
            // MoneyFlowIndexSignalParameters, so the Parameters assignment in the constructor must
            // come first.
            var mfisParms = (MoneyFlowIndexSignalParameters)Parameters;
            var mfiParms = new PeriodParameters();
            mfiParms.Period = mfisParms.Period;
            var mfi = new MoneyFlowIndex();
            mfi.Parameters = mfiParms;
            mfi.IsSubStudy = true;
            // The sub-study is drawn in its own panel rather than on the price chart.
            mfi.IsSubPanel = true;
            mfi.ParentStudy = this;
            // The limit lines are found by comparing their labels with the localized UpperLimit
            // and LowerLimit resources. A horizontal line with any other label is left unchanged.
            foreach (var sl in mfi.Lines)
            {
                if (sl is HorizontalLine)
                {
                    if (sl.DataModel.Label == Resources.UpperLimit)
                    {
                        ((HorizontalLine)sl).Model.Value = mfisParms.OverboughtLevel;
                    }
                    else if (sl.DataModel.Label == Resources.LowerLimit)
                    {
                        ((HorizontalLine)sl).Model.Value = mfisParms.OversoldLevel;
                    }
                }
            }
            // Any earlier list is discarded, leaving a single MoneyFlowIndex entry.
            ListSubStudy = new List<Study>();
            ListSubStudy.Add(mfi);
        }

        [Browsable(false)]
        public override bool IsExpertAdvisor
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Overrides

        [IgnoreDataMember]
        [Browsable(false)]
        [TypeConverter(typeof(StudyScaleConverter))]
        public override AspenScale Scale
        {
            get
            {
                return base.Scale;
            }
            set
            {
                base.Scale = value;
            }
        }
        
        public override StudyParameters Parameters
        {
            get
            {
                return base.Parameters;
            }
            set
            {
                base.Parameters = value;
                // During construction the list may not exist yet, because Parameters is assigned
                // before GenerateSubStudy runs.
                if (ListSubStudy != null && ListSubStudy.Count > 0)
                {
                    var mfisParms = (MoneyFlowIndexSignalParameters)value;
                    // The period is written into the sub-study's existing PeriodParameters object.
                    // The cast variable is only used to reach its lines.
                    var mfi = (MoneyFlowIndex)ListSubStudy[0];
                    ((PeriodParameters)ListSubStudy[0].Parameters).Period = mfisParms.Period;

                    foreach (var sl in mfi.Lines)
                    {
                        if (sl is HorizontalLine)
                        {
                            if (sl.DataModel.Label == Resources.UpperLimit)
                            {
                                ((HorizontalLine)sl).Model.Value = mfisParms.OverboughtLevel;
                            }
                            else if (sl.DataModel.Label == Resources.LowerLimit)
                            {
                                ((HorizontalLine)sl).Model.Value = mfisParms.OversoldLevel;
                            }
                        }
                    }
                }
            }
        }

        #region Properties
        /// <summary>
        /// This instance is separate from the sub-study and is the one Calculate uses.
        /// </summary>
        private MoneyFlowIndex mfi = new MoneyFlowIndex();

        private MoneyFlowIndex MFI
        {
            get
            {
                if (mfi == null)
                {
                    this.mfi = new MoneyFlowIndex();
                }
                return mfi;
            }
        }

        [Browsable(false)]
        public TextLine TextLine
        {
            get
            {
                return (TextLine)this.Lines[0];
            }
        }
        #endregion
        

        #region Overridden (public) methods
        public override void Calculate(StudyCache cache)
        {
            var parms = (MoneyFlowIndexSignalParameters)Parameters;

            IList<double> highs = cache.HighSeries;
            IList<double> lows = cache.LowSeries;
            IList<double> closes = cache.CloseSeries;

            IList<DateTime> times = cache.TimeSeries;

            MFI.Calculate(cache, parms);
            IList<double> MFIValuesArray = MFI.Line.DataArray;


            // A missing MFI, high or low series clears all markers. The close series is not
            // checked here.
            if (MFIValuesArray == null || highs == null || lows == null)
            {
                TextLine.TextArray = null;
                return;
            }
            
            // The loop length comes from the MFI series alone. Highs and lows are bounds-checked
            // when a marker is anchored.
            int count = MFIValuesArray.Count;
            List<StudyText> textArray = new List<StudyText>(count);

            for (int i = 0; i < count; i++)
            {
                StudyText model = null;

                double MFIValue = GetPrevData(MFIValuesArray, i - 1);

                // The first bar and any NaN value produce a null entry, so entry i stays aligned
                // with bar i and a previous value always exists.
                if (Double.IsNaN(MFIValue) || Double.IsNaN(MFIValuesArray[i]) || i-1 < 0)
                {
                    textArray.Add(model);
                    continue;
                }

                // An up marker fires when the MFI climbs from below the oversold level to at or
                // above it. For example, with level 20, a previous value of 18 and a current value
                // of 23 give "MFI > 20" at the bar's low.
                if (MFIValuesArray[i] >= parms.OversoldLevel && MFIValue < parms.OversoldLevel)
                {
                    model = new StudyText();
                    model.Text = "MFI > " + parms.OversoldLevel;
                    model.Price = (lows != null && i < lows.Count) ? lows[i] : Double.NaN;
                    model.DrawArrow = true;
                    model.Color = parms.UpColor;
                    model.VerticalAlignment = VerticalAlignment.Top;
                }
                else if (MFIValuesArray[i] <= parms.OverboughtLevel && MFIValue > parms.OverboughtLevel)
                {
                    // A down marker fires when the MFI drops from above the overbought level to at
                    // or below it. For example, with level 80, a previous value of 84 and a
                    // current value of 79 give "MFI < 80" at the bar's high.
                    model = new StudyText();
                    model.Text = "MFI < " + parms.OverboughtLevel;
                    model.Price = (highs != null && i < highs.Count) ? highs[i] : Double.NaN;
                    model.DrawArrow = true;
                    model.Color = parms.DownColor;
                    model.VerticalAlignment = VerticalAlignment.Bottom;
                }

                // A null entry is added when neither crossing occurs.
                textArray.Add(model);
            }

            TextLine.TextArray = textArray;

        }

        #endregion
        #endregion
    }
}
