using System;
using System.Runtime.Serialization;
using System.Windows.Media;

using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
    /// <summary>
    /// Tirone's Levels
    /// </summary>
    [DataContract, Overlay(true)]
    public class TironeLevels : Study
    {
        private TironeMethod oldMethod;

        /// <summary>
        /// Constructor
        /// </summary>
        public TironeLevels()
        {
            // The study starts with both sets on. The line list below must keep this index order
            // because Calculate addresses Lines[0] to Lines[7] directly.
            this.Parameters = new TironeParameters(TironeMethod.MidpointAndMean);
            this.oldMethod = TironeMethod.MidpointAndMean;
            this.DefaultScale = AspenScale.AspenScaleDecimal2;
			this.Lines.AddRange(new StudyLine[]{
				new StudyLine(SelreVel.Studies.Properties.Resources.Top, 1.0, ThemeColor.Level1, PlotType.Line, DashStyles.DashDot),
				new StudyLine(SelreVel.Studies.Properties.Resources.Ctr, 1.0, ThemeColor.Level2, PlotType.Line, DashStyles.Dot),
				new StudyLine(SelreVel.Studies.Properties.Resources.Btm, 1.0, ThemeColor.Level4, PlotType.Line, DashStyles.DashDot),
				new StudyLine(SelreVel.Studies.Properties.Resources.Exh, 1.0, ThemeColor.Level3, PlotType.Line, DashStyles.Dash),
				new StudyLine(SelreVel.Studies.Properties.Resources.Rgh, 1.0, ThemeColor.Level3, PlotType.Line, DashStyles.DashDot),
				new StudyLine(SelreVel.Studies.Properties.Resources.Adj, 1.0, ThemeColor.Level5, PlotType.Line, DashStyles.Dot),
				new StudyLine(SelreVel.Studies.Properties.Resources.Rgl, 1.0, ThemeColor.Level6, PlotType.Line, DashStyles.DashDot),
				new StudyLine(SelreVel.Studies.Properties.Resources.Exl, 1.0, ThemeColor.Level6, PlotType.Line, DashStyles.Dash)});
        }

		/// <summary>
		/// Calculate TironeLevels values.
		/// </summary>
		public override void Calculate(StudyCache cache)
		{
			// The cast relies on Parameters still being a TironeParameters, as set in the
			// constructor.
			TironeParameters parameters = (TironeParameters)Parameters;
			System.Collections.Generic.IList<double> high = cache.HighSeries;
			System.Collections.Generic.IList<double> low = cache.LowSeries;
			System.Collections.Generic.IList<double> close = cache.CloseSeries;
			int period = parameters.Period;
			// When a series is missing, every line is cleared so that no earlier levels remain.
			if (high == null || low == null || close == null)
			{
				//No data assigned.
				foreach (StudyLine line in Lines)
				{
					line.DataArray = null;
				}
				return;
			}
			// This cast throws if the cache is not a StudyCacheDynamic.
			StudyCacheDynamic cacheEx = (StudyCacheDynamic)cache;
			int num = Math.Min(high.Count,low.Count);
			num = Math.Min(num, close.Count);
			// Limits the bar count to the later of RefBar and RealtimeCurBar, plus one, so bars
			// past the current position are ignored. Example: RefBar 40 and RealtimeCurBar 52
			// allow at most 53 bars.
			num = Math.Min(num, cacheEx.RefBar < cacheEx.RealtimeCurBar ? cacheEx.RealtimeCurBar + 1 : cacheEx.RefBar + 1); // don't calculate future
			// With no bars, the line arrays are left as they were.
			if (num == 0)
			{
				return;
			}
			// Steps back from the last usable bar to the latest close that is not NaN. At index 0
			// the loop stops even if that close is NaN, and the mean, and with it every mean-based
			// level, then becomes NaN.
			int ldpPos = num - 1;
			double ldp = close[ldpPos];
			while ( double.IsNaN( ldp ) && ldpPos > 0 )
				ldp = close[ --ldpPos ];

			// The range window runs from startPos to ldpPos and is clamped at the start of the
			// series. Example: ldpPos 100 with period 55 gives startPos 45, while ldpPos 30 gives
			// 0.
			int startPos = ldpPos - period;
			if (startPos < 0)
			{
				startPos = 0;
			}
			double highest = Function.HighestHigh(high, startPos, ldpPos);			
			double lowest = Function.LowestLow(low, startPos, ldpPos);
			double mean = (highest + lowest + ldp) / 3.0;
			double nullArray = double.NaN;
			// Midpoint set, for highest 110 and lowest 90: top is 110 - 20/3 = 103.33, center is
			// 100 and bottom is 96.67. Each value is passed with the window to
			// CreateArrayByPeriod.
			if (parameters.Method == TironeMethod.Midpoint || parameters.Method == TironeMethod.MidpointAndMean)
			{
                double exhaustion = highest - (highest - lowest) / 3.0;
                double resistance = (highest - lowest) / 2.0 + lowest;
                double adjust = (highest - lowest) / 3.0 + lowest;
                Lines[0].DataArray = Function.CreateArrayByPeriod(close, exhaustion, startPos, ldpPos);
				Lines[1].DataArray = Function.CreateArrayByPeriod(close, resistance, startPos, ldpPos);
				Lines[2].DataArray = Function.CreateArrayByPeriod(close, adjust, startPos, ldpPos);
				if (parameters.Method != TironeMethod.MidpointAndMean) //the other indicators should be off
				{
					Lines[3].DataArray = Function.CreateArrayByPeriod(close, nullArray, startPos, ldpPos);
					Lines[4].DataArray = Function.CreateArrayByPeriod(close, nullArray, startPos, ldpPos);
					Lines[5].DataArray = Function.CreateArrayByPeriod(close, nullArray, startPos, ldpPos);
					Lines[6].DataArray = Function.CreateArrayByPeriod(close, nullArray, startPos, ldpPos);
					Lines[7].DataArray = Function.CreateArrayByPeriod(close, nullArray, startPos, ldpPos);
				}
            }

            // Mean set, for highest 110, lowest 90 and last close 100: the mean is 100, exhaustion
            // high 120, resistance high 110, adjusted price 100, resistance low 90 and exhaustion
            // low 80.
            if (parameters.Method == TironeMethod.Mean || parameters.Method == TironeMethod.MidpointAndMean) //Exhaustion and Resistance
            {
                double exhaustion = highest - lowest + mean;
                double resistance = mean * 2 - lowest;
                double adjustPrice = mean;
                double resistanceLow = mean * 2 - highest;
                double exhaustionLow = mean - (highest - lowest);
				if (parameters.Method != TironeMethod.MidpointAndMean) //the other indicators should be off
				{
					Lines[0].DataArray = Function.CreateArrayByPeriod(close, nullArray, startPos, ldpPos);
					Lines[1].DataArray = Function.CreateArrayByPeriod(close, nullArray, startPos, ldpPos);
					Lines[2].DataArray = Function.CreateArrayByPeriod(close, nullArray, startPos, ldpPos);
				}
				Lines[3].DataArray = Function.CreateArrayByPeriod(close, exhaustion, startPos, ldpPos);
				Lines[4].DataArray = Function.CreateArrayByPeriod(close, resistance, startPos, ldpPos);
				Lines[5].DataArray = Function.CreateArrayByPeriod(close, adjustPrice, startPos, ldpPos);
				Lines[6].DataArray = Function.CreateArrayByPeriod(close, resistanceLow, startPos, ldpPos);
				Lines[7].DataArray = Function.CreateArrayByPeriod(close, exhaustionLow, startPos, ldpPos);
            }

			if (parameters.Method != oldMethod)
			{
				oldMethod = parameters.Method;
			}
		}

		private void SetLineNames(TironeMethod method)
		{
			if (method == TironeMethod.Midpoint)
			{
				Lines[0].Label = SelreVel.Studies.Properties.Resources.Top;
				Lines[1].Label = SelreVel.Studies.Properties.Resources.Ctr;
				Lines[2].Label = SelreVel.Studies.Properties.Resources.Btm;
				Lines[3].Label = "";
				Lines[4].Label = "";

				Lines[0].DashStyle = DashStyles.DashDot;
				Lines[1].DashStyle = DashStyles.Dot;
				Lines[2].DashStyle = DashStyles.DashDot;
			}
			else
			{
				Lines[0].Label = SelreVel.Studies.Properties.Resources.Exh;
				Lines[1].Label = SelreVel.Studies.Properties.Resources.Rgh;
				Lines[2].Label = SelreVel.Studies.Properties.Resources.Adj;
				Lines[3].Label = SelreVel.Studies.Properties.Resources.Rgl;
				Lines[4].Label = SelreVel.Studies.Properties.Resources.Exl;

				Lines[0].DashStyle = DashStyles.Dash;
				Lines[1].DashStyle = DashStyles.DashDot;
				Lines[2].DashStyle = DashStyles.Dot;
				Lines[3].DashStyle = DashStyles.DashDot;
				Lines[4].DashStyle = DashStyles.Dash;
			}
		}		
    }

	/// <summary>
	/// Settings for TironeLevels: which level sets to compute, both by default, and the look-back
	/// period, 55 bars by default. Neither setter checks its value.
	/// </summary>
	[DataContract]
	public class TironeParameters : StudyParameters
	{
		private TironeMethod method = TironeMethod.MidpointAndMean;
		private int period = 55;

		public TironeParameters()
		{
		}

		public TironeParameters(TironeMethod method)
		{
			this.method = method;
		}

		[DataMember]
		public TironeMethod Method
		{
			get
			{
				return method;
			}
			set
			{
				method = value;
			}
		}

		[DataMember]
		public int Period
		{
			get
			{
				return period;
			}
			set
			{
				period = value;
			}
		}

		/// <summary>
		/// The label shows only the period, not the method.
		/// </summary>
		public override string GetParamValueLabel()
		{
			return period.ToString();
		}
	}
}
