/*
 * Computes a trade volume index, a running total that adds each bar's volume while price is moving
 * up and subtracts it while price is moving down. Calculate walks the close and volume series
 * together. It compares each usable close with the previous usable one against
 * TradeVolumeParameters.MinimumTickValue to set the direction. The output has one entry per bar,
 * up to the shorter of the two series, with NaN where data is missing.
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
	/// Trade volume index
	/// </summary>
	[DataContract]
	public class TradeVolumeIndex : Study
    {
		public TradeVolumeIndex()
		{
			this.Parameters = new TradeVolumeParameters();
			this.DefaultScale = AspenScale.AspenScaleDecimal2;
			this.Lines.Add(new StudyLine(SelreVel.Studies.Properties.Resources.Tvi, 1, ThemeColor.Line1, PlotType.Line));  
		}

		/// <summary>
		/// Calculate TradeVolumeIndex.
		/// </summary>
		public override void Calculate(StudyCache cache)
		{
            System.Collections.Generic.IList<double> close = cache.CloseSeries;
            System.Collections.Generic.IList<double> volume = cache.VolumeSeries;
			
			if (close == null || volume == null)
			{
				//No data assigned.
				this.Line.DataArray = null;
				return;
            }
            int len = Math.Min(close.Count, volume.Count);
            List<double> tvi = new List<double>(len);
            // The direction carries over between bars. It starts as Accumulate, and a change
            // within plus or minus minimumTick keeps the previous direction.
            TradeVolumeDirection direction = TradeVolumeDirection.Accumulate;
            double closePre = double.NaN;
            double minimumTick = ((TradeVolumeParameters)Parameters).MinimumTickValue;
            double total = 0.0;

            for (int i = 0; i < len; i++)
            {
                double currentClose = close[i];
                double currentVolume = volume[i];
                // A bar with a NaN close or volume emits NaN and leaves closePre unchanged, so the
                // next usable bar is compared with the last usable close.
                if (!double.IsNaN(currentClose) && !double.IsNaN(currentVolume))
                {
                    // The first usable bar has nothing to compare with and yields NaN. Example
                    // with tick 0.01, closes 10, 10.05, 10.055, 9.99 and volumes 100, 200, 300,
                    // 400: the output is NaN, then 200, then 500 (the 0.005 change keeps
                    // Accumulate), then 100.
                    if (!double.IsNaN(closePre))
                    {
                        double change = currentClose - closePre;
                        if (change > minimumTick)
                        {
                            direction = TradeVolumeDirection.Accumulate;
                        }
                        else if (change < -minimumTick)
                        {
                            direction = TradeVolumeDirection.Distribute;
                        }

                        if (direction == TradeVolumeDirection.Accumulate)
                        {
                            total += currentVolume;
                        }
                        else
                        {
                            total -= currentVolume;
                        }
                        tvi.Add(total);
                    }
                    else
                    {
                        tvi.Add(double.NaN);
                    }
                    closePre = currentClose;
                }
                else
                {
                    tvi.Add(double.NaN);
                }
            }

            Line.DataArray = tvi;
		}
    }

	/// <summary>
	/// Parameters for TradeVolumeIndex indicator.
	/// </summary>
	[DataContract]
	public class TradeVolumeParameters : StudyParameters
	{
		/// <summary>
		/// This is the smallest close change that counts as a move; the default is 0.01.
		/// </summary>
		private double minimumTickValue = 0.01;

		public TradeVolumeParameters()
		{
		}

		[DataMember]
		public double MinimumTickValue
		{
			get { return this.minimumTickValue; }
			set { this.minimumTickValue = value; }
		}

		/// <summary>
		/// Reports a delay of one bar, matching the first usable bar, which produces no value.
		/// </summary>
		public override int Delay
		{
			get { return 1; }
		}

		public override string GetParamValueLabel()
		{
			return MinimumTickValue.ToString();
		}
	}
}
