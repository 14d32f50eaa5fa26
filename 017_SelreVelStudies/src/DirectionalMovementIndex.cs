/*
 * Computes the positive and negative directional indicators from high, low and close series. The
 * static Calculate first builds three raw series bar by bar: the true range, the up movement and
 * the down movement, each measured against the last valid bar. It smooths all three with the same
 * moving average. It then divides each smoothed movement by the smoothed true range and scales the
 * result to a percentage. The instance Calculate runs it on the cache's series with the current
 * DirectionalMovementParameters and stores the two outputs on the lines that Positive and Negative
 * expose. DirectionalMovementOscillator calls the static method directly.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;
using System.ComponentModel;



namespace SelreVel.Studies
{
    [DataContract]
    public class DirectionalMovementIndex : Study
    {
        /// <summary>
        /// Line order matters here. Positive reads Lines[0] and Negative reads Lines[1], so the DI+
        /// line must be added first.
        /// </summary>
        public DirectionalMovementIndex()
        {
            Parameters = new DirectionalMovementParameters();
            DefaultScale = AspenScale.AspenScaleDecimal2;
            Lines.AddRange(
                new StudyLine(Resources.DIPos, 1.0, ThemeColor.CurvePlot2, PlotType.Line),
                new StudyLine(Resources.DINeg, 1.0, ThemeColor.CurvePlot3, PlotType.Line));
        }

        [Browsable(false)]
        public StudyLine Positive
        {
            get { return Lines[0]; }
        }

        [Browsable(false)]
        public StudyLine Negative
        {
            get { return Lines[1]; }
        }

        /// <summary>
        /// Replaces the study's parameters before calculating. par must be a
        /// DirectionalMovementParameters, or the cast in Calculate(cache) throws
        /// InvalidCastException.
        /// </summary>
        public void Calculate(StudyCache cache, StudyParameters par)
        {
            Parameters = par;
            Calculate(cache);
        }

        public override void Calculate(StudyCache cache)
        {
            List<double> pos;
            List<double> neg;

            // calculate the directional movement
            Calculate(cache.HighSeries, cache.LowSeries, cache.CloseSeries,
                (DirectionalMovementParameters)Parameters, out pos, out neg);

            // update the lines
            Positive.DataArray = pos;
            Negative.DataArray = neg;
        }


        /// <summary>
        /// Calculate the directional movement.
        /// </summary>
        public static void Calculate(IList<double> highs, IList<double> lows, IList<double> closes,
            DirectionalMovementParameters parms, out List<double> posDI, out List<double> negDI)
        {
            // If any input is null, both outputs come back null. The oscillator study checks for
            // this case.
            if (highs == null || lows == null || closes == null)
            {
                posDI = null;
                negDI = null;
                return;
            }

            // Only bars present in all three series are used, so series of different lengths are
            // cut to the shortest.
            int count = MathEx.Min(highs.Count, lows.Count, closes.Count);

            // raw true range data
            List<double> trueRange = new List<double>(count);
            List<double> posDM = new List<double>(count);
            List<double> negDM = new List<double>(count);

            // previous close, high and low
            double pc = double.NaN, ph = double.NaN, pl = double.NaN;

            // calculate raw data
            for (int i = 0; i < count; i++)
            {
                double c = closes[i];
                double h = highs[i];
                double l = lows[i];

                double tr, pm, nm;

                // if any of our data is not valid, skip this price index
                if (!Double.IsNaN(c) && !Double.IsNaN(h) && !Double.IsNaN(l))
                {
                    // The first valid bar has no predecessor, so its range and movements are NaN.
                    // NaN bars leave pc, ph and pl unchanged, so each bar is compared with the
                    // most recent valid bar, not simply the one before it.
                    if (!double.IsNaN(pc) && !double.IsNaN(ph) && !double.IsNaN(pl))
                    {
                        // this is straight from wilder's book
                        double temp1 = h - l;
                        double temp2 = h - pc;
                        double temp3 = pc - l;
                        if (temp2 > temp1)
                        {
                            temp1 = temp2;
                        }
                        if (temp3 > temp1)
                        {
                            temp1 = temp3;
                        }
                        // True range is the largest of three values: high minus low, high minus
                        // previous close, and previous close minus low. For example, h=12, l=10,
                        // pc=8 gives max(2, 4, -2) = 4.
                        tr = temp1;

                        // this is straight from wilders book
                        double temp4 = h - ph;
                        double temp5 = pl - l;
                        // Only the larger of the up move (h - ph) and the down move (pl - l) is
                        // kept, and only if it is not negative. For example, ph=11, pl=10, h=13,
                        // l=9.5 gives up 2 and down 0.5, so pm=2 and nm=0.
                        if (temp4 > temp5 && temp4 >= 0)
                        {
                            pm = temp4;
                            nm = 0d;
                        }
                        else if (temp5 > temp4 && temp5 >= 0)
                        {
                            pm = 0d;
                            nm = temp5;
                        }
                        else
                        {
                            // move down if both are equal or negative
                            pm = nm = 0d;
                        }
                    }
                    else
                    {
                        // no previous values, just mark it NaN
                        tr = pm = nm = double.NaN;
                    }
                    pc = c;
                    ph = h;
                    pl = l;
                }
                else
                {
                    tr = double.NaN; pm = double.NaN; nm = double.NaN;
                }

                // positive momentum
                posDM.Add(pm);
                // negative momentum
                negDM.Add(nm);
                // record true range
                trueRange.Add(tr);
            }

            // vars to hold the results
            MovingAverageType type = parms.AverageType;
            // The same type, period, delay and gap-fill setting are applied to all three raw
            // series, so the smoothed results line up bar for bar.
            double period = parms.Period;
            int delay = parms.Delay;
            bool fill = parms.GapFill;
            IList<double> atr = MovingAverage.CalculateMovingAverage(trueRange, type, period, delay, fill);
            IList<double> mp = MovingAverage.CalculateMovingAverage(posDM, type, period, delay, fill);
            IList<double> mn = MovingAverage.CalculateMovingAverage(negDM, type, period, delay, fill);

            // create data for plot lines.
            List<double> positive = new List<double>(count);
            List<double> negative = new List<double>(count);
            for (int i = 0; i < count; i++)
            {
                // Each DI is the smoothed movement as a percentage of the smoothed true range; for
                // example, mp=0.5 and atr=2 give 25. A NaN or zero average range makes both lines
                // NaN instead of dividing by zero.
                double avg = atr[i];
                if (!double.IsNaN(avg) && avg != 0d)
                {
                    positive.Add((mp[i] / avg) * 100d); 
                    negative.Add((mn[i] / avg) * 100d);
                }
                else
                {
                    positive.Add(double.NaN);
                    negative.Add(double.NaN);
                }
            }

            // assign the output
            posDI = positive;
            negDI = negative;

            // clear working arrays
            if (trueRange != null) { trueRange.Clear(); trueRange = null; }
            if (posDM != null) { posDM.Clear(); posDM = null; }
            if (negDM != null) { negDM.Clear(); negDM = null; }
            if (atr != null) { atr.Clear(); atr = null; }
            if (mp != null) { mp.Clear(); mp = null; }
            if (mn != null) { mn.Clear(); mn = null; }
        }
    }
}
