/*
 * Computes trailing stop points that sit below the highest close while long and above the lowest
 * close while short. Each stop is offset from that close by the average true range times a
 * constant. The static Calculate runs a small state machine over PositionState and flips between
 * long and short when the close crosses the current stop. The instance Calculate feeds it the true
 * range and close series, with settings from VolatilitySystemParameters.
 */
using System;
using System.Runtime.Serialization;

using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using System.Collections.Generic;
using System.Linq;

namespace SelreVel.Studies
{
	/// <summary>
	/// Volatility System - Price points for gauging position trailing stops in an uptrend and downtrend.
	/// </summary>
	[DataContract, Overlay(true)]
	public class VolatilitySystem : Study
    {
		public VolatilitySystem()
		{
			this.Parameters = new VolatilitySystemParameters();
			this.Lines.Add(new StudyLine(SelreVel.Studies.Properties.Resources.Vls, 1.0, ThemeColor.Wave1, PlotType.Dots));
		}

		/// <summary>
		/// Calculate Volatility System values.
		/// </summary>
		public override void Calculate(StudyCache cache)
		{
			VolatilitySystemParameters parameters = (VolatilitySystemParameters)Parameters; 
			this.Line.DataArray = Calculate(cache.TrueRangeSeries, cache.CloseSeries, parameters.Period, parameters.SystemConstant);
		}

		enum PositionState { Long, Short, Null};

		public static System.Collections.Generic.IList<double> Calculate(System.Collections.Generic.IList<double> input, System.Collections.Generic.IList<double> closes, int period, double systemConstant)
		{
			if (input == null || closes == null)
			{
				//No data
				return null;
			}
			// averageTrueRange, highestHigh and lowestLow are all read at the same index i as
			// closes, so the code relies on them being aligned with it.
			IList<double> averageTrueRange = AverageTrueRange.Calculate(input, period);
			IList<double> highestHigh = Function.RMax(closes, period);
			IList<double> lowestLow = Function.RMin(closes, period);

			int len = Math.Min(averageTrueRange.Count, closes.Count);
			List<double> result = new List<double>(len);
			
            double currentValue;
            double tempValue = 0.0;
            double close;
            double closePre = double.NaN;
			PositionState positionState = PositionState.Null;

			// This leading NaN shifts the output by one bar: the value computed from bar i lands
			// at position i + 1, giving len + 1 entries.
			result.Add(double.NaN);
			for (int i = 0; i < len; ++i)
			{
				close = closes[i];
				// An unusable bar adds NaN and leaves both the state and closePre unchanged.
				if (double.IsNaN(close) || double.IsNaN(averageTrueRange[i]))
				{
                    result.Add(double.NaN);
					continue;
				}
				// This is the offset from the extreme close. Example: an average true range of 1.0
				// with constant 2.8 gives 2.8.
				currentValue = averageTrueRange[i] * systemConstant;
				// A usable bar at index 0 yields NaN. From index 1, the state starts Long if the
				// close rose from the last usable close and Short otherwise, which includes the
				// case where closePre is NaN.
				if (positionState == PositionState.Null)
				{
					if (i < 1)
					{
						result.Add(double.NaN);
					}
					else
					{
						if (close > closePre) //Uptrend
						{
							double t = highestHigh[i];
							positionState = PositionState.Long;
							tempValue = t - currentValue;
						}					
						else //Downtrend
						{
							double t = lowestLow[i];
							positionState = PositionState.Short;
							tempValue = t + currentValue;
						}
						result.Add(tempValue);
					}
				}
				else
				{					
					if (positionState == PositionState.Long)
					{
						// Long flips to Short when the close falls below the stop. Example: a
						// highest close of 105 gives a stop of 102.2, and a close of 102 with a
						// lowest close of 98 moves the stop to 100.8.
						if (close < tempValue) //Long reversal
						{
							tempValue = lowestLow[i] + currentValue;							
							positionState = PositionState.Short;
						}
						else //Long, uptrend
						{
							double highest = highestHigh[i];
							double t = highest - currentValue;
							tempValue = t;						
						}
					}
					else 
					{
						// Short flips to Long when the close rises above the stop; otherwise the
						// stop follows the lowest close.
						if (close > tempValue) //Short reveral
						{
							double t = highestHigh[i];
							tempValue = t - currentValue;
							positionState = PositionState.Long;
						}
						else //Short,downtrend
						{
							double t = lowestLow[i];
							tempValue = t + currentValue;
                        }
                    }
                    result.Add(tempValue);                    
				}
				closePre = close;
			}
            return result; 
		}
	}
	
	/// <summary>
	/// Parameters for Volatility System indicator.
	/// </summary>
	[DataContract]
	public class VolatilitySystemParameters : StudyParameters
	{
		private double systemConstant = 2.8;
		private int period = 7;

		[DataMember]
		public int Period
		{
			get { return period; }
			set { period = value; }
		}

		[DataMember]
		public double SystemConstant
		{
			get { return systemConstant; }
			set { systemConstant = value; }
		}

		/// <summary>
		/// Reports period + 1 bars of delay. The defaults are period 7 and constant 2.8.
		/// </summary>
		public override int Delay
		{
			get { return period + 1; }
		}

		public override string GetParamValueLabel()
		{
			return string.Format("{0},{1}", new object[]{Period.ToString(), SystemConstant.ToString()});
		}
	}
}
