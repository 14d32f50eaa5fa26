/*
 * Settings for MacdCross on top of the MACD settings: arrow colours, labels and the zero-line
 * filters applied to up and down crossings. Each colour is serialized both as a ThemeColor and as
 * a hex string. The hex accessors convert through the ThemeColor property, so the two stay in
 * step.
 */
using System.ComponentModel;
using System.Windows;
using System.Runtime.Serialization;
using SelreVel.Windows.Media;
using SelreVel.Utilities;

namespace SelreVel.Studies
{
    [DataContract]
    public class MacdCrossParameters : MacdParameters
    {
        [DataMember]
        public SelreVel.Windows.Media.ThemeColor DownColor
        {
            get { return downColor; }
            set { downColor = value; }
        }
        private SelreVel.Windows.Media.ThemeColor downColor = SelreVel.Windows.Media.ThemeColor.AspenMediumRed;

		[DataMember]
		public SelreVel.Windows.Media.ThemeColor UpColor
		{
			get { return upColor; }
			set	{ upColor = value; }
		}
		private SelreVel.Windows.Media.ThemeColor upColor = SelreVel.Windows.Media.ThemeColor.AspenMediumGreen;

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

		[DataMember]
		public string DownLabel
		{
			get { return downLabel; }
			set { downLabel = value; }
		}
		private string downLabel = "MACD";
		
		[DataMember]
		public string UpLabel
		{
			get { return upLabel; }
			set { upLabel = value; }
		}
		private string upLabel = "MACD";
		
		[DataMember]
		public HorizontalLineComparer UpTrendZeroLine
		{
			get { return upTrendZeroLine; }
			set { upTrendZeroLine = value; }
		}
		/// <summary>
		/// Left at the enum's default value unless set. MacdCross lets crossings through only for
		/// None, Above or Below.
		/// </summary>
		private HorizontalLineComparer upTrendZeroLine;

		[DataMember]
		public HorizontalLineComparer DownTrendZeroLine
		{
			get { return downTrendZeroLine; }
			set { downTrendZeroLine = value; }
		}
		private HorizontalLineComparer downTrendZeroLine;
		
		/// <summary>
		/// Overridden only to hide it from property browsing; it is still serialized.
		/// </summary>
		[Browsable(false)]
		[DataMember]
		public override bool GapFill
		{
			get { return base.GapFill; }
			set { base.GapFill = value; }
		}
    }
}
