namespace SelreVel.Studies
{
  using SelreVel.Core.API.Price;
  using SelreVel.Windows.Media;
  using System.Collections.Generic;
  using System.Runtime.Serialization;

  /// <summary>
  /// Chaikin Volatility Study.
  /// </summary>
  [DataContract]
  public class ChaikinVolatility : Study
  {
    /// <summary>
    /// Initializes a new instance of ChaikinVolatility with default settings.
    /// </summary>
    public ChaikinVolatility()
    {
      this.Parameters = new ChaikinVolatilityParameters();
      this.DefaultScale = AspenScale.AspenScaleInteger;
      this.Lines.AddRange(new StudyLine[] 
      {
        new StudyLine(SelreVel.Studies.Properties.Resources.Cvi, 1, ThemeColor.ThemeColorNumber16, PlotType.Line),
        new HorizontalLine(SelreVel.Studies.Properties.Resources.Zero, 0, ThemeColor.ThemeColorNumber11, System.Windows.Media.DashStyles.Dash)
      });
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
      if (highArray == null || lowArray == null)
      {
        this.Line.DataArray = null;
        return;
      }

      ChaikinVolatilityParameters parameters = (ChaikinVolatilityParameters)this.Parameters;
      // The average is taken of the high-minus-low range on each bar.
      IList<double> averageArray = MovingAverage.CalculateMovingAverage((IList<double>)Function.Subtract(highArray, lowArray), parameters.AverageType, parameters.AveragePeriod, parameters.GapFill);
      int count = averageArray.Count;
      List<double> cvitArray = new List<double>(count);
      int rocPeriod = parameters.RateOfChangePeriod;
      int numElements = 0;
      int readIndex = 0;

      for (int i = 0; i < count; ++i)
      {
        double average = averageArray[i];
        double cvit;
        if (!double.IsNaN(average))
        {
          // Once more than rocPeriod valid averages are seen, each later bar compares with the valid average
          // rocPeriod valid bars back; NaN entries are skipped by readIndex.
          if (++numElements > rocPeriod)
          {
            double avgTemp;
            do
            {
              avgTemp = averageArray[readIndex++];
            }
            while (double.IsNaN(avgTemp));

            // A zero earlier average would divide by zero, so that bar is NaN instead.
            if (avgTemp != 0)
            {
              // The result is the percent change, for example from 2.0 to 2.5 gives 25.
              cvit = ((average - avgTemp) / avgTemp) * 100.0;
            }
            else
            {
              cvit = double.NaN;
            }
          }
          else
          {
            cvit = double.NaN;
          }
        }
        else
        {
          cvit = double.NaN;
        }

        cvitArray.Add(cvit);
      }

      this.Line.DataArray = cvitArray;
      Function.SetDisplayColor(this.Line, true, 0);
    }
    #endregion
  }
}
