/*
 * Computes the Commodity Channel Index of a price series and plots it with dashed reference lines
 * at 0, 100 and -100. The instance Calculate reads the cache's average series and the period from
 * PeriodParameters, and passes Delay so that the simple moving average used inside lines up with
 * the study's declared delay. The static Calculate makes two passes: the first finds each bar's
 * mean absolute deviation around the moving average, and the second scales each value's distance
 * from that average by that deviation.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Media;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
   /// <summary>
   /// CommodityChannelIndex is a popular index to measure price movement.
   /// </summary>
   [DataContract]
   public class CommodityChannelIndex : Study
   {      
      /// <summary>
      /// Constructs CommodityChannelIndex function.
      /// </summary>
      public CommodityChannelIndex()
      {
         // The default period is 20. Delay and both Calculate methods read it back by casting
         // Parameters to PeriodParameters, so Parameters must stay of that type.
         Parameters = new PeriodParameters(20);
         DefaultScale = AspenScale.AspenScaleDecimal2;
         Lines.AddRange(new[]
         {  new StudyLine(Resources.Cci, 1, ThemeColor.Up1, PlotType.Line),
            new HorizontalLine(Resources.Zero, 0, ThemeColor.Text, DashStyles.Dash),
            new HorizontalLine(Resources.Top, 100, ThemeColor.Text, DashStyles.Dash),
            new HorizontalLine(Resources.Btm, 0 - 100, ThemeColor.Text, DashStyles.Dash),
         });
      }

      public override int Delay
      {
         get 
         {
            return MovingAverage.CalculateDelay(MovingAverageType.Simple, ((PeriodParameters)this.Parameters).Period);
         }
      }

      public override void Calculate(StudyCache cache)
      {
         this.Line.DataArray = CommodityChannelIndex.Calculate(cache.AverageSeries, ((PeriodParameters)this.Parameters).Period, this.Delay);
      }

      public static IList<double> Calculate(IList<double> input, int period, int delay)
      {
         if (input == null)
         {
            return null;
         }

         int count = input.Count;

         List<double> result1 = new List<double>(count);
         List<double> result2 = new List<double>(count);
         // avgSeries is read at the same positions as input in both loops, so it must be at least
         // count long.
         IList<double> avgSeries = MovingAverage.CalculateMovingAverage(input, MovingAverageType.Simple, (double) period, delay, false);
         for (int j = 0; j < count; j++)
         {
            double ma = avgSeries[j];  // get the SMA value and DN values
            double sum2;
            if (!double.IsNaN(ma))
            {
               double sum1 = 0;
               int num2 = period;
               int index1 = j;
               // Walks backwards from bar j, skipping NaN bars, until period valid values are
               // summed or the start of the series is reached. The two branches below add the
               // absolute deviation from ma.
               while (num2 > 0 && index1 >= 0)
               {
                  double x = input[index1--];
                  if (!double.IsNaN(x))
                  {
                     double num3 = x - ma;
                     if (num3 > 0)
                     {
                        sum1 += num3;
                     }
                     else
                     {
                        sum1 -= num3;
                     }
                     num2--;
                  }
               }
               // If fewer than period valid values exist up to bar j, num2 stays above zero and
               // the bar gets NaN instead of a deviation over a short window.
               if (num2 == 0)
               {
                  sum2 = sum1 / (double) period;
               }
               else
               {
                  sum2 = double.NaN;
               }
            }
            else
            {
               sum2 = double.NaN;
            }
            result2.Add(sum2);
         }
         for (int j = 0; j < count; j++)
         {
            double x = result2[j];

            if (!double.IsNaN(x))
            {
               double item;
               // A zero mean deviation means every value in the window equals the average, so the
               // bar is set to 0 rather than dividing by zero.
               if (x == 0)
               {
                  item = 0;
               }
               else
               {
                  double avg = input[j];
                  double ma = avgSeries[j];

                  // Example: period 3, inputs 1, 2, 3 and avgSeries[2] of 2 give deviations 1, 0
                  // and 1, so the mean deviation is 2/3 and the index is (3 - 2) / (0.015 * 2/3) =
                  // 100, the level of the Top line.
                  item = (avg-ma) / (0.015 * x);
               }
               result1.Add(item);
            }
            else
            {
               result1.Add(double.NaN);
            }
         }
         return result1;
      }
   }
}
