/*
 * Computes a momentum oscillator from one chosen price series and a smoothed copy of it. Each
 * bar's rise or fall from the previous valid value feeds two rolling sums over SumPeriod: one of
 * gains and one of losses. Their difference divided by their total, times 100, gives values from
 * -100 to 100, drawn against dashed levels at 50, 0 and -50. Calculate fills the first line, then
 * averages it into the second line using the type and period held in
 * ChandeMomentumOscillatorParameters.
 */
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media;

namespace SelreVel.Studies
{
	[DataContract]
	public class ChandeMomentumOscillator : Study
	{
		#region Constructors
		public ChandeMomentumOscillator()
		{
			Parameters = new ChandeMomentumOscillatorParameters();
			DefaultScale = AspenScale.AspenScaleDecimal2;
			Lines.AddRange(new StudyLine[]
			{
				new StudyLine(SelreVel.Studies.Properties.Resources.Cmo, 1, ThemeColor.COLOR_PLOT15, PlotType.Line),
				new StudyLine(SelreVel.Studies.Properties.Resources.Avg, 1, ThemeColor.COLOR_PLOT13, PlotType.Line),
				new HorizontalLine(SelreVel.Studies.Properties.Resources.Top, 50, ThemeColor.COLOR_PLOT12, DashStyles.Dash),
				new HorizontalLine(SelreVel.Studies.Properties.Resources.Zero, 0, ThemeColor.COLOR_PLOT12, DashStyles.Dash),
				new HorizontalLine(SelreVel.Studies.Properties.Resources.Btm, -50, ThemeColor.COLOR_PLOT12, DashStyles.Dash),
			});
			// Up and down colors are set to the same value, so turning on down-coloring leaves the
			// oscillator a single color.
			Lines[0].UseDownColor = true;
			Lines[0].Color = ThemeColor.COLOR_PLOT15;
			Lines[0].DownColor = ThemeColor.COLOR_PLOT15;
		}
		#endregion

		[Browsable(false)]
		public StudyLine AverageLine
		{
			get { return this.Lines[1]; }
		}

		#region IStudy Members

		public override void Calculate(StudyCache cache)
		{
			ChandeMomentumOscillatorParameters p = (ChandeMomentumOscillatorParameters)Parameters;

			IList<double> s = cache.GetDataSeries(this, p.Price);
			// With no input series, both output lines are cleared so no earlier result stays
			// plotted.
			if (s == null)
			{
				Line.DataArray = AverageLine.DataArray = null;
				return;
			}
			int count = s.Count;
			Summation up = new Summation(p.SumPeriod);
			Summation down = new Summation(p.SumPeriod);
			List<double> resultList = new List<double>(count);
			// Holds the previous non-NaN value, so a change is measured across any NaN bars
			// between two valid ones.
			double last = double.NaN;
			for (int i = 0; i < count; i++)
			{
				double v = s[i];
				if (!double.IsNaN(v))
				{
					if (!double.IsNaN(last))
					{
						double num, den;
						// Example: last 10 and v 12 give a gain of 2 and a loss of 0; last 10 and
						// v 9 give a gain of 0 and a loss of 1.
						if (v > last)
						{
							num = v - last;
							den = 0.0;
						}
						else if (v < last)
						{
							num = 0.0;
							den = last - v;
						}
						else
						{
							num = 0.0;
							den = 0.0;
						}

						double sum = up.Add(num);
						double diff = down.Add(den);
						// Both sums receive one entry per valid change, so the gain sum's HasValue
						// also covers the loss sum. Example: gains 6 and losses 2 give
						// (6-2)/(6+2)*100 = 50. If the window holds no movement at all, 0/0 yields
						// NaN.
						if (up.HasValue)
						{
							resultList.Add((sum - diff) / (sum + diff) * 100);
						}
						else
						{
							resultList.Add(double.NaN);
						}
					}
					else
					{
						// The first valid value has nothing before it to compare with, so it gets
						// no result.
						resultList.Add(double.NaN);
					}
					last = v;
				}
				else
				{
					resultList.Add(double.NaN);
				}
			}
			Line.DataArray = resultList;
			Function.SetDisplayColor(Line, true, 0);
			// The average runs over resultList including its leading NaN entries, with the GapFill
			// setting passed through.
			AverageLine.DataArray = MovingAverage.CalculateMovingAverage(resultList, p.AverageType, p.AveragePeriod, p.GapFill);
		}
		#endregion

	}

	[DataContract]
	public class ChandeMomentumOscillatorParameters : StudyParameters
	{
		private DataSeries price = DataSeries.FirstStudy;
		private int sumPeriod = 20;
		private double averagePeriod = 9;
		private MovingAverageType averageType;

		#region Constructors

		public ChandeMomentumOscillatorParameters() { }

		#endregion

		[DataMember]
		public DataSeries Price
		{
			get { return price; }
			set { price = value; }
		}

		[DataMember]
		public int SumPeriod
		{
			get { return sumPeriod; }
			set { sumPeriod = value; }
		}

		[DataMember]
		public double AveragePeriod
		{
			get { return averagePeriod; }
			set { averagePeriod = value; }
		}

		[DataMember]
		public MovingAverageType AverageType
		{
			get { return averageType; }
			set { averageType = value; }
		}

		/// <summary>
		/// Adds the sum period to the delay the chosen average reports for its own type and period.
		/// </summary>
		public override int Delay
		{
			get { return sumPeriod + MovingAverage.CalculateDelay(averageType, averagePeriod); }
		}

		public override string GetParamValueLabel()
		{
			// With the defaults this gives "20,9".
			return String.Format("{0},{1}", SumPeriod.ToString(), AveragePeriod.ToString());
		}

	}
}
