/*
 * Builds a price channel around a moving average. Calculate averages the chosen price series, and
 * separately averages the cache's true-range series with the Modified average type. Each top and
 * bottom point is the price average plus or minus the averaged range times a coefficient from
 * KeltnerParameters. Both averages share the period, delay and gap-fill settings. The three
 * resulting series are written to the average, top and bottom lines together at the end.
 */
using SelreVel.Core;
using SelreVel.Windows.Media;
using SelreVel.Studies;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;
using SelreVel.ComponentModel;

namespace SelreVel.Studies
{
    /////  <summary>
    /////  Calculates Keltner Channels.
    /////  </summary>
    [DataContract(Namespace = DataContractNamespaces.ProFeeds)]
    [Overlay(true)]
    public class KeltnerChannels : Study
    {
        /////  <summary>
        /////  Initializes a new instance of the KeltnerChannels class.
        /////  </summary>
        public KeltnerChannels()
            : base()
        {
            Parameters = new KeltnerParameters();
            // Top and Bottom read positions 1 and 2 of Lines, so the order of this array decides
            // which series each property returns.
            Lines.AddRange(new StudyLine[] {
                        new StudyLine(Studies.Properties.Resources.Avg, 1.0, ThemeColor.VolumeOut, PlotType.Line),
                        new StudyLine(Studies.Properties.Resources.Top, 1.0, ThemeColor.SignalTransparent, PlotType.Line),
                        new StudyLine(Studies.Properties.Resources.Btm, 1.0, ThemeColor.SignalOpaque, PlotType.Line)
                    });
        }

        //!/ <summary>
        /////  Gets the Top line.
        ///// </summary>
        public StudyLine Top
        {
            get { return Lines[1]; }
        }

        //!/ <summary>
        /////  Gets the Bottom line.
        ///// </summary>
        public StudyLine Bottom
        {
            get { return Lines[2]; }
        }

        /////  <summary>
        /////  Calculates the Keltner Channels.
        /////  </summary>
        /////  <param name="cache"></param>
        public override void Calculate(StudyCache cache)
        {
            StudyLine line = this.Line;
            StudyLine topLine = Top;
            StudyLine bottomLine = Bottom;

            // All three lines are cleared first. If either average then comes back null, the study
            // returns with empty lines rather than data from an earlier run.
            bottomLine.DataArray = null;
            topLine.DataArray = line.DataArray = null;

            KeltnerParameters par = (KeltnerParameters)Parameters;

            double period = par.Period;
            int delay = par.Delay;
            bool gapFill = par.GapFill;

            IList<double> avgs = MovingAverage.CalculateMovingAverage(cache.GetDataSeries(this, par.Price),
                                                                      par.AverageType, period, delay, gapFill);
            IList<double> ranges = MovingAverage.CalculateMovingAverage(cache.TrueRangeSeries, MovingAverageType.Modified,
                                                                        period, delay, gapFill);

            if (avgs == null || ranges == null)
                return;

            // The shorter of the two averages sets the output length, which keeps indexing into
            // both lists below in range.
            int count = Math.Min(avgs.Count, ranges.Count);
            var tops = new List<double>(count);
            var bottoms = new List<double>(count);
            var topCoeff = par.TopCoefficient;
            var bottomCoeff = par.BottomCoefficient;

            for (int i = 0; i < count; i++)
            {
                double avg = avgs[i];
                double range = ranges[i];
                double topValue, bottomValue;

                // A NaN in either average, as in warm-up rows, gives NaN for both band points. For
                // example, an average of 100, a range of 2, a top coefficient of 1.5 and a bottom
                // coefficient of 1 give a top of 103 and a bottom of 98.
                if (!double.IsNaN(avg) && !double.IsNaN(range))
                {
                    topValue = avg + range * topCoeff;
                    bottomValue = avg - range * bottomCoeff;
                }
                else
                    topValue = bottomValue = double.NaN;

                tops.Add(topValue);
                bottoms.Add(bottomValue);
            }

            Line.DataArray = avgs;
            Top.DataArray = tops;
            Bottom.DataArray = bottoms;
        }
    }
}
