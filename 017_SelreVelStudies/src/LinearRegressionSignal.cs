/*
 * Puts up and down text markers on the price chart when the close moves outside a linear
 * regression band. The constructor installs the parameters, one text line and a LinearRegression
 * sub-study whose settings mirror this study's. The Parameters setter copies those settings again
 * whenever the parameter object is replaced. Calculate does not read the sub-study. It runs a
 * separate private LinearRegression (LR) with this study's own parameters, reads LR's top and
 * bottom lines, and writes one entry per bar into the text line.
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
    public class LinearRegressionSignal : Study
    {
        #region Constructor and Initializers
        public LinearRegressionSignal()
        {
            // This must come before GenerateSubStudy, which casts Parameters to
            // LinearRegressionSignalParameters to read the values it copies.
            Parameters = new LinearRegressionSignalParameters();
            DefaultScale = AspenScale.AspenScaleDecimal4;
            Lines.Add(new TextLine(Resources.LinearRegressionSignal_Label));
            GenerateSubStudy();
            IsExpertAdvisor = true;
        }

        #endregion

        #region Properties
        private void GenerateSubStudy()
        {
            // The cast throws InvalidCastException if Parameters holds any other parameter type.
            var lrsParms = (LinearRegressionSignalParameters)Parameters;
            var lrParms = new LinearRegressionParameters();
            lrParms.Confidence = lrsParms.Confidence;
            lrParms.Method = lrsParms.Method;
            lrParms.Period = lrsParms.Period;
            lrParms.Price = lrsParms.Price;
            lrParms.ExtendLeft = lrsParms.ExtendLeft;
            lrParms.ExtendRight = lrsParms.ExtendRight;
            var lr = new LinearRegression();
            lr.Parameters = lrParms;
            lr.IsSubStudy = true;
            lr.ParentStudy = this;
            // Any earlier sub-study list is discarded, leaving exactly one LinearRegression entry.
            ListSubStudy = new List<Study>();
            ListSubStudy.Add(lr);
        }

        /// <summary>
        /// The getter returns true whatever was assigned in the constructor.
        /// </summary>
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
                // The constructor assigns Parameters before GenerateSubStudy has built the list,
                // so the list may not exist yet. In that case only the base value is stored.
                if (ListSubStudy != null && ListSubStudy.Count > 0)
                {
                    var lrsParms = (LinearRegressionSignalParameters)value;
                    // The values are copied into the sub-study's existing parameter object rather
                    // than replacing that object.
                    var lrParms = (LinearRegressionParameters)ListSubStudy[0].Parameters;
                    lrParms.Confidence = lrsParms.Confidence;
                    lrParms.Method = lrsParms.Method;
                    lrParms.Period = lrsParms.Period;
                    lrParms.Price = lrsParms.Price;
                    lrParms.ExtendLeft = lrsParms.ExtendLeft;
                    lrParms.ExtendRight = lrsParms.ExtendRight;
                }
            }
        }

        #region Properties
        /// <summary>
        /// This instance is separate from ListSubStudy[0] and is the one Calculate uses.
        /// </summary>
        private LinearRegression _lr = new LinearRegression();

        private LinearRegression LR
        {
            get
            {
                if (_lr == null)
                {
                    _lr = new LinearRegression();
                }
                return _lr;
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
            var parms = (LinearRegressionSignalParameters)Parameters;

            IList<double> highs = cache.HighSeries;
            IList<double> lows = cache.LowSeries;

            LR.Calculate(cache, parms);
            IList<double> bottomValuesArray = LR.BottomLine.DataArray;
            IList<double> topValuesArray = LR.TopLine.DataArray;

            IList<double> closes = cache.CloseSeries;
            IList<DateTime> times = cache.TimeSeries;

            // If any series is missing, all markers are cleared instead of leaving stale ones.
            if (bottomValuesArray == null || topValuesArray == null || closes == null || highs == null || lows == null)
            {
                TextLine.TextArray = null;
                return;
            }
            
            // Bars are limited to the shortest of the close, bottom and top series. Highs and lows
            // may be shorter, which is why the anchors below check their bounds.
            int count = MathEx.Min(closes.Count, bottomValuesArray.Count, topValuesArray.Count);
            List<StudyText> textArray = new List<StudyText>(count);

            for (int i = 0; i < count; i++)
            {
                StudyText model = null;

                // close0 and close1 hold the previous bar's bottom and top band values, and
                // compareClose holds the previous close.
                double close0 = GetPrevData(bottomValuesArray, i - 1);
                double close1 = GetPrevData(topValuesArray, i - 1);
                double compareClose = GetPrevData(closes, i - 1);
                // A NaN in the current or previous values adds a null entry. This keeps entry i
                // aligned with bar i.
                if (Double.IsNaN(close1) || Double.IsNaN(compareClose) || Double.IsNaN(closes[i]) || 
                    Double.IsNaN(bottomValuesArray[i]) || Double.IsNaN(topValuesArray[i]) || 
                    Double.IsNaN(close0))
                {
                    textArray.Add(model);
                    continue;
                }

                // An up marker fires when the close falls below the bottom band on this bar while
                // the previous close was at or above the previous bottom. For example, previous
                // close 10.0 against bottom 9.8, then current close 9.5 against bottom 9.7.
                if ((closes[i] < bottomValuesArray[i]) && (compareClose >= close0))
                {
                    model = new StudyText();
                    model.Text = parms.UpLabel;
                    // The up marker is anchored at the bar's low, or NaN if the low series is too
                    // short.
                    model.Price = (lows != null && i < lows.Count) ? lows[i] : Double.NaN;
                    model.DrawArrow = true;
                    model.Color = parms.UpColor;
                    model.VerticalAlignment = VerticalAlignment.Top;
                }
                else if ((closes[i] > topValuesArray[i]) && (compareClose <= close1))
                {
                    // A down marker is the mirror case: the close rises above the top band after
                    // the previous close was at or below the previous top. It is anchored at the
                    // bar's high.
                    model = new StudyText();
                    model.Text = parms.DownLabel;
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
