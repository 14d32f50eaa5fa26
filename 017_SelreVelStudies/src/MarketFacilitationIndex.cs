using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;
using SelreVel.Core.API.Price;
using System.ServiceModel;

namespace SelreVel.Studies
{
	/// <summary>
	/// A <see cref="Study"/> that calculates Market Facilitation Index.
	/// </summary>
	[DataContract]
	public class MarketFacilitationIndex : Study
	{
		/// <summary>
		/// Creates instance for the <see cref="MarketFacilitationIndex"/> OHLC study. 
		/// </summary>
		public MarketFacilitationIndex()
		{
			DefaultScale = AspenScale.AspenScaleDecimal8;
			Lines.Add(new StudyLine(Resources.MktFI, 1, ThemeColor.Data6, PlotType.Histogram));
		}

		/// <summary>
		/// Calculates the <see cref="Study"/>'s lines using the specified <see cref="StudyCache"/>.
		/// </summary>
		/// <param name="cache">The data cache.</param>
		public override void Calculate(StudyCache cache)
		{
			IList<double> high = cache.HighSeries;
			IList<double> low = cache.LowSeries;
			IList<double> volume = cache.VolumeSeries;

			if (high == null || low == null || volume == null)
			{
				Line.DataArray = null;
				return;
			}

			// Uses the shortest of the three series, so the output follows the shortest input.
			int count = MathEx.Min(high.Count, low.Count, volume.Count);
			List<double> result = new List<double>(count);
			for (int i = 0; i < count; i++)
			{
				double h = high[i];
				double l = low[i];
				double v = volume[i];

				double newVal;
				// Zero volume would divide by zero, so bars with no volume produce NaN.
				if (!double.IsNaN(h) && !double.IsNaN(l) && !double.IsNaN(v) && v != 0)
				{
					// The range per unit of volume is multiplied by 10⁷ so that it fits the
					// 8-decimal display scale.
					newVal = (h - l) / v * 10000000.0;
				}
				else
				{
					newVal = double.NaN;
				}

				result.Add(newVal);
			}
			Line.DataArray = result;
		}
	}
}
