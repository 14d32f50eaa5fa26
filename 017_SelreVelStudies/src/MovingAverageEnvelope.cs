/*
 * Draws an envelope around a moving average of the chosen price series. Calculate averages the
 * series using the parameters' type, period, delay and gap-fill setting. It then scales each
 * average point up by TopPercent and down by BottomPercent to form the top and bottom lines. The
 * average, top and bottom series are assigned together at the end, and a missing price series
 * clears all three lines.
 */
using SelreVel.Core;
using SelreVel.Windows.Media;
using SelreVel.Studies;
using System.Runtime.Serialization;
using SelreVel.ComponentModel;

namespace SelreVel.Studies
{
    /////  <summary>
    /////  Calculates Moving Average Envelopes.
    /////  </summary>
    [DataContract(Namespace = DataContractNamespaces.ProFeeds)]
    [Overlay(true)]
    public class MovingAverageEnvelope : Study
    {
        /////  <summary>
        /////  Initializes a new instance of the MovingAverageEnvelope class.
        /////  </summary>
        public MovingAverageEnvelope()
        {
            Parameters = new MovingAverageEnvelopeParameters();
            // AverageLine, TopLine and BottomLine read positions 0, 1 and 2 of Lines, so this
            // array's order must stay in step with them.
            Lines.AddRange(new StudyLine[] {
                        new StudyLine(Studies.Properties.Resources.Avg, 1.0, ThemeColor.VolumeOut, PlotType.Line),
                        new StudyLine(Studies.Properties.Resources.Top, 1.0, ThemeColor.SignalTransparent, PlotType.Line),
                        new StudyLine(Studies.Properties.Resources.Btm, 1.0, ThemeColor.SignalOpaque, PlotType.Line)
                    });
        }

        /////  <summary>
        /////  Gets the Average line.
        /////  </summary>
        public StudyLine AverageLine
        {
            get { return Lines[0]; }
        }

        /////  <summary>
        /////  Gets the Top line.
        /////  </summary>
        public StudyLine TopLine
        {
            get { return Lines[1]; }
        }

        /////  <summary>
        /////  Gets the Bottom line.
        /////  </summary>
        public StudyLine BottomLine
        {
            get { return Lines[2]; }
        }

        /////  <summary>
        /////  Calculates the Moving Average Envelopes.
        /////  </summary>
        /////  <param name="cache">StudyCache.</param>
        public override void Calculate(StudyCache cache)
        {
            MovingAverageEnvelopeParameters parms = (MovingAverageEnvelopeParameters) Parameters;
            System.Collections.Generic.IList<double> data = cache.GetDataSeries(this, parms.Price);
            // Clearing every line before returning stops an earlier result from staying on screen
            // when the series is unavailable.
            if (data == null)
            {
                AverageLine.DataArray = null;
                TopLine.DataArray = null;
                BottomLine.DataArray = null;
                return;
            }
            int count = data.Count;
            System.Collections.Generic.List<double> topInput = new System.Collections.Generic.List<double>(count);
            System.Collections.Generic.List<double> bottomInput = new System.Collections.Generic.List<double>(count);
            System.Collections.Generic.IList<double> averageInput = MovingAverage.CalculateMovingAverage(
                                                        data,
                                                        parms.AverageType,
                                                        parms.AveragePeriod,
                                                        parms.Delay,
                                                        parms.GapFill);
            double toDisplayup, tobottom;
            // The percentages are turned into multipliers once, outside the loop. The default of 5
            // gives 1.05 and 0.95, so an average of 200 yields a top of 210 and a bottom of 190.
            double toDisplayTop = 1.0 + parms.TopPercent / 100.0;
            double toDisplayBottom = 1.0 - parms.BottomPercent / 100.0;

            foreach (double avgInput in averageInput)
            {
                // NaN averages, such as warm-up rows, carry through as NaN on both bands, so all
                // three lines stay aligned point for point.
                if (!double.IsNaN(avgInput))
                {
                    toDisplayup = avgInput * toDisplayTop;
                    tobottom = avgInput * toDisplayBottom;
                }
                else
                    toDisplayup = tobottom = double.NaN;
                topInput.Add(toDisplayup);
                bottomInput.Add(tobottom);
            }
            AverageLine.DataArray = averageInput;
            TopLine.DataArray = topInput;
            BottomLine.DataArray = bottomInput;
        }
    }
}
