/*
 * Marks buy and sell signals on the price chart when Williams %R crosses its oversold or
 * overbought level. The study owns two WilliamsPercentRange instances. GenerateSubStudy builds
 * one, places it in ListSubStudy and sets its level lines from the parameters; the other is
 * private, is reached through PCTR, and is what Calculate uses to get the %R values. The
 * Parameters setter keeps the sub-study's period and level lines in step whenever the parameters
 * are replaced. Calculate turns each bar into either null or a StudyText arrow, giving one entry
 * per %R value.
 */
using SelreVel.Core;
using SelreVel.Core.API;
using SelreVel.Studies.Properties;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.ComponentModel;

namespace SelreVel.Studies
{
    [DataContract]
    [Overlay(true)]
    public class WilliamsPercentRSignal : Study
    {
        /// <summary>
        /// This instance is used only for the %R values behind the signals and is separate from the
        /// sub-study held in ListSubStudy.
        /// </summary>
        private WilliamsPercentRange _PCTR = new WilliamsPercentRange();

        #region override

        /// <summary>
        /// Hidden from the property grid and kept out of serialization, while still passing through
        /// to the base scale.
        /// </summary>
        [Browsable(false)]
        [IgnoreDataMember]
        [TypeConverter(typeof(StudyScaleConverter))]
        public override SelreVel.Core.API.Price.AspenScale Scale
        {
            get { return base.Scale; }
            set { base.Scale = value; }
        }
        public override StudyParameters Parameters
        {
            get { return base.Parameters; }
            set
            {
                base.Parameters = value;
                // When a sub-study exists, its period and level lines are rewritten from the new
                // parameters. The cast throws if the value is not a
                // WilliamsPercentRSignalParameters, and only lines whose label matches UpperLimit
                // or LowerLimit are changed.
                if (this.ListSubStudy != null && this.ListSubStudy.Count > 0)
                {
                    WilliamsPercentRSignalParameters param = (WilliamsPercentRSignalParameters)value;
                    WilliamsPercentRange range = (WilliamsPercentRange)this.ListSubStudy[0];
                    ((PeriodParameters)this.ListSubStudy[0].Parameters).Period = param.Period;
                    foreach (StudyLine line in range.Lines)
                    {
                        if (line is HorizontalLine)
                        {
                            if (line.DataModel.Label == Resources.UpperLimit)
                            {
                                ((HorizontalLine)line).Model.Value = param.OverboughtLevel;
                            }
                            else if (line.DataModel.Label == Resources.LowerLimit)
                            {
                                ((HorizontalLine)line).Model.Value = param.OverSoldLevel;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region inistance

        public WilliamsPercentRSignal()
            : base()
        {
            // Parameters are assigned before GenerateSubStudy runs, so the sub-study is built from
            // these defaults.
            this.Parameters = new WilliamsPercentRSignalParameters();
            this.DefaultScale = Core.API.Price.AspenScale.AspenScaleDecimal4;

            this.Lines.Add(new TextLine(SelreVel.Studies.Properties.Resources.WilliamsPercentRSignal_Label)); // PCTR

            this.GenerateSubStudy();
            this.IsExpertAdvisor = true; //algoTrader support
        }

        #endregion

        /// <summary>
        /// Builds the %R sub-study with the current period and levels and replaces ListSubStudy
        /// with a new list holding only it, which drops any earlier sub-study.
        /// </summary>
        private void GenerateSubStudy()
        {
            WilliamsPercentRSignalParameters param = (WilliamsPercentRSignalParameters)this.Parameters;
            PeriodParameters paramPctr = new PeriodParameters();
            paramPctr.Period = param.Period;
            WilliamsPercentRange PCTR = new WilliamsPercentRange();
            PCTR.Parameters = paramPctr;
            PCTR.IsSubStudy = true;
            PCTR.IsSubPanel = true;
            PCTR.ParentStudy = this;
            // Level lines are found by comparing labels with the UpperLimit and LowerLimit
            // resources, the same matching the Parameters setter uses.
            foreach (StudyLine line in PCTR.Lines)
            {
                if (line is HorizontalLine)
                {
                    if (line.DataModel.Label == Resources.UpperLimit)
                    {
                        ((HorizontalLine)line).Model.Value = param.OverboughtLevel;
                    }
                    else if (line.DataModel.Label == Resources.LowerLimit)
                    {
                        ((HorizontalLine)line).Model.Value = param.OverSoldLevel;
                    }
                }
            }
            this.ListSubStudy = new List<Study>();
            this.ListSubStudy.Add(PCTR);
        }

        /// <summary>
        /// Always reports true, whatever is assigned in the constructor.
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
        /// Recreates the instance if the field is null, for example on an object made without
        /// running field initializers.
        /// </summary>
        private WilliamsPercentRange PCTR
        {
            get
            {
                if (this._PCTR == null)
                {
                    this._PCTR = new WilliamsPercentRange()
                    ;
                } return this._PCTR;
            }
        }

        /// <summary>
        /// 문자 라인
        /// </summary>
        [Browsable(false)]
        public TextLine TextLine
        {
            get { return (TextLine)this.Lines[0]; }
        }

        /// <summary>
        /// 윌리엄스 강세 약세 시그널 계산
        /// 매수신호 - 매수 기준선, 매도 기준선 상향돌파 시
        /// 매도신호 - 매도 기준선, 매수 기준선 하향돌파 시
        /// </summary>
        public override void Calculate(StudyCache cache)
        {
            WilliamsPercentRSignalParameters param = (WilliamsPercentRSignalParameters)this.Parameters;

            IList<double> highArr = cache.HighSeries;
            IList<double> lowArr = cache.LowSeries;

            // The %R instance is calculated with this study's parameters, after which its line
            // holds the %R values.
            PCTR.Calculate(cache, param);
            IList<double> pctrArr = PCTR.Line.DataArray;


            IList<double> closeArr = cache.CloseSeries;
            IList<DateTime> timeArr = cache.TimeSeries;

            // Without %R, high or low data the text line is cleared.
            if (pctrArr == null || highArr == null || lowArr == null)
            {
                this.TextLine.TextArray = null;
                return;
            }

            int pctrNum = pctrArr.Count;

            List<StudyText> TextList = new List<StudyText>(pctrNum);
            double beforeData;
            for (int index = 0; index < pctrNum; index++)
            {
                StudyText st = null;
                beforeData = this.GetPrevData(pctrArr, index - 1);

                // A signal needs both the previous and the current %R value, so a NaN on either
                // side gives no text for that bar.
                if (!double.IsNaN(beforeData) && !double.IsNaN(pctrArr[index]))
                {
                    // This is an upward cross of the oversold level. With level -80, previous -85
                    // and current -78, a buy arrow labelled %R > -80 is placed at the bar low in
                    // UpColor with top alignment.
                    if (pctrArr[index] >= param.OverSoldLevel && beforeData < param.OverSoldLevel)
                    {
                        st = new StudyText();
                        st.Text = "%R > " + param.OverSoldLevel.ToString();
                        st.Price = (lowArr != null && index < lowArr.Count) ? lowArr[index] : double.NaN;
                        st.DrawArrow = true;
                        st.Color = param.UpColor;
                        st.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    }
                    else if (pctrArr[index] <= param.OverboughtLevel && beforeData > param.OverboughtLevel)
                    {
                        // This is a downward cross of the overbought level. Previous -15 and
                        // current -22 with level -20 give %R < -20 at the bar high in DownColor
                        // with bottom alignment.
                        st = new StudyText();
                        st.Text = "%R < " + param.OverboughtLevel.ToString();
                        st.Price = (highArr != null && index < highArr.Count) ? highArr[index] : double.NaN;
                        st.DrawArrow = true;
                        st.Color = param.DownColor;
                        st.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                    }
                }
                // Null entries are kept so TextArray stays index-aligned with the %R bars.
                TextList.Add(st);
            }
            this.TextLine.TextArray = TextList;
        }
    }
}
