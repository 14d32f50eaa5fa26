/*
 * Defines up, down and sideways trend labels and an EMA-based detector that assigns one label to
 * each price. MAVTrendDetection smooths the prices with an exponential moving average over
 * TrendPeriod. It then labels each bar by the direction of that average against the bar before.
 */
using System.Collections.Generic;

namespace SelreVel.Studies
{
    public abstract class TrendDetection
    {
        public enum Trend
        {
            UpTrend,
            DownTrend,
            Sideway
        }
        public enum TrendDetectionMethod
        {
            TREND_METHOD_EMA    = 1,
            TREND_METHOD_LR     = 2,
        }

        public TrendDetection()
        {
        }

        public abstract IList<Trend> GetTrends();
    }

    public class MAVTrendDetection : TrendDetection
    {
        private IList<double> _priceList;
        private CandlvelleMexParameters parameters;

        public MAVTrendDetection(IList<double> priceList, CandlvelleMexParameters param)
        {
            _priceList = priceList;
            parameters = param;
        }

        public override IList<Trend> GetTrends()
        {
            IList<Trend> trendList = new List<Trend>();
            IList<double> ema = MovingAverage.CalculateMovingAverage(_priceList, MovingAverageType.Exponential, parameters.TrendPeriod, parameters.GapFill);
            int count = _priceList.Count;

            // A NaN average gives Sideway. Otherwise a rise from the previous EMA value gives
            // UpTrend, a fall gives DownTrend, and an unchanged value gives Sideway. With an EMA
            // of 10.0 followed by 10.2, the second bar is UpTrend.
            for (int i = 0; i < count; i++)
            {
                if (double.IsNaN(ema[i]))
                    trendList.Add(Trend.Sideway);
                else if (ema[i] > ema[i - 1])
                {
                    trendList.Add(Trend.UpTrend);
                }
                else if (ema[i] < ema[i - 1])
                {
                    trendList.Add(Trend.DownTrend);
                }
                else
                {
                    trendList.Add(Trend.Sideway);
                }
            }

            return trendList;
        }
    }
}
