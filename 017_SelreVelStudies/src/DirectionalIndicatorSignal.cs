/*
 * Marks crossovers of the positive and negative directional indicators as text arrows on the price
 * chart, optionally only while ADX lies inside a configured band. Calculate computes both DI lines
 * through a private DirectionalMovementIndex and computes ADX only when the range check is on. It
 * produces one StudyText slot per bar. An AdxAndDirectionalIndicator sub-study is attached for its
 * own panel, and the Parameters setter keeps that sub-study's average type and period equal to
 * this study's. Alongside sit the parameter class and two studies that each expose a single DI
 * line.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Runtime.Serialization;
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using SelreVel.Utilities;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    [DataContract()]
    [Overlay(true)]
    public class DirectionalIndicatorSignal : Study
    {
        [Browsable(false)]
        [IgnoreDataMember]
        [TypeConverter(typeof(StudyScaleConverter))]
        public override AspenScale Scale { get => base.Scale; set => base.Scale = value; }
        /// <summary>
        /// The base value is assigned first. The copy to the sub-study is skipped while
        /// ListSubStudy is still unset, as during the constructor, where GenerateSubStudy copies
        /// the same two values itself. The casts throw InvalidCastException for any other parameter
        /// type.
        /// </summary>
        public override StudyParameters Parameters 
        {
            get => base.Parameters;
            set
            {
                base.Parameters = value;

                if (ListSubStudy != null && ListSubStudy.Count > 0)
                {
                    DirectionalIndicatorSignalParameters param = (DirectionalIndicatorSignalParameters) value;
                    DirectionalMovementParameters sparam = (DirectionalMovementParameters)ListSubStudy[0].Parameters;

                    sparam.AverageType = param.AverageType;
                    sparam.Period = param.Period;
                }
            }
        }

        [Browsable(false)]
        public override bool IsExpertAdvisor { get { return true; } }

        private DirectionalMovementIndex _di = new DirectionalMovementIndex();
        private AverageDirectionalMovementIndex _adx = new AverageDirectionalMovementIndex();

        /// <summary>
        /// Parameters must be set before GenerateSubStudy, which reads them to configure the
        /// sub-study.
        /// </summary>
        public DirectionalIndicatorSignal()
        {
            Parameters = new DirectionalIndicatorSignalParameters();
            DefaultScale = AspenScale.AspenScaleDecimal4;
            Lines.Add(new TextLine(Resources.DirectionalIndicatorSignal_Label));
            GenerateSubStudy();

            IsExpertAdvisor = true;
        }

        /// <summary>
        /// Builds the DI/ADX sub-study and marks it as a sub-panel owned by this study. It then
        /// replaces any existing sub-study list with one that holds only this sub-study.
        /// </summary>
        private void GenerateSubStudy()
        {
            AdxAndDirectionalIndicator di = new AdxAndDirectionalIndicator();
            DirectionalIndicatorSignalParameters param = (DirectionalIndicatorSignalParameters)Parameters;
            DirectionalMovementParameters diparam = (DirectionalMovementParameters)di.Parameters;

            diparam.AverageType = param.AverageType;
            diparam.Period = param.Period;

            di.IsSubStudy = true;
            di.IsSubPanel = true;

            di.ParentStudy = this;
            ListSubStudy = new List<Study>();
            ListSubStudy.Add(di);
        }

        private DirectionalMovementIndex DI
        {
            get
            {
                if (_di == null)
                {
                    _di = new DirectionalMovementIndex();
                }

                return _di;
            }
        }

        private AverageDirectionalMovementIndex ADX
        {
            get
            {
                return _adx;
            }
        }

        [Browsable(false)]
        public TextLine TextLine
        {
            get { return (TextLine)Lines[0]; }
        }

        /// <summary>
        /// DI is recalculated on every call with this study's parameters. ADX is configured and
        /// calculated only when CheckADXRange is set, so adx stays null otherwise and is read only
        /// behind that same flag.
        /// </summary>
        public override void Calculate(StudyCache cache)
        {
            DirectionalIndicatorSignalParameters parameters = (DirectionalIndicatorSignalParameters)Parameters;
            IList<double> highSeries = cache.HighSeries;
            IList<double> lowSeries = cache.LowSeries;

            DI.Calculate(cache, parameters);

            IList<double> plusDI = DI.Positive.DataArray;
            IList<double> minusDI = DI.Negative.DataArray;
            IList<double> adx = null;

            if (parameters.CheckADXRange)
            {
                DirectionalMovementParameters adxparam = (DirectionalMovementParameters)ADX.Parameters;
                adxparam.AverageType = parameters.AverageType;
                adxparam.Period = parameters.Period;
                ADX.Calculate(cache);
                adx = ADX.Line.DataArray;
            }

            IList<DateTime> timeSeries = cache.TimeSeries;
            IList<double> closePrices = cache.CloseSeries;

            // Without DI values or price series there is nothing to place, so the markers are
            // cleared rather than left over from an earlier run.
            if (plusDI == null || minusDI == null ||
                highSeries == null || lowSeries == null)
            {
                TextLine.TextArray = null;
                return;
            }

            int count = plusDI.Count;

            // When plus DI crosses minus DI upward (and ADX is within range if checked), then enter a long entry signal
            // When plus DI crosses minus DI downward (and ADX is within range if checked), then enter a short entry signal

            List<StudyText> textList = new List<StudyText>(count);
            // Produces one entry per DI value, null where no cross occurs, so the list aligns with
            // the bars. A cross needs non-NaN current and previous values for both lines; the
            // previous pair comes from GetPrevData.
            for (int i = 0; i < count; i++)
            {
                StudyText text = null;
                double prevPlusDI = GetPrevData(plusDI, i - 1);
                double prevMinusDI = GetPrevData(minusDI, i - 1);

                if(!double.IsNaN(prevPlusDI) && !double.IsNaN(prevMinusDI) &&
                    !double.IsNaN(minusDI[i]) && !double.IsNaN(plusDI[i]))
                { 
                    // An upward cross means +DI is now above -DI after being at or below it. With
                    // previous values 18 and 20 and current values 22 and 19, this fires. With the
                    // range check on, an ADX of 25 passes the default band of 20 to 50, while
                    // exactly 20 or 50 is rejected because both bounds are strict.
                    if (plusDI[i] > minusDI[i] && prevPlusDI <= prevMinusDI)
                    {
                        if (!parameters.CheckADXRange || 
                            (adx[i] > parameters.UpTrendMin && 
                             adx[i] < parameters.UpTrendMax))
                        {
                            // Up markers sit at the bar's low aligned to the top, and down markers
                            // at the bar's high aligned to the bottom. A bar beyond the end of the
                            // price series gets NaN as its price.
                            text = new StudyText();
                            text.Text = parameters.UpLabel;
                            text.Price = (lowSeries != null && i < lowSeries.Count) ? lowSeries[i] : double.NaN;
                            text.DrawArrow = true;
                            text.Color = parameters.UpColor;
                            text.VerticalAlignment = VerticalAlignment.Top;
                        }
                    }
                    else if (plusDI[i] < minusDI[i] && prevPlusDI >= prevMinusDI)
                    {
                        if (!parameters.CheckADXRange ||
                            (adx[i] > parameters.DownTrendMin &&
                             adx[i] < parameters.DownTrendMax))
                        {
                            text = new StudyText();
                            text.Text = parameters.DownLabel;
                            text.Price = (highSeries != null && i < highSeries.Count) ? highSeries[i] : double.NaN;
                            text.DrawArrow = true;
                            text.Color = parameters.DownColor;
                            text.VerticalAlignment = VerticalAlignment.Bottom;
                        }
                    }
                }

                textList.Add(text);
            }

            TextLine.TextArray = textList;
        }

    }

    [DataContract()]
    public class DirectionalIndicatorSignalParameters : DirectionalMovementParameters
    {
        /// <summary>
        /// Defaults: both labels are DI, the ADX check is off, and each direction uses a band of 20
        /// to 50.
        /// </summary>
        private ThemeColor downColor = ThemeColor.StudyDownRedColor;
        private ThemeColor upColor = ThemeColor.StudyUpBlueColor;
        private string downLabel = "DI";
        private string upLabel = "DI";

        private bool checkADXRange = false;

        private double upTrendMin = 20;
        private double upTrendMax = 50;
        private double downTrendMin = 20;
        private double downTrendMax = 50;

        /// <summary>
        /// Hidden from the property grid but still serialized.
        /// </summary>
        [Browsable(false)]
        [DataMember()]
        public override bool GapFill
        {
            get => base.GapFill;
            set => base.GapFill = value;
        }

        [DataMember()]
        public ThemeColor DownColor { get => downColor; set => downColor = value; }

        [DataMember()]
        public ThemeColor UpColor { get => upColor; set => upColor = value; }

        /// <summary>
        /// String forms of the colors built with ToHexColor and ToThemeColor, serialized along with
        /// the ThemeColor properties.
        /// </summary>
        [DataMember()]
        public string DownColorStr
        {
            get => DownColor.ToHexColor();
            set => DownColor = value.ToThemeColor();
        }

        [DataMember()]
        public string UpColorStr
        {
            get => UpColor.ToHexColor();
            set => UpColor = value.ToThemeColor();
        }

        [DataMember()]
        public string DownLabel { get => downLabel; set => downLabel = value; }

        [DataMember()]
        public string UpLabel { get => upLabel; set => upLabel = value; }

        //ADX range criteria 
        [DataMember()]
        public bool CheckADXRange { get => checkADXRange; set => checkADXRange = value; }

        [DataMember()]
        public double UpTrendMin { get => upTrendMin; set => upTrendMin = value; }
        [DataMember()]
        public double UpTrendMax { get => upTrendMax; set => upTrendMax = value; }
        [DataMember()]
        public double DownTrendMin { get => downTrendMin; set => downTrendMin = value; }
        [DataMember()]
        public double DownTrendMax { get => downTrendMax; set => downTrendMax = value; }

    }

    /// <summary>
    /// Exposes only the +DI line of a DirectionalMovementIndex as its own study.
    /// </summary>
    [DataContract()]
    public class DirectionalMovementPositiveIndex : Study
    {
        private DirectionalMovementIndex _di;
        public DirectionalMovementPositiveIndex()
        {
            Parameters = new DirectionalMovementParameters();

            DefaultScale = AspenScale.AspenScaleDecimal2;

            _di = new DirectionalMovementIndex();
            Lines.Add(_di.Positive);
        }

        /// <summary>
        /// _di can be null when the object was created without running its constructor, as
        /// DataContract deserialization does, so it is rebuilt here. The inner index shares this
        /// study's Parameters. The DataArray is copied into Lines[0] because that line need not be
        /// the rebuilt index's Positive line.
        /// </summary>
        public override void Calculate(StudyCache cache)
        {
            if (_di == null)
            {
                _di = new DirectionalMovementIndex();
            }
            _di.Parameters = Parameters;
            _di.Calculate(cache);
            Lines[0].DataArray = _di.Positive.DataArray;
        }
    }

    /// <summary>
    /// Same as DirectionalMovementPositiveIndex, but for the -DI line.
    /// </summary>
    [DataContract()]
    public class DirectionalMovementNagativeIndex : Study
    {
        private DirectionalMovementIndex _di;
        public DirectionalMovementNagativeIndex()
        {
            Parameters = new DirectionalMovementParameters();

            DefaultScale = AspenScale.AspenScaleDecimal2;

            _di = new DirectionalMovementIndex();
            Lines.Add(_di.Negative);
        }

        public override void Calculate(StudyCache cache)
        {
            if (_di == null)
            {
                _di = new DirectionalMovementIndex();
            }
            _di.Parameters = Parameters;
            _di.Calculate(cache);
            Lines[0].DataArray = _di.Negative.DataArray;
        }
    }

}
