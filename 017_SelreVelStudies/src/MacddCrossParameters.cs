namespace SelreVel.Studies
{
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using SelreVel.Core.API.Util;
    using SelreVel.Utilities;
    using SelreVel.Windows.Media;

    /// <summary>
    /// MACDD-Cross parameters. Uses the MACDD parameters.
    /// </summary>
    [DataContract]
    [LocalizationResourceType(typeof(MacddCross))]
    public class MacddCrossParameters : MacddParameters
    {
        /// <summary>
        /// Both labels default to the same text, "MACDD". Arrow direction and color are what tell
        /// up markers from down markers.
        /// </summary>
        private ThemeColor downColor = ThemeColor.StudyText_Sell;
        private ThemeColor upColor = ThemeColor.MACDD_Short_Macd;
        private HorizontalLineComparer upTrendZeroLine;
        private HorizontalLineComparer downTrendZeroLine;
        private string shortLabel = "MACDD";
        private string longLabel = "MACDD";

        /// <summary>
        /// Gets or sets a value indicating whether calculations should fills price gaps.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public override bool GapFill
        {
            get { return base.GapFill; }
            set { base.GapFill = value; }
        }

        /// <summary>
        /// Gets or sets the down color.
        /// </summary>
        [DataMember]
        public ThemeColor DownColor
        {
            get { return this.downColor; }
            set { this.downColor = value; }
        }

        /// <summary>
        /// Gets or sets the up color.
        /// </summary>
        [DataMember]
        public ThemeColor UpColor
        {
            get { return this.upColor; }
            set { this.upColor = value; }
        }

        /// <summary>
        /// Gets or sets the down color as a string.
        /// </summary>
        [DataMember]
        public string DownColorStr
        {
            // These string forms carry the same values as DownColor and UpColor; setting either
            // one overwrites the corresponding ThemeColor.
            get { return this.DownColor.ToHexColor(); }
            set { this.DownColor = value.ToThemeColor(); }
        }

        /// <summary>
        /// Gets or sets the Up color as a string.
        /// </summary>
        [DataMember]
        public string UpColorStr
        {
            get { return this.UpColor.ToHexColor(); }
            set { this.UpColor = value.ToThemeColor(); }
        }

        /// <summary>
        /// Gets or sets the Down Label.
        /// </summary>
        [DataMember]
        public string DownLabel
        {
            // DownLabel is stored in the field named shortLabel, and UpLabel in longLabel.
            get { return this.shortLabel; }
            set { this.shortLabel = value; }
        }

        /// <summary>
        /// Gets or sets the Up Label.
        /// </summary>
        [DataMember]
        public string UpLabel
        {
            get { return this.longLabel; }
            set { this.longLabel = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether upTrend is tested against zero line.
        /// </summary>
        [DataMember]
        public HorizontalLineComparer UpTrendZeroLine
        {
            get { return this.upTrendZeroLine; }
            set { this.upTrendZeroLine = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether downTrend is tested against zero line.
        /// </summary>
        [DataMember]
        public HorizontalLineComparer DownTrendZeroLine
        {
            get { return this.downTrendZeroLine; }
            set { this.downTrendZeroLine = value; }
        }
    }
}
