/*
 * Marks swing pivots, confirming a turning point only once price moves at least the significance
 * percentage away from the last extreme; every non-pivot bar is NaN. The instance Calculate picks
 * its inputs from ZigZagParameters and converts Significance from a percentage to a fraction. The
 * static Calculate runs a three-state machine over the bars (no direction yet, rising, falling).
 * It keeps the current extreme and the output index where that extreme was written, so a later,
 * more extreme bar can erase and replace it. ZigZagParameters holds the serializable settings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    [DataContract]
    [Overlay(true)]
    public class ZigZag : Study
    {
        public ZigZag()
            : base()
        {
            Parameters = new ZigZagParameters();
            Lines.Add(new StudyLine(Resources.Zz, 1d , ThemeColor.Fuchsia, PlotType.Line, LineType.Connected));
        }

        public override void Calculate(StudyCache cache)
        {
            ZigZagParameters p = (ZigZagParameters)Parameters;
            
            // With SwingHighLow set, highs and lows drive the pivots; otherwise one chosen price
            // series is passed as both inputs. The last argument is false in both branches,
            // because the else branch runs only when SwingHighLow is false. A Significance of 5.0
            // becomes 0.05.
            if (p.SwingHighLow)
            {
                Line.DataArray = Calculate(GetDataSeries(cache, DataSeries.High), GetDataSeries(cache, DataSeries.Low),
                                                     p.Significance/100F, p.ExtendToLastBar, false);
            }
            else
            {
                Line.DataArray = Calculate(GetDataSeries(cache, p.Price), GetDataSeries(cache, p.Price),
                                                     p.Significance / 100F, p.ExtendToLastBar, p.SwingHighLow);
            }
        }

        /// <summary>
        /// None lasts until the first significant move sets a direction. Long tracks a rising leg's
        /// peak in p, and Short tracks a falling leg's trough in n.
        /// </summary>
        private enum Position
        {
            None,
            Long,
            Short
        }

        /// <summary>
        /// Returns one value per index up to the shorter input's length, or null if either input is
        /// null; pivots hold prices and every other entry is NaN.
        /// </summary>
        public static List<Double> Calculate(IList<Double> inputHigh, IList<Double> inputLow, Double significance, Boolean extendToLastBar, Boolean swingHighLowClose = false)
        {
            if (inputHigh == null || inputLow == null)
            {
                return null;
            }

            int count = Math.Min(inputHigh.Count, inputLow.Count);
            List<Double> outputs = new List<Double>(count);

            // n holds the current low extreme and p the current high extreme. startPos is the
            // output index of the most recent pivot, which a later bar may overwrite.
            Double n = Double.NaN;
            Double p = Double.NaN;
            Position position = Position.None;
            int startPos = 0;

            int lastIndex = count - 1;

            // Finds the last bar that has a high, so extendToLastBar targets that bar rather than
            // trailing NaN bars; the search stops at index 0.
            while (lastIndex > 0 && Double.IsNaN(inputHigh[lastIndex]))
            {
                lastIndex--;
            }

            for (int i = 0; i < count; i++)
            {
                // Gap bars emit NaN and leave all state untouched.
                if (Double.IsNaN(inputHigh[i]) || Double.IsNaN(inputLow[i]))
                {
                    outputs.Add(Double.NaN);
                    continue;
                }

                if (position == Position.None)
                {
                    // The first valid bar seeds both extremes and outputs a NaN placeholder, which
                    // is back-filled once the first direction is known.
                    if (Double.IsNaN(n) && Double.IsNaN(p))
                    {
                        n = inputLow[i];
                        p = inputHigh[i];
                        outputs.Add(Double.NaN);
                        startPos = i;
                    }
                    else if (i > 0)
                    {
                        Double percChangeLow = Math.Abs(inputLow[i] - p)/p;
                        Double percChangeHigh = Math.Abs(inputHigh[i] - n)/n;

                        // The percentage comparison only matters when swingHighLowClose is true;
                        // otherwise the upward test always runs first, so upward breakouts take
                        // priority.
                        if (percChangeHigh > percChangeLow || !swingHighLowClose)
                        {
                            // Example: with a seed low of 100 and significance 0.05, a high of at
                            // least 105 is needed. The seed index is then rewritten to 100, and
                            // this bar outputs its high.
                            if (inputHigh[i] >= (n + (n*significance)))
                            {
                                outputs[startPos] = n;
                                position = Position.Long;
                                p = inputHigh[i];
                                outputs.Add(p);
                                startPos = i;
                                continue;
                            }
                        }

                        // On a downward breakout, the seed index is given the seed high as the
                        // starting pivot.
                        if (inputLow[i] <= (p - (p*significance)))
                        {
                            outputs[startPos] = p;
                            position = Position.Short;
                            n = inputLow[i];
                            outputs.Add(n);
                            startPos = i;
                        }
                        else
                        {
                            outputs.Add(Double.NaN);
                        }
                    }
                }
                else if (position == Position.Long)
                {
                    // Reversal is tested before a new high, so a bar that does both starts a
                    // falling leg.
                    if (inputLow[i] <= p - (p*significance))
                    {
                        position = Position.Short;
                        n = inputLow[i];
                        outputs.Add(n);
                        startPos = i;
                    }
                    else if (inputHigh[i] > p)
                    {
                        // A higher high moves the peak: the earlier provisional peak is erased, so
                        // only the extreme of the leg stays plotted.
                        outputs[startPos] = double.NaN;
                        p = inputHigh[i];
                        outputs.Add(p);
                        startPos = i;
                    }
                    else
                    {
                        // When extendToLastBar is set, an unconfirmed leg is drawn to the last
                        // data bar's low.
                        if (i == lastIndex && extendToLastBar)
                        {
                            outputs.Add(inputLow[i]);
                        }
                        else
                        {
                            outputs.Add(double.NaN);
                        }
                    }
                }
                else //position == Position.Short
                {
                    // This mirrors the Long case: a rise of the significance above the trough
                    // starts a rising leg, and a lower low replaces the previous trough.
                    if (inputHigh[i] >= n + (n*significance))
                    {
                        position = Position.Long;
                        p = inputHigh[i];
                        outputs.Add(p);
                        startPos = i;
                    }
                    else if (inputLow[i] < n)
                    {
                        outputs[startPos] = Double.NaN;
                        n = inputLow[i];
                        outputs.Add(n);
                        startPos = i;
                    }
                    else
                    {
                        if (i == lastIndex && extendToLastBar)
                        {
                            outputs.Add(inputHigh[i]);
                        }
                        else
                        {
                            outputs.Add(double.NaN);
                        }
                    }
                }
            }

            return outputs;
        }
    }

    [DataContract]
    public class ZigZagParameters : StudyParameters
    {
        /// <summary>
        /// Significance defaults to 5.0 and is given in percent; Price is used only when
        /// SwingHighLow is false.
        /// </summary>
        private DataSeries price = DataSeries.FirstStudy;
        private double significance = 5.0;
        private bool swingHighLow = true;
        private bool extendToLastBar = false;

        [DataMember]
        public Double Significance
        {
            get { return significance; }
            set { significance = value; }
        }

        [DataMember]
        public DataSeries Price
        {
            get { return price; }
            set { price = value; }
        }

        [DataMember]
        public Boolean SwingHighLow
        {
            get { return swingHighLow; }
            set { swingHighLow = value; }
        }

        [DataMember]
        public Boolean ExtendToLastBar
        {
            get { return extendToLastBar; }
            set { extendToLastBar = value; }
        }

        public override int Delay
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// The study's label is just its significance value.
        /// </summary>
        public override String GetParamValueLabel()
        {
            return Significance.ToString();
        }
    }
}
