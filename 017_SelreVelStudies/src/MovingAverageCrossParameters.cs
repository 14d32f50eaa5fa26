/*
 * Settings for MovingAverageCross on top of the moving-average oscillator settings: arrow colours
 * and labels. Each colour is also exposed as a hex string that converts through the ThemeColor
 * property.
 */
using System.ComponentModel;
using System.Windows;
using System.Runtime.Serialization;
using SelreVel.Core.API.Util;
using SelreVel.Utilities;

namespace SelreVel.Studies
{
	[DataContract]
	[LocalizationResourceType(typeof(MovingAverageCross))]
	public class MovingAverageCrossParameters : MovingAverageOscillatorParameters
	{
		[DataMember]
		public SelreVel.Windows.Media.ThemeColor DownColor
		{
			get { return downColor; }
			set { downColor = value; }
		}
		private SelreVel.Windows.Media.ThemeColor downColor = SelreVel.Windows.Media.ThemeColor.AspenMediumRed;

		[Bindable(true)]
		[DataMember]
		public SelreVel.Windows.Media.ThemeColor UpColor
		{
			get { return upColor; }
			set { upColor = value; }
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
		/// <summary>
		/// Default labels come from field initializers, which DataContractSerializer does not run.
		/// A deserialized instance therefore gets null for any label missing from the data.
		/// </summary>
		private string downLabel = "MAV";
		
		[DataMember]
		public string UpLabel
		{
			get { return upLabel; }
			set { upLabel = value; }
		}
		private string upLabel = "MAV";
		
		[Browsable(false)]
		[DataMember]
		public override bool GapFill
		{
			get { return base.GapFill; }
			set { base.GapFill = value; }
		}

		/// <summary>
		/// Sets only the periods and averaging types; prices and the other oscillator settings keep
		/// whatever the base class gives them.
		/// </summary>
		public MovingAverageCrossParameters(int period1, int period2, MovingAverageType averageType1,
			MovingAverageType averageType2)
		{
			Period1 = period1;
			Period2 = period2;
			AverageType1 = averageType1;
			AverageType2 = averageType2;
		}
	}
}
