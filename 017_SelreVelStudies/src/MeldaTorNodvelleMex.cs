/*
 * Produces turn labels when two oscillators agree at an extreme. MeldaTorNodvelleMex computes a
 * RelativeStrengthIndex study and a Macd study on the same StudyCache. For each bar it emits an up
 * label when both the RSI line and the MACD line are below their oversold thresholds. It emits a
 * down label when both are above their overbought thresholds. Thresholds, labels and colors come
 * from MeldaTorNodvelleMexParameters, and the output is one StudyText or null per bar on the
 * single TextLine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using System.Windows.Media;
using SWS = System.Windows.Shapes;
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
    public class MeldaTorNodvelleMex : Study
    {

        #region Private Fields
        /// <summary>
        /// Private helper studies whose results feed Calculate; they are not added to ListSubStudy
        /// here.
        /// </summary>
        private RelativeStrengthIndex _rsi = new RelativeStrengthIndex();
        private Macd _macd = new Macd();

        #endregion

        #region Constructor

        /// <summary>
        /// The MACD helper's periods are set to 12, 26 and 9 here. These values live on the helper,
        /// not in this study's parameters.
        /// </summary>
        public MeldaTorNodvelleMex()
        {
            Parameters = new MeldaTorNodvelleMexParameters();

            MacdParameters xpar = (MacdParameters)MACD.Parameters;
            xpar.Period1 = 12;
            xpar.Period2 = 26;
            xpar.SignalPeriod = 9;

            DefaultScale = AspenScale.AspenScaleDecimal4;

            Lines.Add(new TextLine(Resources.MeldaTorNodvelleMex_Label));

            IsExpertAdvisor = true;
            
        }

        #endregion

        #region Public Properties

        [Browsable(false)]
        public override bool IsExpertAdvisor
        {
            get { return true; }
        }

        /// <summary>
        /// These getters rebuild the helpers if their fields are null. Data-contract
        /// deserialization can leave them null because field initializers are skipped there.
        /// </summary>
        private RelativeStrengthIndex Rsi
        {
            get { if (_rsi == null) _rsi = new RelativeStrengthIndex(); return _rsi; }
        }
        private Macd MACD
        {
            get { if (_macd == null) _macd = new Macd(); return _macd; }
        }
        
        [Browsable(false)]
        public TextLine TextLine { get { return (TextLine)Lines[0]; } }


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
        /// Both helpers must be calculated before their lines are read: RSI with its own
        /// parameters, MACD with its configured ones. Example with default thresholds: RSI 25 and
        /// MACD -2.0 give the up label at the bar's low. RSI 75 and MACD 2.5 give the down label at
        /// the bar's high. RSI 25 with MACD -1.0 gives nothing, because both conditions must hold.
        /// </summary>
        public override void Calculate(StudyCache cache)
        {


            RelativeStrengthIndexParameters xpar = (RelativeStrengthIndexParameters)Rsi.Parameters;
            MacdParameters ypar = (MacdParameters)MACD.Parameters;

            IList<double> high = cache.HighSeries;
            IList<double> low = cache.LowSeries;
            IList<double> closes = cache.CloseSeries;

            Rsi.Calculate(cache, xpar);

            MACD.Calculate(cache);

            IList<double> sRSI = Rsi.Line.DataArray;

            IList<double> sMACD = MACD.MacdLine.DataArray;
            IList<DateTime> times = cache.TimeSeries;

            // Missing series clear any previous labels instead of computing.
            if (sRSI == null || sMACD == null|| high  == null || low == null)
            {
                this.TextLine.TextArray = null;
                return;
            }

            // The length comes from the RSI line, and the MACD line is indexed with the same i, so
            // it is expected to be at least as long.
            int len = sRSI.Count;


            List<StudyText> arrText = new List<StudyText>(len);
            MeldaTorNodvelleMexParameters aidTNpar = (MeldaTorNodvelleMexParameters)this.Parameters;

            for (int i = 0; i < len; i++)
            {
                StudyText sText = null;
                // A NaN in either oscillator leaves the bar's slot null.
                if (!double.IsNaN(sRSI[i]) && !double.IsNaN(sMACD[i]))
                {
                    // The comparisons are strict, so a value exactly at a threshold produces no
                    // label. The up test runs first, so if thresholds are set so a bar meets both
                    // tests, only the up label is shown.
                    if (sRSI[i] < aidTNpar.RSIOverSold && sMACD[i] < aidTNpar.MACDOverSold)
                    {

                        sText = new StudyText();
                        sText.Text = aidTNpar.UpLabel;
                        sText.Price = (low != null && i < low.Count) ? low[i] : double.NaN;
                        sText.DrawArrow = true;
                        sText.Color = aidTNpar.UpColor;
                        sText.VerticalAlignment = System.Windows.VerticalAlignment.Top;

                    }
                    else if (sRSI[i] > aidTNpar.RSIOverBought && sMACD[i] > aidTNpar.MACDOverBought)
                    {
                        sText = new StudyText();
                        sText.Text = aidTNpar.DownLabel;
                        sText.Price = (high != null && i < high.Count) ? high[i] : double.NaN;
                        sText.DrawArrow = true;
                        sText.Color = aidTNpar.DownColor;
                        sText.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                    }
                }
                arrText.Add(sText);
            }
            TextLine.TextArray = arrText;
        }
        /// <summary>
        /// Falls back to the base text when no Name is set.
        /// </summary>
        public override string ToString()
        {
            if (this.Name != null) 
                return this.Name;

            return base.ToString();
        }
        #endregion
    }

    /// <summary>
    /// Defines the RSI and MACD thresholds, labels and colors of the signals.
    /// </summary>
    [DataContract]
    public class MeldaTorNodvelleMexParameters : StudyParameters
    {

        #region Private Fields
        private string downLabel = "ITD";
        private string upLabel = "ITU";
        private int mAVPeriod = 9;
        private MovingAverageType averageType;
        private double  rsiOverBought = 73.3d;
        private double rsiOverSold = 26.6d;
        private double macdOverBought = 2;
        private double macdOverSold = -1.7d;

        private ThemeColor downColor = ThemeColors.DimGray;
        private ThemeColor upColor = ThemeColors.Green;
        #endregion

        #region Public Properties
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

  
        /// <summary>
        /// Thresholds are not range-checked. The RSI pair is compared with the RSI line and the
        /// MACD pair with the MACD line.
        /// </summary>
        [DataMember]
        public double RSIOverBought  {
            get { return this.rsiOverBought; }
            set { this.rsiOverBought = value; }
        }
        [DataMember]
        public double RSIOverSold {
            get { return this.rsiOverSold; }
            set { this.rsiOverSold = value; }
        }

        [DataMember]
        public double MACDOverBought {
            get { return this.macdOverBought; }
            set { this.macdOverBought = value; }
        }
        [DataMember]
        public double MACDOverSold {
            get { return this.macdOverSold; }
            set { this.macdOverSold = value; }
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
        /// Hex-string forms of the colors are serialized alongside them. Setting one converts it
        /// with ToThemeColor and overwrites the matching ThemeColor.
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
  
        [DataMember]
        public string DownLabel
        {
            get { return downLabel; }
            set { downLabel =  value; }
        }
        [DataMember]
        public string UpLabel
        {
            get { return upLabel; }
            set { upLabel = value; }
        }
        /// <summary>
        /// Returns an empty string rather than the base text.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion
        public override string GetParamValueLabel()
        {
            return "";
        }
        /// <summary>
        /// Runs before data-contract deserialization fills the members. Field initializers are
        /// skipped on that path, so this restores the default thresholds. They persist for any
        /// threshold missing from the stored data and are overwritten by any that is present.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializingThresholds(StreamingContext context)
        {
            rsiOverBought = 73.3d;
            rsiOverSold = 26.6d;
            macdOverBought = 2;
            macdOverSold = -1.7d;
        }
    }
}
