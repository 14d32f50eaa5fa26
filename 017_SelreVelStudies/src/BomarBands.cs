namespace SelreVel.Studies
{
  using SelreVel.ComponentModel;
  using SelreVel.Core.API.Price;
  using SelreVel.Windows.Media;
  using System;
  using System.ComponentModel;
  using System.Collections.Generic;
  using System.Runtime.Serialization;
  using System.Dynamic;

  /// <summary>
  /// Bomar Bands Study.
  /// </summary>
  [DataContract]
  [Overlay(true)]
  public class BomarBands : Study
  {
    /// <summary>
    /// Initializes a new instance of BomarBands with default settings.
    /// </summary>
    public BomarBands()
    {
      this.Parameters = new BomarParameters();
      this.Lines.AddRange(new StudyLine[] 
      {
        new StudyLine(SelreVel.Studies.Properties.Resources.Avg, 1, ThemeColor.ThemeColorNumber12, PlotType.Line),
        new StudyLine(SelreVel.Studies.Properties.Resources.Top, 1, ThemeColor.ThemeColorNumber12, PlotType.Line),
        new StudyLine(SelreVel.Studies.Properties.Resources.Btm, 1, ThemeColor.ThemeColorNumber12, PlotType.Line),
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
    /// Calculate the study. Study calculates after building the data series based on the study on which it depends and any additional calculation parameters.
    /// </summary>
    /// <param name="cache"><para>Contains the study data required for the calculation of the study.</para></param>
    public override void Calculate(StudyCache cache)
    {
      BomarParameters parameters = (BomarParameters)this.Parameters;
      IList<double> dataArray = cache.GetDataSeries(this, parameters.Price);
      if (dataArray == null)
      {
        // With no input series all three bands are cleared together.
        this.AverageLine.DataArray = this.TopLine.DataArray = this.BottomLine.DataArray = null;
      }
      else
      {
        IList<double> averageArray = MovingAverage.CalculateMovingAverage(dataArray, parameters.AverageType, parameters.AveragePeriod, parameters.Delay, parameters.GapFill);
        // The volatility average uses a delay of 0, unlike the centre average.
        IList<double> vltyArray = MovingAverage.CalculateMovingAverage(dataArray, parameters.VolatilityType, parameters.VolatilityPeriod, 0, parameters.GapFill);
        this.AverageLine.DataArray = averageArray;
        // Count is the shortest of the three series, so indexing any of them below count stays in
        // range.
        int count = MathEx.Min(dataArray.Count, averageArray.Count, vltyArray.Count);
        List<double> topArray = new List<double>(count);
        List<double> bottomArray = new List<double>(count);
        double[] ratio = new double[count];
        int depth = parameters.Depth;
        double multiplier = parameters.Multiplier;
        double percent = parameters.Percent;
        for (int i = 0; i < count; i++)
        {
          double dataValue = dataArray[i];
          double vltyValue = vltyArray[i];
          if ((!double.IsNaN(dataValue)) && (!double.IsNaN(vltyValue)))
          {
            // Ratio is the relative distance of the price from its volatility average; for a price
            // of 110 and an average of 100, it is 0.1.
            ratio[i] = (dataValue - vltyValue) / vltyValue;
          }
          else
          {
            ratio[i] = double.NaN;
          }
        }

        // Examine each of the last "depth' ratio values, and find the upper and lower limits that 
        // contain 'percent' of the sample. For instance, for 250 days, and 85 percent, then lower limit 
        // represents the 19th lowest value in the sample, and the upper limit the 19th highest value.
        double[] sampleArray = new double[depth];
        for (int i = 0; i < count; i++)
        {
          double topValue, bottomValue;
          int writeIndex = depth - 1;
          // The loop walks backwards from bar i and fills the sample from the end, skipping NaN
          // ratios, until depth values are found or index 0 is reached.
          for (int j = i; writeIndex >= 0 && j >= 0; j--)
          {
            if(!double.IsNaN(ratio[j]))
            {
              sampleArray[writeIndex--] = ratio[j];
            }
          }

          // Fewer than depth valid ratios so far gives no band for this bar.
          if(writeIndex >= 0)
          {
            topValue = double.NaN;
            bottomValue = double.NaN;
          }
          else
          {
            Array.Sort(sampleArray);
            // Trim is the number of samples cut from each end. For depth 250 and percent 85, (7.5
            // * 250 + 0.5) / 100 = 18.755, which truncates to 18, so the limits are sample[18] and
            // sample[231].
            int trim = (int)(((100 - percent) / 2 * depth + 0.5) / 100);
            double topRatio = sampleArray[depth - trim - 1];
            double bottomRatio = sampleArray[trim];
            double averageValue = averageArray[i];
            // Clamping keeps the top band at or above the average and the bottom band at or below
            // it.
            if (topRatio < 0)
            {
              topRatio = 0;
            }

            if (bottomRatio > 0)
            {
              bottomRatio = 0;
            }

            if(!double.IsNaN(averageValue))
            {
              // Bands scale the ratio by the average, so with an average of 100, a ratio of 0.1
              // and a multiplier of 1, the top band is 110.
              topValue = averageValue + averageValue * topRatio * multiplier;
              bottomValue = averageValue + averageValue * bottomRatio * multiplier;
            }
            else
            {
              topValue = double.NaN;
              bottomValue = double.NaN;
            }
          }
          topArray.Add(topValue);
          bottomArray.Add(bottomValue);
        }

        this.TopLine.DataArray = topArray;
        this.BottomLine.DataArray = bottomArray;
      }
    }
  }

}
