/*
 * Turns Ichimoku line crossings into buy and sell labels on the price chart. IchimokuCloudsSignal
 * runs an IchimokuClouds study on the same StudyCache, then walks its Tenkan-sen, Kijun-sen and
 * Senkou span series bar by bar. A crossing of Tenkan over or under Kijun since the previous bar
 * yields a signal. Where Tenkan sits relative to both spans grades that signal as strong, plain or
 * weak. A second IchimokuClouds instance is registered as a sub-study, and its periods are kept in
 * step with the signal parameters whenever Parameters is reassigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Studies.Properties;
using SelreVel.Utilities;
using SelreVel.Windows.Media;


namespace SelreVel.Studies
{
    [DataContract]
    [Overlay(true)]
    public class IchimokuCloudsSignal : Study
    {
        #region Private Fields

        /// <summary>
        /// This instance is the one Calculate uses to produce the lines. It is separate from the
        /// sub-study created in GenerateSubStudy.
        /// </summary>
        private IchimokuClouds _ich = new IchimokuClouds();
        #endregion

        #region Constructor

        /// <summary>
        /// Parameters is assigned first because GenerateSubStudy casts this.Parameters to read the
        /// periods. If no sub-study exists yet, the Parameters setter copies nothing, so
        /// GenerateSubStudy does the first copy itself.
        /// </summary>
        public IchimokuCloudsSignal()
        {
            Parameters = new IchimokuCloudsSignalParameters();

            DefaultScale = AspenScale.AspenScaleDecimal4;

            Lines.Add(new TextLine(Resources.IchimokuCloudsSignal_Label));

            // new for Expert Advisor suppert.
            GenerateSubStudy();

            IsExpertAdvisor = true;
        }
        /// <summary>
        /// Creates an IchimokuClouds with its own IchimokuParameters holding the current three
        /// periods and links it back to this study as parent. It then becomes the only entry of a
        /// new ListSubStudy, replacing any list already there.
        /// </summary>
        private void GenerateSubStudy()
        {
            IchimokuCloudsSignalParameters isPar = (IchimokuCloudsSignalParameters)this.Parameters;

            IchimokuParameters ichPara = new IchimokuParameters();           
            ichPara.Period1 = isPar.Period1;
            ichPara.Period2 = isPar.Period2;
            ichPara.Period3 = isPar.Period3;

            IchimokuClouds ich = new IchimokuClouds();
            ich.Parameters = ichPara;
            ich.IsSubStudy = true;
            ich.ParentStudy = this;
            ListSubStudy = new List<Study>();
            ListSubStudy.Add(ich);
        }

        #endregion
       
        #region Public Properties

        #region Base On Parameters
        [IgnoreDataMember]
        [Browsable(false)]
        [TypeConverter(typeof(StudyScaleConverter))]
        public override AspenScale Scale 
        {
            get { return base.Scale; }
            set { base.Scale = value; }
        }
        /// <summary>
        /// Besides storing the value, the setter copies Period1 to Period3 into the first
        /// sub-study's parameters so both stay aligned. The value must be an
        /// IchimokuCloudsSignalParameters and the sub-study's parameters an IchimokuParameters,
        /// otherwise the casts throw. Labels and colors are not copied.
        /// </summary>
        public override StudyParameters Parameters
        {
            get
            {
                
                return base.Parameters;
            }
            set
            {
                base.Parameters = value;
                if (ListSubStudy != null && ListSubStudy.Count > 0)
                {
                    IchimokuCloudsSignalParameters isPar = (IchimokuCloudsSignalParameters)value;
                    IchimokuParameters ichPara = (IchimokuParameters)ListSubStudy[0].Parameters;
                    ichPara.Period1 = isPar.Period1;
                    ichPara.Period2 = isPar.Period2;
                    ichPara.Period3 = isPar.Period3;
                }
            }
        }
        #endregion 
        // added for ExpertAdvisor
        [Browsable(false)]
        public override bool IsExpertAdvisor
        {
            // Always true, regardless of what the constructor assigns.
            get { return true; }
        }

        /// <summary>
        /// Rebuilds the instance on demand if the field is null. Data-contract deserialization can
        /// leave it null, since field initializers are skipped on that path.
        /// </summary>
        private IchimokuClouds Ich
        {
            get { if (_ich == null) _ich = new IchimokuClouds(); return _ich; }
        }

        [Browsable(false)]
        public TextLine TextLine { get { return (TextLine)Lines[0]; } }

        #endregion

        #region Methods
        /// <summary>
        /// Builds a list index-aligned with the Tenkan series, one StudyText or null per bar.
        /// Example: on the previous bar Tenkan is 1.10 and Kijun is 1.12. On this bar Tenkan is
        /// 1.13, Kijun 1.12, span A 1.11 and span B 1.09. That is a bullish cross with Tenkan above
        /// both spans, so a StrongUp label is placed at this bar's low.
        /// </summary>
        public override void Calculate(StudyCache cache)
        {
            IchimokuCloudsSignalParameters apar = (IchimokuCloudsSignalParameters)Parameters;

            // get out the lines and use them for the calcs
            Ich.Calculate(cache, apar); // calculate the lines

            // These arrays are read only after Ich.Calculate has filled them for this cache.
            IList<double> tenkan = Ich.TenkanSen.DataArray;
            IList<double> kijun = Ich.KijunSen.DataArray;
            IList<double> spana = Ich.SenkouSpanA.DataArray;
            IList<double> spanb = Ich.SenkouSpanB.DataArray;

            IList<double> high = cache.HighSeries;
            IList<double> low = cache.LowSeries;

            // If any input series is missing, prior labels are cleared and nothing is computed.
            if ( tenkan  == null || kijun  == null || spana == null || spanb == null || high  == null || low == null)
            {
                this.TextLine.TextArray = null;
                return;
            }

            // kijun, spana and spanb are indexed with the same i, so each is expected to be at
            // least as long as tenkan.
            int len = tenkan.Count;

            List<StudyText> arrText = new List<StudyText>(len);
            List<StudyText> arrDebugText = new List<StudyText>(len);
            IList<DateTime> times = cache.TimeSeries;
            IList<double> closes = cache.CloseSeries;
            double tenkan_sen;
            double kijun_sen;

            for (int i = 0; i < len; i++)
            {
                StudyText sText = null;

                // These are the previous-bar values for the crossing test, taken at index i - 1
                // through GetPrevData. On bar 0 that index is -1.
                tenkan_sen = GetPrevData(tenkan, i - 1);
                kijun_sen = GetPrevData(kijun, i - 1);
                
                // A NaN in either previous value, or in the current Tenkan, Kijun or span A value,
                // means no signal for the bar. Span B is not checked here. If it is NaN, every
                // comparison with it is false, so a crossing falls through to the plain Buy or
                // Sell label.
                if (!double.IsNaN(kijun_sen) && !double.IsNaN(tenkan_sen) &&
                    !double.IsNaN(tenkan[i]) && !double.IsNaN(kijun[i]) && !double.IsNaN(spana[i]))
                {
                    // A bullish cross means Tenkan is above Kijun now but was at or below it on
                    // the previous bar. Equal current values trigger nothing, while an equal
                    // previous pair counts as the before-cross state.
                    if(tenkan[i] > kijun[i] && tenkan[i] > kijun[i] && tenkan_sen <= kijun_sen)
                        {

                            
                        // Tenkan above both spans makes the buy strong, and below both makes it
                        // weak. Between the spans, or equal to one, gives the plain Buy label. All
                        // buy labels sit at the bar's low with top alignment.
                        if((tenkan[i] > spana[i] && tenkan[i] > spanb[i]))
                        {
                            sText = new StudyText();
                            sText.Text = apar.StrongUpLabel;
                            sText.Price = (low != null && i < low.Count) ? low[i] : double.NaN;
                            sText.DrawArrow = true;
                            sText.Color = apar.StrongUpColor;
                            sText.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        }
                        else if(tenkan[i] < spana[i] &&tenkan[i] < spanb[i])
                        {
                            sText = new StudyText();
                            sText.Text = apar.WeakUpLabel;
                            sText.Price = (low != null && i < low.Count) ? low[i] : double.NaN;
                            sText.DrawArrow = true;
                            sText.Color = apar.WeakUpColor;
                            sText.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        }
                        else
                        {
                            sText = new StudyText();
                            sText.Text = apar.UpLabel;
                            sText.Price = (low != null && i < low.Count) ? low[i] : double.NaN;
                            sText.DrawArrow = true;
                            sText.Color = apar.UpColor;
                            sText.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        }
                    }
                    else if (tenkan[i] < kijun[i] && tenkan[i] < kijun[i] && tenkan_sen >= kijun_sen)
                            {
                                
                                // Below both spans is a strong sell and above both is a weak sell;
                                // anything else gets the plain Sell label. Sell labels are placed
                                // at the bar's high with bottom alignment.
                                if (tenkan[i] < spana[i] && tenkan[i] < spanb[i])
                                {
                                    sText = new StudyText();
                                    sText.Text = apar.StrongDownLabel;
                                    sText.Price = (high != null && i < high.Count) ? high[i] : double.NaN;
                                    sText.DrawArrow = true;
                                    sText.Color = apar.StrongDownColor;
                                    sText.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                                }
                                else if (tenkan[i] > spana[i] && tenkan[i] > spanb[i])
                                {
                                    sText = new StudyText();
                                    sText.Text = apar.WeakDownLabel;
                                    sText.Price = (high != null && i < high.Count) ? high[i] : double.NaN;
                                    sText.DrawArrow = true;
                                    sText.Color = apar.WeakDownColor;
                                    sText.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                                }
                                else
                                {
                                    sText = new StudyText();
                                    sText.Text = apar.DownLabel;
                                    sText.Price = (high != null && i < high.Count) ? high[i] : double.NaN;
                                    sText.DrawArrow = true;
                                    sText.Color = apar.DownColor;
                                    sText.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;

                                }
                            }
 
                }
                arrText.Add(sText);//add in if we have a signal to display
            }
            TextLine.TextArray = arrText;
        }

        #endregion
    }

    /// <summary>
    /// Defines the periods, labels and colors of the Ichimoku cross signals.
    /// </summary>
    [DataContract]
    public class IchimokuCloudsSignalParameters : IchimokuParameters
    {
        #region Private Fields

        /// <summary>
        /// Strong and plain signals share the same default colors, while weak signals get their own
        /// defaults.
        /// </summary>
        private ThemeColor _downColor = ThemeColors.Red;
        private ThemeColor _upColor = ThemeColors.Green; 
        private string _downLabel = "Sell";
        private string _upLabel = "Buy";
        private ThemeColor _strongdownColor = ThemeColors.Red;
        private ThemeColor _strongupColor = ThemeColors.Green;
        private string _strongDownLabel = "Strong Sell";
        private string _strongUpLabel = "Strong Buy";
        private ThemeColor _weakdownColor = ThemeColors.DimGray;
        private ThemeColor _weakupColor = ThemeColors.LightGreen;
        private string _weakDownLabel = "Weak Sell";
        private string _weakUpLabel = "Weak Buy";

        #endregion
        /// <summary>
        /// Stays serialized but is hidden from the property grid.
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

        #region Public Properties
        #region TextColor
        [DataMember]
        public ThemeColor DownColor
        {
            get { return this._downColor; }
            set { this._downColor = value; }
        }
        [DataMember]
        public ThemeColor UpColor
        {
            get { return this._upColor; }
            set { this._upColor = value; }
        }
        /// <summary>
        /// Hex-string forms of the colors are serialized next to them. Setting one converts it with
        /// ToThemeColor and overwrites the matching ThemeColor.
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
  
        /// <summary>
        /// The plain labels are used when a crossing has Tenkan between the two spans or equal to
        /// one of them.
        /// </summary>
        [DataMember]
        public string DownLabel
        {
            get { return _downLabel; }
            set { _downLabel =  value; }
        }
        [DataMember]
        public string UpLabel
        {
            get { return _upLabel; }
            set { _upLabel = value; }
        }

        [DataMember]
        public ThemeColor StrongDownColor
        {
            get { return this._strongdownColor; }
            set { this._strongdownColor = value; }
        }
        [DataMember]
        public ThemeColor StrongUpColor
        {
            get { return this._strongupColor; }
            set { this._strongupColor = value; }
        }
        /// <summary>
        /// Same string-and-color pairing as the plain colors, for the strong signals.
        /// </summary>
        [DataMember]
        public string StrongDownColorStr
        {
            get { return StrongDownColor.ToHexColor(); }
            set { StrongDownColor = value.ToThemeColor(); }
        }
        [DataMember]
        public string StrongUpColorStr
        {
            get { return StrongUpColor.ToHexColor(); }
            set { StrongUpColor = value.ToThemeColor(); }
        }

        /// <summary>
        /// Strong labels are used when Tenkan lies beyond both spans in the crossing's direction;
        /// weak labels are used when it lies beyond both against it.
        /// </summary>
        [DataMember]
        public string StrongDownLabel
        {
            get { return _strongDownLabel; }
            set { _strongDownLabel = value; }
        }
        [DataMember]
        public string StrongUpLabel
        {
            get { return _strongUpLabel; }
            set { _strongUpLabel = value; }
        }

        [DataMember]
        public ThemeColor WeakDownColor
        {
            get { return this._weakdownColor; }
            set { this._weakdownColor = value; }
        }
        [DataMember]
        public ThemeColor WeakUpColor
        {
            get { return this._weakupColor; }
            set { this._weakupColor = value; }
        }
        /// <summary>
        /// Same string-and-color pairing, for the weak signals.
        /// </summary>
        [DataMember]
        public string WeakDownColorStr
        {
            get { return WeakDownColor.ToHexColor(); }
            set { WeakDownColor = value.ToThemeColor(); }
        }
        [DataMember]
        public string WeakUpColorStr
        {
            get { return WeakUpColor.ToHexColor(); }
            set { WeakUpColor = value.ToThemeColor(); }
        }

        [DataMember]
        public string WeakDownLabel
        {
            get { return _weakDownLabel; }
            set { _weakDownLabel = value; }
        }
        [DataMember]
        public string WeakUpLabel
        {
            get { return _weakUpLabel; }
            set { _weakUpLabel = value; }
        }

        #endregion

    }
}
