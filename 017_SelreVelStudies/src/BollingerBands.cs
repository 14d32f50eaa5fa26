namespace SelreVel.Studies
{
  using SelreVel.ComponentModel;
  using SelreVel.Core.API.Price;
  using SelreVel.Windows.Media;
  using System;
  using System.ComponentModel;
  using System.Runtime.Serialization;
  using System.Collections.Generic;

  /// <summary>
  /// Bollinger Bands Study.
  /// </summary>
  [DataContract]
  [Overlay(true)]
  [TypeCategory("Bands")]
  public class BollingerBands : Study
  {
    /// <summary>
    /// Initializes a new instance of BollingerBands with default settings.
    /// </summary>
    public BollingerBands()
    {
      this.Parameters = new BollingerParameters();
      this.Lines.AddRange(new StudyLine[] 
      {
        new StudyLine(SelreVel.Studies.Properties.Resources.Avg, 1, ThemeColor.ThemeColorNumber12, PlotType.Line),
        new StudyLine(SelreVel.Studies.Properties.Resources.Top, 1, ThemeColor.ThemeColorNumber9, PlotType.Line),
        new StudyLine(SelreVel.Studies.Properties.Resources.Btm, 1, ThemeColor.ThemeColorNumber13, PlotType.Line),
        new StudyLine(SelreVel.Studies.Properties.Resources.BBSignal, 1, ThemeColor.ThemeColorNumber16, PlotType.NotDrawn),
      });
    }

    /// <summary>
    /// Gets the average line.
    /// </summary>
    [Browsable(false)]
    public StudyLine AverageLine
    {
      get
      {
        return this.Lines[0];
      }
    }

    /// <summary>
    /// Gets the top band.
    /// </summary>
    [Browsable(false)]
    public StudyLine TopLine
    {
      get
      {
        return this.Lines[1];
      }
    }

    /// <summary>
    /// Gets the bottom band.
    /// </summary>
    [Browsable(false)]
    public StudyLine BottomLine
    {
      get
      {
        return this.Lines[2];
      }
    }

    /// <summary>
    /// Gets the signal line.
    /// </summary>
    [Browsable(false)]
    public StudyLine SignalLine
    {
      get
      {
        return this.Lines[3];
      }
    }

    /// <summary>
    /// Calculate the study. Study calculates after building the data series based on the study on which it depends and any additional calculation parameters.
    /// </summary>
    /// <param name="cache"><para>Contains the study data required for the calculation of the study.</para></param>
    public override void Calculate(StudyCache cache)
    {
      BollingerParameters parameters = (BollingerParameters)this.Parameters;
      // Shift is taken from the parameters on every calculation.
      this.Shift = parameters.Shift;
      List<double> top, bottom, signal;
      this.AverageLine.DataArray = BollingerBands.Calculate(this.GetDataSeries(cache, parameters.Price), this.GetDataSeries(cache, DataSeries.High), this.GetDataSeries(cache,DataSeries.Low), parameters, out top, out bottom, out signal);
      this.TopLine.DataArray = top;
      this.BottomLine.DataArray = bottom;
      this.SignalLine.DataArray = signal;
    }

    /// <summary>
    /// Calculates Bollinger Bands. This function uses standard deviation.
    /// </summary>
    /// <param name="input">Input array to perform the calculation.</param>
    /// <param name="parms">Study Parameters.</param>
    /// <param name="topArray">Output array containing the Top line.</param>
    /// <param name="bottomArray">Output array containing the Bottom line.</param>
    /// <returns>An IList collection containing the values of the Average Line.</returns>
    public static IList<double> Calculate(IList<double> input, BollingerParameters parms, out List<double> topArray, out List<double> bottomArray)
    {
      // The parameters are read before the null check below, so a null parms fails here rather
      // than returning null.
      double topDev = parms.TopDeviation;
      double bottomDev = parms.BottomDeviation;
      if (input == null || parms == null)
      {
        topArray = null;
        bottomArray = null;
        return null;
      }

      int count = input.Count;
      topArray = new List<double>(count);
      bottomArray = new List<double>(count);
      IList<double> averageArray = MovingAverage.CalculateMovingAverage(input, parms.AverageType, parms.AveragePeriod, parms.Delay, parms.GapFill);
      // The deviation window is the average period normalized as a simple average and truncated to
      // an int.
      IList<double> stdDevArray = StandardDeviation.Calculate(input, (int)MovingAverage.NormalizePeriod(MovingAverageType.Simple, parms.AveragePeriod), 0, true);
      IList<double> avgDevArray = MovingAverage.CalculateMovingAverage(stdDevArray, parms.StdDevAverageType, parms.StdDevAveragePeriod, parms.Delay, parms.GapFill);
      // Output length is the shorter of the average and smoothed-deviation series, which can be
      // less than the input count.
      count = System.Math.Min(averageArray.Count, avgDevArray.Count);

      for (int i = 0; i < count; ++i)
      {
        double average = averageArray[i];
        double devAverage = avgDevArray[i];
        double top, bottom;

        if (!double.IsNaN(average))
        {
          top = average + (topDev * devAverage);
          // The top and bottom deviations are applied separately, so the bands can be asymmetric.
          bottom = average - (bottomDev * devAverage);
        }
        else
        {
          top = bottom = double.NaN;
        }

        topArray.Add(top);
        bottomArray.Add(bottom);
      }

      if (stdDevArray != null)
      {
        // These temporary series are cleared once the bands are built; only averageArray is
        // returned.
        stdDevArray.Clear();
        stdDevArray = null;
      }

      if (avgDevArray != null)
      {
        avgDevArray.Clear();
        avgDevArray = null;
      }

      return averageArray;
    }

    /// <summary>
    /// Calculates Bollinger Bands. This function uses standard deviation.
    /// </summary>
    /// <param name="input">Input array to perform the calculation.</param>
    /// <param name="highArray">High series array to perform the calculation.</param>
    /// <param name="lowArray">Low series array to perform the calculation.</param>
    /// <param name="parms">Study Parameters.</param>
    /// <param name="topArray">Output array containing the Top line.</param>
    /// <param name="bottomArray">Output array containing the Bottom line.</param>
    /// <param name="signalArray">An IList collection array containing the constructed Signals.</param>
    /// <returns>An IList collection array containing the values of the Average Line.</returns>
    public static IList<double> Calculate(IList<double> input, IList<double> highArray, IList<double> lowArray, BollingerParameters parms, out List<double> topArray, out List<double> bottomArray, out List<double> signalArray)
    {
      // The parameters are read before the null check below, so a null parms fails here rather
      // than returning null.
      double topDev = parms.TopDeviation;
      double bottomDev = parms.BottomDeviation;
      if (input == null || highArray == null || lowArray == null || parms == null)
      {
        topArray = null;
        bottomArray = null;
        signalArray = null;
        return null;
      }

      int count = input.Count;
      topArray = new List<double>(count);
      bottomArray = new List<double>(count);
      signalArray = new List<double>(count);
      IList<double> averageArray = MovingAverage.CalculateMovingAverage(input, parms.AverageType, parms.AveragePeriod, parms.Delay, parms.GapFill);
      IList<double> stdDevArray = StandardDeviation.Calculate(input, (int)MovingAverage.NormalizePeriod(MovingAverageType.Simple, parms.AveragePeriod), 0, true);
      IList<double> avgDevArray = MovingAverage.CalculateMovingAverage(stdDevArray, parms.StdDevAverageType, parms.StdDevAveragePeriod, parms.Delay, parms.GapFill);
      // Count is limited by the high and low series too, so the signal never indexes past any
      // input.
      count = MathEx.Min(averageArray.Count, avgDevArray.Count, highArray.Count, lowArray.Count);
      double signal = double.NaN;
      double currTop = double.NaN, currBottom = double.NaN, currAvg = double.NaN, currSDev = double.NaN, currClose = double.NaN, currHigh = double.NaN, currLow = double.NaN;
      double lastTop = double.NaN, lastBottom = double.NaN, lastAvg = double.NaN, lastClose = double.NaN, lastHigh = double.NaN, lastLow = double.NaN;
      double nextSignal = 0.0;

      // Signal values: 1 to 4 mark a new signal on the bar,
      // a repeated signal is the last signal multiplied by 10.

      for (int i = 0; i < count; ++i)
      {
        currAvg = averageArray[i];
        currSDev = avgDevArray[i];
        currClose = input[i];
        currHigh = highArray[i];
        currLow = lowArray[i];
        if (!double.IsNaN(currAvg))
        {
          currTop = currAvg + (topDev * currSDev);
          currBottom = currAvg - (bottomDev * currSDev);

          // Crossings need a previous bar with a valid average; until then nextSignal keeps its
          // last value, which starts at 0.
          if (!double.IsNaN(lastAvg))
          {
            // Checks run in priority order: low back above the bottom band (4), close below the
            // average (3), close above the average (2), high above the top band (1). Only the
            // first match is used.
            if (lastLow <= lastBottom && currLow > currBottom)
            {
              nextSignal = 4;
            }
            else if (lastClose >= lastAvg && currClose < currAvg)
            {
              nextSignal = 3;
            }
            else if (lastClose <= lastAvg && currClose > currAvg)
            {
              nextSignal = 2;
            }
            else if (lastHigh <= lastTop && currHigh > currTop)
            {
              nextSignal = 1;
            }
            else
            {
              // A bar with no new crossing repeats the last new signal times 10, for example 3
              // becomes 30, or gives 0 if none yet.
              nextSignal = !double.IsNaN(signal) ? signal * 10.0 : 0.0;
            }
          }
        }
        else
        {
          nextSignal = !double.IsNaN(signal) ? signal * 10.0 : 0.0;
          currTop = currBottom = double.NaN;
        }

        topArray.Add(currTop);
        bottomArray.Add(currBottom);
        signalArray.Add(nextSignal);
        // Only codes below 10 are remembered, so a repeated 30 never becomes 300 on the next bar.
        if (!double.IsNaN(nextSignal) && nextSignal < 10.0)
        {
          signal = nextSignal;
        }

        // Previous values are updated even when the average is NaN, so a NaN bar suppresses the
        // crossing test on the next bar.
        lastTop = currTop;
        lastBottom = currBottom;
        lastAvg = currAvg;
        lastClose = currClose;
        lastHigh = currHigh;
        lastLow = currLow;
      }

      if (stdDevArray != null)
      {
        stdDevArray.Clear();
        stdDevArray = null;
      }

      if (avgDevArray != null)
      {
        avgDevArray.Clear();
        avgDevArray = null;
      }

      return averageArray;
    }
  }
}
