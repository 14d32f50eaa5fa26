/*
 * Settings for PriceCross: arrow colours and labels, the price series, and the moving-average type
 * and period. It also has hidden volume averaging settings that only feed Delay. Colours are
 * serialized both as ThemeColor and as hex strings converted through the ThemeColor properties.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Runtime.Serialization;
using SelreVel.Utilities;

namespace SelreVel.Studies
{
	[DataContract]
	public class PriceCrossParameters : StudyParameters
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
		private string downLabel = "EMA";
		
		[DataMember]
		public string UpLabel
		{
			get { return upLabel; }
			set { upLabel = value; }
		}
		private string upLabel = "EMA";
		
		[DataMember]
		public DataSeries Price
		{
			get { return price; }
			set	{ price = value; }
		}
		/// <summary>
		/// Defaults are a 5-period exponential average of the close; volumeType is left at the
		/// enum's default value.
		/// </summary>
		private MovingAverageType averageType = MovingAverageType.Exponential;
		private double period = 5;
		private double volumePeriod = 5;
		private DataSeries price = DataSeries.Close;

		[DataMember]
		public MovingAverageType AverageType
		{
			get { return averageType; }
			set { averageType = value; }
		}

		[Browsable(false)]
		[DataMember]
		public MovingAverageType VolumeType
		{
			get { return volumeType; }
			set { volumeType = value; }
		}
		private MovingAverageType volumeType;

		[DataMember]
		public double Period
		{
			get { return period; }
			set { period = value; }
		}

		[Browsable(false)]
		[DataMember]
		public double VolumePeriod
		{
			get { return volumePeriod; }
			set { volumePeriod = value; }
		}

		public override int Delay
		{
			// Takes the larger of the delay MovingAverage computes for the price averaging
			// settings and the one it computes for the volume settings.
			get { return Math.Max(MovingAverage.CalculateDelay(averageType, period), MovingAverage.CalculateDelay(volumeType, volumePeriod)); }
		}

		[Browsable(false)]
		[DataMember]
		public override bool GapFill
		{
			get { return base.GapFill; }
			set { base.GapFill = value; }
		}

		public override string GetParamValueLabel()
		{
			// Uses the current culture's number format: a period of 5 gives "5", and 5.5 gives
			// "5.5" or "5,5".
			return Period.ToString();
		}
	}
}
