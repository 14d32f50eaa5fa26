/*
 * Computes the Klinger volume oscillator and its signal line from high, low, close and volume.
 * Calculate first turns each bar into a signed, volume-weighted force value based on the direction
 * of high+low+close and a cumulative range. It passes that series to
 * MovingAverageOscillator.Calculate with the two averages from KlingerParameters. Finally it
 * smooths the oscillator with the signal average. A dashed zero line is added as the third line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Windows.Media;
using SelreVel.Core.API.Price;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;


namespace SelreVel.Studies
{
    /// <summary>
    /// Calculates a standard klinger volume oscillator study.
    /// </summary>
    [DataContract]
    public class KlingerVolumeOscillator : Study
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KlingerVolumeOscillator"/> class.
        /// </summary>
        public KlingerVolumeOscillator()
        {
            Parameters   = new KlingerParameters();
            DefaultScale = AspenScale.AspenScaleDecimal2;
            Lines.AddRange(new StudyLine[]
			{
				new StudyLine(
					Resources.Kvo,
					1.0,
					ThemeColor.StudyLine1,
					PlotType.Line),
				new StudyLine(
					Resources.Avg,
					1.0,
					ThemeColor.StudyLine10,
					PlotType.Line),
				new HorizontalLine(
					Resources.Zero,
					0.0,
					ThemeColor.StudyLine2,
					DashStyles.Dash)
			});
        }

        /// <summary>
        /// Gets KVO's average line.
        /// </summary>
        /// <value><see cref="SelreVel.Studies.StudyLine"/> class instance.</value>
        [Browsable(false)]
        public StudyLine SignalLine
        {
            // Lines[1] is the second entry added in the constructor, the average line.
            get { return Lines[1]; }
        }

        /// <inheritdoc />
        public override void Calculate(StudyCache cache)
        {
            IList<double> highs   = cache.HighSeries;
            IList<double> lows    = cache.LowSeries;
            IList<double> closes  = cache.CloseSeries;
            IList<double> volumes = cache.VolumeSeries;
            if (highs == null || lows == null || closes == null || volumes == null)
            {
                // Missing input clears both lines so no values from an earlier calculation remain.
                Line.DataArray = SignalLine.DataArray = null;
                return;
            }

            int len = Math.Min(highs.Count, lows.Count);
            len     = Math.Min(len, closes.Count);
            len     = Math.Min(len, volumes.Count);
            double currHigh, currLow, currClose, currVol;
            double prevHigh
                = double.NaN, prevLow = double.NaN, prevClose = double.NaN;
            double dayMove, cm, currCm;
            double prevCm  = double.NaN, prevMove = double.NaN;
            int trendDir   = 0, prevTrendDir = 0;
            List<double> kvos = new List<double>(len);

            KlingerParameters parms = (KlingerParameters)Parameters;
            for (int i = 0; i < len; i++)
            {
                currHigh  = highs[i];
                currLow   = lows[i];
                currClose = closes[i];
                currVol   = volumes[i];
                if (double.IsNaN(currHigh) || double.IsNaN(currLow) ||
                    double.IsNaN(currClose) || double.IsNaN(currVol))
                {
                    kvos.Add(double.NaN);
                    continue;
                }

                // Trend is up when the sum of high, low and close rises; on the first usable bar
                // the previous values are NaN, the comparison is false, and the trend is taken as
                // -1.
                if (currHigh + currLow + currClose > prevHigh + prevLow + prevClose)
                {
                    trendDir = 1;
                }
                else
                {
                    trendDir = -1;
                }

                dayMove = currHigh - currLow;
                // The cumulative range keeps accumulating while the trend is unchanged and
                // restarts from the previous bar's range plus today's on a trend change. Because
                // prevMove and prevCm start as NaN, the first usable bar yields NaN, and values
                // stay NaN until the first trend change.
                if (trendDir == prevTrendDir)
                {
                    currCm = prevCm + dayMove;
                }
                else
                {
                    currCm = prevMove + dayMove;
                }

                // Volume is scaled by |2 × range / cumulative range - 1|, signed by the trend and
                // multiplied by 100; e.g. volume 1000, range 2, cumulative 8 and trend +1 give
                // 1000 × |0.5 - 1| × 100 = 50000.
                cm      = currVol * Math.Abs(2.0 * (dayMove / currCm) - 1.0) *
                          trendDir;
                cm      *= 100.0;
                kvos.Add(cm);

                // Previous values update only on usable bars, so a NaN bar is skipped over rather
                // than breaking the chain.
                prevTrendDir = trendDir;
                prevCm       = currCm;
                prevMove     = dayMove;
                prevHigh     = currHigh;
                prevLow      = currLow;
                prevClose    = currClose;
            }

            IList<double> firstMa = MovingAverageOscillator.Calculate(kvos, kvos,
                parms.AverageType1,
                parms.AverageType2,
                parms.Period1,
                parms.Period2,
                parms.MaxDelay,
                parms.GapFill);

            // The signal line is the chosen average of the oscillator output, not of the raw force
            // values.
            IList<double> ma2  = MovingAverage.CalculateMovingAverage(firstMa,
                                     parms.SignalAverageType, parms.SignalPeriod, parms.GapFill);

            Line.DataArray       = firstMa;
            SignalLine.DataArray = ma2;
        }
    }
}
