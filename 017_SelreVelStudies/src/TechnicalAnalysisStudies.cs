using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Media;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
	#region Average
	/// <summary>
	/// Average is composed of an averaging of values. The actual formula for the calculation is:
	/// Avg = (high + low + close) / 3 
	/// </summary>
	[DataContract]
	[Overlay(true)]
	public class Average : Study
	{
		public Average()
		{
			Lines.Add(new StudyLine(Resources.Avg, 1, ThemeColor.Orange, PlotType.Line));
		}

		/// <summary>
		/// The arguments are passed as high, low and close, so the result is the typical price.
		/// </summary>
		public override void Calculate(StudyCache cache)
		{
			Line.DataArray = CalculateAverage(cache.HighSeries, cache.LowSeries, cache.CloseSeries);
		}

		/// <summary>
		/// This function can calculate the average of one or more arrays provided
		/// </summary>        
		public static IList<double> CalculateAverage(params IList<double>[] inputs)
		{
			if (inputs == null)
			{
				return null;
			}
			int numInputs = inputs.Length;
			int[] inputCounts = new int[numInputs];
			int i, j, count;
			int maxCount = i = 0;
			foreach (IList<double> input in inputs)
			{
				// A null input keeps its count at 0, so it is skipped without an error.
				if (input != null)
				{
					count = input.Count;
					inputCounts[i] = count;
					if (count > maxCount)
					{
						maxCount = count;
					}
				}
				i++;
			}


			List<double> results = new List<double>(maxCount);
			i = 0;
			for (; i < maxCount; i++)
			{
				double v;
				double sum = 0;
				count = 0;
				for (j = 0; j < numInputs; j++)
				{
					if (i < inputCounts[j])
					{
						v = inputs[j][i];
						if (!Double.IsNaN(v))
						{
							sum += v;
							count++;
						}
					}
				}
				if (count > 0)
				{
					results.Add(sum / count);
				}
				else
				{
					results.Add(Double.NaN);
				}
			}
			return results;
		}
	}
	#endregion

	#region Average Directional Movement Index
	/// <summary>
	/// Average Directional Index
	/// </summary>
	[DataContract]
	public class AverageDirectionalMovementIndex : Study
	{
		public AverageDirectionalMovementIndex()
		{
			Parameters = new DirectionalMovementParameters();
			DefaultScale = SelreVel.Core.API.Price.AspenScale.AspenScaleDecimal2;
			Lines.Add(new StudyLine(Resources.Adx, 1, ThemeColor.Orange, PlotType.Line));
		}

		public override void Calculate(StudyCache cache)
		{
			// Stored AdxParameters are swapped for DirectionalMovementParameters built from their
			// DX values, so the cast below succeeds, and the ADX period and average type are not
			// used here.
			if (Parameters is AdxParameters)
			{
				AdxParameters tmp = (AdxParameters)Parameters;
				DirectionalMovementParameters p = new DirectionalMovementParameters();
				p.AverageType = tmp.DXAverageType;
				p.Period = tmp.DXPeriod;
				p.GapFill = tmp.GapFill;
				Parameters = p;
			}

			Line.DataArray = Calculate(cache.HighSeries, cache.LowSeries, cache.CloseSeries, (DirectionalMovementParameters)Parameters);
		}

		/// <summary>
		/// DX is 100 * |+DI - -DI| / (+DI + -DI), e.g. 30 and 10 give 50; it is then smoothed with
		/// the same average type and period used for the DI lines.
		/// </summary>
		public static IList<double> Calculate(IList<double> highs, IList<double> lows, IList<double> closes, DirectionalMovementParameters parms)
		{
			if (highs == null || lows == null || closes == null || parms == null)
			{
				return null;
			}
			List<double> posDirection, negDirection;
			IList<double> results;
			DirectionalMovementIndex.Calculate(highs, lows, closes, parms, out posDirection, out negDirection);

			if (posDirection == null || negDirection == null)
			{
				return null;
			}

			// we know that highs and lows are the same length
			int long_count = Math.Min(posDirection.Count, negDirection.Count);
			List<double> di = new List<double>(long_count);

			for (int i = 0; i < long_count; i++)
			{
				double adi;

				double pv = posDirection[i];
				double nv = negDirection[i];
				if (!Double.IsNaN(pv) && !Double.IsNaN(nv))
				{
					double tv = pv + nv;
					// A zero sum gives NaN instead of a division by zero.
					if (tv == 0)
					{
						adi = Double.NaN;
					}
					else if (pv > nv)
					{
						adi = ((pv - nv) / tv) * 100;
					}
					else
					{
						// we have nv > pv
						adi = ((nv - pv) / tv) * 100;
					}
				}
				else
				{
					adi = Double.NaN;
				}
				di.Add(adi);
			}

			// we use the parameters for both calculations because they have a ton of parameters
			results = MovingAverage.CalculateMovingAverage(di, parms.AverageType, parms.Period, parms.GapFill);
			return results;
		}


	}

	[DataContract]
	public class AdxParameters : StudyParameters
	{
		private double adxPeriod = 14;
		private double dxPeriod = 14;
		private MovingAverageType adxAverageType = MovingAverageType.Modified;
		private MovingAverageType dxAverageType = MovingAverageType.Modified;

		public AdxParameters()
		{
			// do nothing.
		}

		public AdxParameters(MovingAverageType averageType, double dxPeriod, double adxPeriod)
		{
			this.adxPeriod = adxPeriod;
			this.dxPeriod = dxPeriod;
			adxAverageType = averageType;
			dxAverageType = averageType;
		}

		[DataMember]
		public double DXPeriod
		{
			get
			{
				return dxPeriod;
			}
			set
			{
				dxPeriod = value;
			}
		}

		[DataMember]
		public MovingAverageType DXAverageType
		{
			get
			{
				return dxAverageType;
			}
			set
			{
				dxAverageType = value;
			}
		}

		[DataMember]
		public double AdxPeriod
		{
			get
			{
				return adxPeriod;
			}
			set
			{
				adxPeriod = value;
			}
		}

		[DataMember]
		public MovingAverageType AdxAverageType
		{
			get
			{
				return adxAverageType;
			}
			set
			{
				adxAverageType = value;
			}
		}

		public override int Delay
		{
			get
			{
				return MovingAverage.CalculateDelay(dxAverageType, dxPeriod) + MovingAverage.CalculateDelay(adxAverageType, adxPeriod);
			}
		}
		public override string GetParamValueLabel()
		{
			return this.AdxPeriod.ToString();
		}
	}
	#endregion

	#region Average Directional Movement Rating
	/// <summary>
	/// ADXR = (Current ADX + ADX 'x' periods ago) / 2
	/// We make an new dataarray that is the above. We then do an element weighted add
	/// of the periods ago formula. 
	/// </summary>
	[DataContract]
	public class AverageDirectionalMovementRating : Study
	{
		public AverageDirectionalMovementRating()
		{
			Parameters = new DirectionalMovementParameters(MovingAverageType.Modified, 14);
			DefaultScale = SelreVel.Core.API.Price.AspenScale.AspenScaleDecimal2;
			Lines.Add(new StudyLine(Resources.Adxr, 1, ThemeColor.Orange, PlotType.Line));
		}

		public override void Calculate(StudyCache cache)
		{
			// Stored AdxrParameters are swapped the same way, so AdxrPeriod is not used and the
			// look-back comes from parms.Period.
			if (Parameters is AdxrParameters)
			{
				AdxrParameters tmp = (AdxrParameters)Parameters;
				DirectionalMovementParameters p = new DirectionalMovementParameters();
				p.AverageType = tmp.DXAverageType;
				p.Period = tmp.DXPeriod;
				p.GapFill = tmp.GapFill;
				Parameters = p;
			}

			Line.DataArray = Calculate(cache.HighSeries, cache.LowSeries, cache.CloseSeries, (DirectionalMovementParameters)Parameters);
		}

		/// <summary>
		/// Unlike the ADX method, parms is not null-checked here and is read for the shift.
		/// </summary>
		public static IList<double> Calculate(IList<double> highs, IList<double> lows, IList<double> closes, DirectionalMovementParameters parms)
		{
			if (highs == null || lows == null || closes == null)
			{
				return null;
			}

			int shift, i;
			double current;
			double shiftV;
			IList<double> adx;
			adx = AverageDirectionalMovementIndex.Calculate(highs, lows, closes, parms);
			shift = Convert.ToInt32(parms.Period);
			if (adx == null)
			{
				return null;
			}

			// recall that highs and low are the same length
			// Get the common starting length
			int long_count = MathEx.Min(highs.Count, lows.Count, closes.Count);
			List<double> results = new List<double>(long_count);
			for (i = 0; i < long_count; i++)
			{
				double val;
				current = adx[i];
				shiftV = Double.NaN;
				// Leading points are NaN until shift bars have passed.
				if (Double.IsNaN(current) || i < shift)
				{
					results.Add(Double.NaN);
					continue;
				}
				// loop down until we find a non NaN
				int shiftIndex = i - shift + 1;
				do
				{
					shiftV = adx[shiftIndex];
					shiftIndex--;
				} while (shiftIndex >= 0 && Double.IsNaN(shiftV));

				val = (current + shiftV) / 2.0;
				if (Double.IsNaN(val) || Double.IsInfinity(val))
				{
					results.Add(Double.NaN);
				}
				else
				{
					results.Add(val);
				}
			}
			return results;
		}
	}


	[DataContract]
	public class AdxrParameters : AdxParameters
	{
		private int adxrPeriod = 14;

		public AdxrParameters()
		{
		}

		public AdxrParameters(MovingAverageType averageType, double dxPeriod, double adxPeriod, int adxrPeriod)
			: base(averageType, dxPeriod, adxPeriod)
		{
			this.adxrPeriod = adxrPeriod;
		}

		[DataMember]
		public virtual int AdxrPeriod
		{
			get
			{
				return adxrPeriod;
			}
			set
			{
				adxrPeriod = value;
			}
		}

		public override int Delay
		{
			get
			{
				return base.Delay + adxrPeriod;
			}
		}
	}
	#endregion

	#region Average True Range

	/// <summary>
	/// Formula for calulations.
	/// % where 'x' is the period and (i - 1) is the previous ATR value
	/// RANGE = MAX((HIGH - LOW), (HIGH - PREV CLOSE), (PREV CLOSE - LOW)
	/// ATR = RANGE / x (if no previous ATR exists)
	/// ATR = ((i - 1) ATR * (x-1 days) + RANGE / x (if previous ATR does exist)
	/// </summary>
	[DataContract]
	public class AverageTrueRange : Study
	{
		public AverageTrueRange()
		{
			Parameters = new PeriodParameters(14);
			DefaultScale = SelreVel.Core.API.Price.AspenScale.AspenScaleDecimal3;
			Lines.Add(new StudyLine(Resources.Atr, 1, ThemeColor.Orange, PlotType.Line));
		}

		public override void Calculate(StudyCache cache)
		{
			Line.DataArray = Calculate(cache.TrueRangeSeries, ((PeriodParameters)Parameters).Period);
		}

		/// <summary>
		/// Wilder-style smoothing: the first output appears period - 1 points after the first real
		/// value; before that, real values are summed and each NaN pushes the start back one point.
		/// </summary>
		public static IList<double> Calculate(IList<double> input, int period)
		{
			if (input == null)
			{
				return null;
			}

			int i;
			int count = input.Count;
			List<double> results = new List<double>(count);
			double prev = 0;
			double running = 0;
			double atrVal = Double.NaN;
			bool first = true;
			int start = 0;
			// we need to create our elements. They will go F, R, R, then the SMA
			bool initSkip = true;
			for (i = 0; i < count; i++)
			{
				// if we're still skipping this calculation but have more NaNs we need to insert those and continue;
				if (Double.IsNaN(input[i]) && initSkip)
				{
					atrVal = Double.NaN;
					results.Add(atrVal);
					continue;
				}

				// this is the first non-NaN value
				if (initSkip)
				{
					// The first real value counts toward the seed, so the seed sum spans period
					// points ending at start.
					start = (i + (period - 1));
					initSkip = false;
				}
				if (i >= start)
				{
					// The seed result is the plain mean of the summed values; each later value is
					// (prev * (period - 1) + TR) / period.
					if (first)
					{
						if (Double.IsNaN(input[i]))
						{
							start++;
							atrVal = Double.NaN;
							results.Add(atrVal);
							continue;
						}
						first = false;
						running += input[i];
					}
					else
					{
						// A NaN after seeding yields NaN but leaves prev unchanged, so smoothing
						// picks up again from the last real value.
						if (Double.IsNaN(input[i]))
						{
							atrVal = Double.NaN;
							results.Add(atrVal);
							continue;
						}
						running = ((prev * (period - 1)) + input[i]);
					}
					prev = (running / period);
					atrVal = running / period;
					if (Double.IsInfinity(atrVal))
					{
						atrVal = Double.NaN;
					}
					results.Add(atrVal);
				}
				else
				{
					if (Double.IsNaN(input[i]))
					{
						start++;
						atrVal = Double.NaN;
						results.Add(atrVal);
					}
					else
					{
						running += input[i];
						atrVal = Double.NaN;
						results.Add(atrVal);
					}

				}
			}
			return results;
		}
	}
	#endregion

	#region Balance of Market Power
	/// <summary>
	/// BMP = BullPower[,n]-BearPower[,n]
	/// where'x' is value. '[,n]', optional, is  Range for 'n' periods ago
	/// - N The number of periods to Range
	///- BearPower A Market Power Analysis Study
	///- BullPower A Market Power Analysis Study
	/// </summary>
	[DataContract]
	public class BalanceOfMarketPower : Study
	{
		public BalanceOfMarketPower()
		{
			Parameters = new BearBullPowerParameters();
			DefaultScale = SelreVel.Core.API.Price.AspenScale.AspenScaleDecimal2;
			Lines.AddRange(new StudyLine[] {
				new StudyLine(Resources.Bmp, 1, ThemeColor.Orange, PlotType.Histogram), new HorizontalLine(Resources.Zero,0,ThemeColor.ChartLine,DashStyles.Dash)
			});
		}

		public override void Calculate(StudyCache cache)
		{
			BearBullPowerParameters bbParms = (BearBullPowerParameters)Parameters;

			IList<double> bearPower = BearPower.Calculate(cache, bbParms);
			IList<double> bullPower = BullPower.Calculate(cache, bbParms);
			// BMP is bull power minus bear power, cut to the shorter series, with NaN where either
			// side is missing.
			Line.DataArray = Function.Subtract(bullPower, bearPower);
		}
	}
	#endregion
}
