/*
 * Marks the bars where a relative volatility index crosses the configured levels, shown as arrowed
 * text labels on the price chart. Calculate runs a private RelativeVolatilityIndex on the cache
 * with this study's parameters, which extend the index's own parameters. It then compares each
 * value with the one before it. A rise above BullishLevel from at or below it puts the up label at
 * that bar's low. A fall below BearishLevel from at or above it puts the down label at the bar's
 * high. A second RelativeVolatilityIndex, kept in ListSubStudy as a sub panel, receives the
 * average and deviation settings and the limit-line values. The Parameters setter copies these
 * again whenever parameters are assigned after that sub study exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelreVel.Studies.Properties;
using System.Runtime.Serialization;
using System.Windows;
using System.ComponentModel;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
    /// <summary>
    /// Relative volatility index signal study object to represent study
    /// </summary>
    [DataContract]
    [Overlay(true)]
    public class RelativeVolatilityIndexSignal : Study
    {
        #region - Ownership Properties

        /// <summary>
        /// Get or Set the RelativeVolatilityIndexSignal object's scale.
        /// </summary>
        /// <returns>The Scale.</returns>
        [Browsable(false)]
        [IgnoreDataMember]
        [TypeConverter(typeof(StudyScaleConverter))]
        public override SelreVel.Core.API.Price.AspenScale Scale
        {
            // Pass-through to the base. What differs from the base is the set of attributes on the
            // property: hidden from browsing, left out of serialization, and converted with
            // StudyScaleConverter.
            get
            {
                return base.Scale;
            }
            set
            {
                base.Scale = value;
            }
        }

        /// <summary>
        /// Gets or sets the RelativeVolatilityIndexSignal study's parameters.The parameters values typically are defaulted in
        /// the constructor and they overrides to change things like colors and thicknesses
        /// </summary>
        public override StudyParameters Parameters
        {
            get
            {
                return base.Parameters;
            }
            set
            {
                // The base is assigned first; the sub study is synced only once ListSubStudy holds
                // an entry. The constructor assigns Parameters before GenerateSubStudy runs, so
                // that first assignment does not reach this block unless the list is already
                // filled.
                base.Parameters = value;
                if (this.ListSubStudy != null && this.ListSubStudy.Count > 0)
                {
                    // Both casts throw InvalidCastException if the value or the first sub study
                    // has a different type.
                    RelativeVolatilityIndexSignalParameters signalParameters = (RelativeVolatilityIndexSignalParameters)value;
                    RelativeVolatilityIndex subStudy = ((RelativeVolatilityIndex)this.ListSubStudy[0]);
                    RelativeVolatilityIndexParameters paramters = ((RelativeVolatilityIndexParameters)subStudy.Parameters);
                    paramters.AveragePeriod = signalParameters.AveragePeriod;
                    paramters.AverageType = signalParameters.AverageType;
                    paramters.StdDevPeriod = signalParameters.StdDevPeriod;
                    // The upper limit line gets the larger level and the lower limit line the
                    // smaller one. Example: BullishLevel 30 gives BearishLevel 70 through the
                    // parameter setters, so the upper line is 70 and the lower line is 30.
                    foreach (StudyLine line in subStudy.Lines)
                    {
                        if (line is SelreVel.Studies.HorizontalLine)
                        {
                            if (line.DataModel.Label == Resources.UpperLimit)
                            {
                                ((HorizontalLine)line).Model.Value = signalParameters.BullishLevel >= signalParameters.BearishLevel ? signalParameters.BullishLevel : signalParameters.BearishLevel;
                            }
                            else if (line.DataModel.Label == Resources.LowerLimit)
                            {
                                ((HorizontalLine)line).Model.Value = signalParameters.BullishLevel < signalParameters.BearishLevel ? signalParameters.BullishLevel : signalParameters.BearishLevel;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region - Construstor

        /// <summary>
        /// Instance that Calculate uses to compute the index values. It is a separate object from
        /// the sub study built in GenerateSubStudy.
        /// </summary>
        private RelativeVolatilityIndex _rvi = new RelativeVolatilityIndex();

        /// <summary>
        /// Initializes a new instance of the <see cref="RelativeVolatilityIndexSignal" /> class.
        /// </summary>
        public RelativeVolatilityIndexSignal()
        {
            // Set the parameters
            this.Parameters = new RelativeVolatilityIndexSignalParameters();
            this.DefaultScale = SelreVel.Core.API.Price.AspenScale.AspenScaleDecimal4;
            // The text line is Lines[0], which the TextLine property reads back.
            this.Lines.Add(new TextLine(Resources.RelativeVolatilityIndexSignal_Label));
            // Called after Parameters is set, so the sub study copies that object's defaults.
            GenerateSubStudy();
            IsExpertAdvisor = true;
        }

        /// <summary>
        /// Builds a fresh parameters object with the three settings copied from this study, plus a
        /// sub study linked back through ParentStudy. ListSubStudy is replaced with a new list that
        /// holds only this sub study.
        /// </summary>
        void GenerateSubStudy()
        {
            RelativeVolatilityIndexSignalParameters parameters = (RelativeVolatilityIndexSignalParameters)(this.Parameters);

            RelativeVolatilityIndexParameters paramters = new RelativeVolatilityIndexParameters();
            paramters.AveragePeriod = parameters.AveragePeriod;
            paramters.AverageType = parameters.AverageType;
            paramters.StdDevPeriod = parameters.StdDevPeriod;

            RelativeVolatilityIndex subStudy = new RelativeVolatilityIndex();
            subStudy.Parameters = paramters;
            subStudy.IsSubStudy = true;
            subStudy.IsSubPanel = true;
            subStudy.ParentStudy = this;
            foreach (StudyLine line in subStudy.Lines)
            {
                if (line is SelreVel.Studies.HorizontalLine)
                {
                    if (line.DataModel.Label == Resources.UpperLimit)
                    {
                        ((HorizontalLine)line).Model.Value = parameters.BullishLevel >= parameters.BearishLevel ? parameters.BullishLevel : parameters.BearishLevel;
                    }
                    else if (line.DataModel.Label == Resources.LowerLimit)
                    {
                        ((HorizontalLine)line).Model.Value = parameters.BullishLevel < parameters.BearishLevel ? parameters.BullishLevel : parameters.BearishLevel;
                    }
                }
            }
            this.ListSubStudy = new List<Study>();
            this.ListSubStudy.Add(subStudy);
        }

        #endregion

        #region - CompositeStudy Members

        /// <summary>
        /// Gets a value indicating whether the study is an Expert Advisor.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is expert advisor; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        public override bool IsExpertAdvisor
        {
            get
            {
                // Returns true whatever value was assigned through the constructor.
                return true;
            }
        }
        #endregion

        #region - Private properties
        /// <summary>
        /// Gets the underlying relative volatility index.
        /// </summary>
        private RelativeVolatilityIndex Rvi
        {
            get
            {
                // Recreated on demand if the field is ever null.
                if (_rvi == null)
                    _rvi = new RelativeVolatilityIndex();
                return _rvi;
            }
        } 
        #endregion

        #region Properties

        /// <summary>
        /// Gets the Text Line
        /// </summary>
        [Browsable(false)]
        public TextLine TextLine
        {
            get
            {
                return (TextLine)Lines[0];
            }
        }
        #endregion

        #region - Methods

        /// <summary>
        /// Primary Method used by the Platform to Recalculate the Line Arrays on the Studies
        /// </summary>
        /// <param name="cache">A public cache object that contains all of the information regarding the X Axis</param>
        public override void Calculate(StudyCache cache)
        {
            RelativeVolatilityIndexSignalParameters parameters = (RelativeVolatilityIndexSignalParameters)this.Parameters;
            IList<double> high = cache.HighSeries;
            IList<double> low = cache.LowSeries;
            // The signal parameters are passed directly; being RelativeVolatilityIndexParameters,
            // they give the index its period and average settings.
            Rvi.Calculate(cache, parameters);
            IList<double> rviList = Rvi.Line.DataArray;

            // No labels when the index or either price series is missing.
            if (rviList == null || high == null || low == null)
            {
                this.TextLine.TextArray = null;
                return;
            }

            // The label list follows the index length. High and low are bounds-checked per bar,
            // because they may be shorter.
            int numBars = rviList.Count;
            List<StudyText> signalList = new List<StudyText>(numBars);

            IList<DateTime> timeInUtc = cache.TimeSeries;
            IList<double> close = cache.CloseSeries;
            for (int i = 0; i < numBars; i++ )
            {
                StudyText signal = null;
                double prev = GetPrevData(rviList, i - 1);
                // The i - 1 >= 0 test means the first bar never gets a label, whatever GetPrevData
                // returns for index -1.
                if (!double.IsNaN(prev) && !double.IsNaN(rviList[i]) && (i - 1 >= 0))
                {
                    // Example with both levels at the default 50: a previous value of 48 and a
                    // current value of 53 gives an up label; 52 followed by 47 gives a down label.
                    if (rviList[i] > parameters.BullishLevel && prev <= parameters.BullishLevel)
                    {
                        signal = new StudyText();
                        signal.Text = parameters.UpLabel;
                        // The up arrow sits at the bar's low with top alignment. If the low series
                        // has no entry for this bar, NaN is used.
                        signal.Price = (low != null && i < low.Count) ? low[i] : double.NaN;
                        signal.DrawArrow = true;
                        signal.Color = parameters.UpColor;
                        signal.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    }
                    else if (rviList[i] < parameters.BearishLevel && prev >= parameters.BearishLevel)
                    {
                        signal = new StudyText();
                        signal.Text = parameters.DownLabel;
                        signal.Price = (high != null && i < high.Count) ? high[i] : double.NaN;
                        signal.DrawArrow = true;
                        signal.Color = parameters.DownColor;
                        signal.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                    }
                }

                // A null entry is added for each bar without a signal, which keeps the text array
                // index-aligned with the bars.
                signalList.Add(signal);
            }

            this.TextLine.TextArray = signalList;

        }
        #endregion
    }
}
