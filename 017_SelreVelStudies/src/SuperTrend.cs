/*
 * Computes a SuperTrend overlay from high, low, close and the average true range, giving one band
 * value per bar on either the up line or the down line. Calculate walks the bars once and carries
 * the previous bands and trend forward. The up line is filled only on up-trend bars and the down
 * line only on down-trend bars, with NaN elsewhere.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using SelreVel.ComponentModel;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
    [DataContract]
    [Overlay(true)]
    public class SuperTrend : Study
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SuperTrend"/> class.
        /// </summary>
        public SuperTrend()
        {
            Parameters = new SuperTrendParameters();
            Lines.AddRange(new[]
                {
                    new StudyLine(Resources.Up, 1, ThemeColor.NormalUpColor, PlotType.Line),
                    new StudyLine(Resources.Down, 1, ThemeColor.NormalDownColor, PlotType.Line),
                });
        }

        /// <summary>
        /// Gets the up line.
        /// </summary>
        /// <value>The data array.</value>
        [Browsable(false)]
        public StudyLine UpLine
        {
            get
            {
                return Lines[0];
            }
        }

        /// <summary>
        /// Gets the down line.
        /// </summary>
        /// <value>The data array.</value>
        [Browsable(false)]
        public StudyLine DownLine
        {
            get
            {
                return Lines[1];
            }
        }

        /// <summary>
        /// Calculates the SuperTrend study.
        /// </summary>
        /// <param name="cache">The cache.</param>
        public override void Calculate(StudyCache cache)
        {
            var param = ((SuperTrendParameters)Parameters);
            var high = cache.HighSeries;
            var low = cache.LowSeries;
            var close = cache.CloseSeries;
            var atr = AverageTrueRange.Calculate(cache.TrueRangeSeries, param.Period);
            // Any missing input series, or a null ATR, clears both lines instead of leaving their
            // old values. Otherwise the output length is the shortest of the four series.
            if (atr == null || high == null || low == null || close == null)
            {
                UpLine.DataArray = null;
                DownLine.DataArray = null;
                return;
            }

            int n = MathEx.Min(high.Count, low.Count, close.Count, atr.Count);

            var upTrend = new List<double>(n);
            var downTrend = new List<double>(n);
            var multiplier = param.Multiplier;
            // Despite their names, finalLowerBand carries the previous bar's upper band and
            // finalUpperBand the previous lower band. Both stay NaN until the first complete bar.
            double finalUpperBand = double.NaN;
            double finalLowerBand = double.NaN;
            var previousTrend = 1; //init to uptrend
            for (int i = 0; i < n; i++)
            {
                var h = high[i];
                var l = low[i];
                var c = close[i];
                var a = atr[i];
                // A bar with any NaN input gives NaN on both lines and leaves the carried bands
                // and trend untouched.
                if (double.IsNaN(h) || double.IsNaN(l) || double.IsNaN(c) || double.IsNaN(a))
                {
                    upTrend.Add(double.NaN);
                    downTrend.Add(double.NaN);
                    continue;
                }

                // E.g. high 12, low 10, ATR 1 and multiplier 3 give hl2 11, an upper band of 14
                // and a lower band of 8.
                var hl2 = (h + l) / 2;
                var basicUpperBand = hl2 + multiplier * a;
                var basicLowerBand = hl2 - multiplier * a;

                int trend;
                // A close above the previous upper band makes an up trend, and a close below the
                // previous lower band makes a down trend; otherwise the trend carries over. The
                // first complete bar keeps the initial up trend.
                if (!double.IsNaN(finalLowerBand) && c > finalLowerBand)
                {
                    trend = 1; //up trend
                }
                else if (!double.IsNaN(finalUpperBand) && c < finalUpperBand)
                {
                    trend = -1; //down trend
                }
                else
                {
                    trend = previousTrend;
                }

                //crossing point between two trends
                bool toDownTrend = trend<0 && previousTrend>0;
                bool toUpTrend = trend > 0 && previousTrend < 0;

                // While a trend lasts, the up line may not fall below its previous value and the
                // down line may not rise above its previous value. For example, with a previous
                // lower band of 8, a new lower band of 9 stays 9 and a new one of 7 is raised to
                // 8. On a flip, the reset below replaces the clamped value with the current bar's
                // band.
                if (trend > 0 && !double.IsNaN(finalUpperBand) && basicLowerBand < finalUpperBand)
                {
                    basicLowerBand = finalUpperBand; //anchor control in up trend
                }
                if (trend < 0 && !double.IsNaN(finalLowerBand) && basicUpperBand > finalLowerBand)
                {
                    basicUpperBand = finalLowerBand; //anchor control in down trend
                }
                
                //reset anchor
                if (toDownTrend)
                {
                    basicUpperBand = hl2 + multiplier * a; //reset anchor to current
                }
                if (toUpTrend)
                {
                    basicLowerBand = hl2 - multiplier * a; //reset anchor to current
                }
                
                if (trend==1)
                {
                    upTrend.Add(basicLowerBand);
                    downTrend.Add(double.NaN);
                }
                else
                {
                    upTrend.Add(double.NaN);
                    downTrend.Add(basicUpperBand);
                }

                // The bands are saved crosswise, so the next bar's trend and clamp checks compare
                // against this bar's upper and lower bands.
                finalLowerBand = basicUpperBand;
                finalUpperBand = basicLowerBand;
                previousTrend = trend;
            }
            UpLine.DataArray = upTrend;
            DownLine.DataArray = downTrend;
        }
    }
}
