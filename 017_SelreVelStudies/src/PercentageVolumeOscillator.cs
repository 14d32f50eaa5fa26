using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

using SelreVel.Core.API.Price;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;

using WpfDashStyles = System.Windows.Media.DashStyles;

using Res = SelreVel.Studies.Properties.Resources;

namespace SelreVel.Studies
{
	/// <seealso cref="PercentageVolumeOscillatorParameters"/>
	[DataContract]
	public class PercentageVolumeOscillator : Study
	{
		///<summary> Constructor. </summary>
		public PercentageVolumeOscillator()
		{
			Parameters = new PercentageVolumeOscillatorParameters();
			DefaultScale = AspenScale.AspenScaleDecimal2;
			Lines.AddRange(new StudyLine[]{
											 new StudyLine(Res.Pvo, 1, ThemeColor.Accent16, PlotType.Line),
											 new HorizontalLine(Res.Zero, 0, ThemeColor.Accent11, WpfDashStyles.Dash),
							              });
		}
		
		/// <summary> Calculates Percentage Volume Oscillator. </summary>
		public override void Calculate(StudyCache cache)
		{
			// Always computed from volume; there is no price parameter to choose another series.
			IList<double> input = cache.VolumeSeries;

			// Setup data array
			if (input == null)
			{
				Line.DataArray = null;
				return;
			}
			
			PercentageVolumeOscillatorParameters parms = (PercentageVolumeOscillatorParameters) Parameters;

			// The same combined delay is passed to both averages, so they start from the same bar.
			int delay = parms.Delay;

			IList<double> ma1 = MovingAverage.CalculateMovingAverage(input, parms.AverageType1, parms.Period1, delay, parms.GapFill);
			IList<double> ma2 = MovingAverage.CalculateMovingAverage(input, parms.AverageType2, parms.Period2, delay, parms.GapFill);
			
			// Each bar uses only the overlap of the two average lists.
			int len = Math.Min(ma1.Count, ma2.Count);
			List<double> pvo = new List<double>(len);
			
			for (int i = 0; i < len; i++)
			{
				double dMA1 = ma1[i];
				double dMA2 = ma2[i];
	
				// A zero slow average would mean dividing by zero, so those bars become NaN.
				if (!double.IsNaN(dMA1) && !double.IsNaN(dMA2) && dMA2 != 0)
				{	// Copy on success
					// Example: averages of 110 and 100 give ((110 - 100) / 100) * 100 = 10,
					// meaning volume is running 10% above the slow average.
					pvo.Add(((dMA1 - dMA2) / dMA2) * 100);
				}
				else
				{
					pvo.Add(double.NaN);
				}
			}
			Line.DataArray = pvo;
		} // End Calculate
	} // End PercentageVolumeOscillator

	/// <summary> PercentageVolumeOscillatorParameters</summary>
	[DataContract]
	public class PercentageVolumeOscillatorParameters : StudyParameters
	{
		private MovingAverageType averageType1  = MovingAverageType.Exponential;
		private MovingAverageType averageType2  = MovingAverageType.Exponential;
		/// <summary>
		/// Defaults compare a 14-bar exponential volume average with a 28-bar one.
		/// </summary>
		private double period1 = 14;
		private double period2 = 28;

		// <summary> Determines how the first of the MA's should be calculated </summary>
		[DataMember]
		public MovingAverageType AverageType1
		{
			get {return averageType1;}
			set {averageType1 = value;}
		}

		// <summary> Determines how the second of the MA's should be calculated
		[DataMember]
		public MovingAverageType AverageType2
		{
			get {return averageType2;}
			set {averageType2 = value;}
		}

		///<summary> Number of bars to use for ma line 1 calculation. </summary>
		[DataMember]
		public double Period1
		{
			get {return period1;}
			set
			{
				period1 = value;
			}
		}

		///<summary> Number of bars that use for ma line 2 calculation. </summary>
		[DataMember]
		public double Period2
		{
			get {return period2;}
			set
			{
				period2 = value;
			}
		}

		/// <summary> Specifies start point for this indicator. </summary>
		public override int Delay
		{
			get {return Math.Max(MovingAverage.CalculateDelay(averageType1, period1), MovingAverage.CalculateDelay(averageType2, period2));}
		}

		/// <summary> Gets a string representation of the parameters. </summary>
		public override string GetParamValueLabel()
		{
			// Parameters never appear in this study's label.
			return "";
		}
	} // End PercentageVolumeOscillatorParameters
}
