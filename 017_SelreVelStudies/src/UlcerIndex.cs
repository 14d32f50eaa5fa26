/*
 * Computes an Ulcer-style drawdown index over one chosen price series. For each bar, Calculate
 * walks back through a window of bars. It squares each bar's percentage drop below the highest
 * value met so far in that backward walk and sums these squares. The result is the square root of
 * that sum divided by the period. UlcerIndexParameters supplies the period and the series to read.
 */
using System;
using System.Runtime.Serialization;

using SelreVel.Core.API;
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using System.Collections.Generic;

namespace SelreVel.Studies
{
	/// <summary>
	/// Ulcer Index
	/// </summary>
	[DataContract]
	public class UlcerIndex : Study
    {
		public UlcerIndex()
		{
			this.Parameters = new UlcerIndexParameters();
			this.DefaultScale = AspenScale.AspenScaleDecimal2;
			this.Lines.Add(new StudyLine(SelreVel.Studies.Properties.Resources.UI, 1, ThemeColor.Line1, PlotType.Line));
		}

		/// <summary>
		/// Calculate Ulcer Index values.
		/// </summary>
		public override void Calculate(StudyCache cache)
		{
			UlcerIndexParameters parameters = (UlcerIndexParameters)Parameters;
            System.Collections.Generic.IList<double> input = cache.GetDataSeries(this, parameters.Price);
			if (input == null)
			{
				//No data assigned.
				this.Line.DataArray = null;
				return;
			}
			int period = parameters.Period;
            double adjustedPeriod = period;
           
			int len = input.Count;
            List<double> o = new List<double>(len);
			
            for (int i = 0; i < len; i++)
            {
                double refValue = input[i];

                double sumOfPriceChange = 0.0;
                double highClose = refValue;
                int skippedCount = 0;

                // A NaN current value yields NaN without scanning the window.
                if (double.IsNaN(refValue))
                {
                    o.Add(double.NaN);
                }
                else
                {
                    // The window reaches from i back to i minus period. Each NaN met widens it by
                    // one bar, so gaps do not shorten the window, and j never goes below 0.
                    for(int j = i; j >= 0 && j >= i - (period + skippedCount); j--)
                    {
                        double value = input[j];
                        if (double.IsNaN(value))
                        {
                            skippedCount++;
                        }
                        else if (value > highClose && value != 0.0)
                        {                            
                            highClose = value;
                        }
                        else
                        {
                            sumOfPriceChange += Math.Pow(((highClose - value) / highClose) * 100.0, 2.0);
                        }
                    }
                    // The sum is divided by the period however many terms were summed. Continuing
                    // the example, sqrt(277.8 / 2) is about 11.79.
                    o.Add(Math.Sqrt(sumOfPriceChange / adjustedPeriod)); 
                }
            }
			this.Line.DataArray = o; 
		}
    }

	/// <summary>
	/// Parameters for Ulcer Index indicator.
	/// </summary>
	[DataContract]
	public class UlcerIndexParameters : StudyParameters
	{
		private int period = 14;
		private DataSeries price = DataSeries.FirstStudy;

		[DataMember]
		public int Period
		{
			get
			{
				return this.period;
			}
			set
			{
				// A zero or negative period is ignored and the old value is kept.
				if (value > 0)
					this.period = value;
			}
		}

		[DataMember]
		public DataSeries Price
		{
			get { return this.price; }
			set { this.price = value; }
		}

		public override int Delay
		{
			get { return period; }
		}

		public override string ToString()
		{
			return this.period.ToString();
		}

		public override string GetParamValueLabel()
		{
			return Period.ToString();
		}
	}
}
