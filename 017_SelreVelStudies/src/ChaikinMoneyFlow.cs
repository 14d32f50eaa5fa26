/*
 * Computes a Chaikin Money Flow histogram from the high, low, open, close and volume series, with
 * a dashed zero line drawn beside it. Calculate weights each bar's volume by where the close sits
 * within that bar's range. It feeds this money flow, and the raw volume, into two Summation
 * objects built with the same period. Once the money flow sum reports a value, it divides the two
 * sums. A bar with any NaN input yields NaN and adds to neither sum.
 */
namespace SelreVel.Studies
{
  using SelreVel.Core.API.Price;
  using SelreVel.Windows.Media;
  using System;
  using System.Collections.Generic;
  using System.Runtime.Serialization;

  /// <summary>
  /// Chaikin Money Flow Study.
  /// </summary>
  [DataContract]
  public class ChaikinMoneyFlow : Study
  {
    /// <summary>
    /// Initializes a new instance of ChaikinMoneyFlow with default settings.
    /// </summary>
    public ChaikinMoneyFlow()
    {
      this.Parameters = new PeriodParameters(21); // default period is 21 
      this.DefaultScale = AspenScale.AspenScaleDecimal4;
      this.Lines.AddRange(new StudyLine[] 
      {
        new StudyLine(SelreVel.Studies.Properties.Resources.Cmf, 1, ThemeColor.ThemeColorNumber16, PlotType.Histogram),
        new HorizontalLine(SelreVel.Studies.Properties.Resources.Zero, 0, ThemeColor.ThemeColorNumber11, System.Windows.Media.DashStyles.Dash)
      });
      // The first line draws with separate up and down colors, set on the line itself.
      this.Lines[0].UseDownColor = true;
      this.Lines[0].Color = ThemeColor.ThemeColorNumber9;
      this.Lines[0].DownColor = ThemeColor.ThemeColorNumber13;
    }

    #region API 

    /// <summary>
    /// Calculate the study. Study calculates after building the data series based on the study on which it depends and any additional calculation parameters.
    /// </summary>
    /// <param name="cache">Contains the study data required for the calculation of the study.</param>
    public override void Calculate(StudyCache cache)
    {
      IList<double> highArray = cache.HighSeries;
      IList<double> lowArray = cache.LowSeries;
      IList<double> openArray = cache.OpenSeries;
      IList<double> closeArray = cache.CloseSeries;
      IList<double> volumeArray = cache.VolumeSeries;
      // If any input series is null, the line is cleared rather than partly computed.
      if (volumeArray == null || highArray == null || lowArray == null || openArray == null || closeArray == null)
      {
        this.Line.DataArray = null;
        return;
      }

      int period = ((PeriodParameters)this.Parameters).Period;
      // Only bars present in every series are processed.
      int count = MathEx.Min(highArray.Count, lowArray.Count, openArray.Count, closeArray.Count, volumeArray.Count);
      List<double> mfArray = new List<double>(count);
      Summation volSum = new Summation(period);
      Summation moneyFlowSum = new Summation(period);

      for (int i = 0; i < count; ++i)
      {
        double high = highArray[i];
        double low = lowArray[i];
        double open = openArray[i];
        double close = closeArray[i];
        double volume = volumeArray[i];
        double cmf;

        // Open is not used in the formula; a NaN open only makes the bar invalid.
        if (!double.IsNaN(high) && !double.IsNaN(low) && !double.IsNaN(open) && !double.IsNaN(close) && !double.IsNaN(volume))
        {
          double sub = high - low;
          // For example, high 10, low 8, close 9.5 and volume 1000 give (1.5 - 0.5) / 2 * 1000 =
          // 500. A zero range contributes 0 but still adds its volume.
          double moneyFlow = sub != 0 ? (((close - low) - (high - close)) / sub * volume) : 0;
          moneyFlowSum.Add(moneyFlow);
          volSum.Add(volume);
          if (moneyFlowSum.HasValue)
          {
            cmf = moneyFlowSum.Value / volSum.Value;
          }
          else
          {
            cmf = double.NaN;
          }
        }
        else
        {
          cmf = double.NaN;
        }

        mfArray.Add(cmf);
      }

      this.Line.DataArray = mfArray;
      Function.SetDisplayColor(this.Line, true, 0);
    }

    #endregion
  }
}
