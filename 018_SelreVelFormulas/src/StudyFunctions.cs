/*
 * Script-callable indicator functions computed over the price data in the one StudyCache given at
 * construction. Most build a new study object, cast its Parameters to the concrete parameter type
 * and set the periods passed in. They then calculate over the cache and return the output series
 * or one named line of it. A few call static calculators or return a cache series directly.
 * Nothing is kept between calls, so each call recomputes over the whole cache.
 */
using System.Collections.Generic;

using SelreVel.Studies;


namespace SelreVel.Formulas
{
    public class StudyFunctions
    {
        StudyCache cache;
        public StudyFunctions(StudyCache cache)
        {
            this.cache = cache;
        }

        public IList<double> accel(int period1, int period2)
        {
            Study study = new Acceleration();
            // The cast throws InvalidCastException if the study's Parameters are not of this type;
            // any parameter left unset keeps the study's default.
            var param = (AccelerationParameters)study.Parameters;
            param.Period1 = period1;
            param.Period2 = period2;

            study.Calculate(cache);
            return study.Output;
        }

        public IList<double> abv(int period)
        {
            Study study = new AverageBalanceVolume();
            var param = (PeriodParameters)study.Parameters;
            param.Period = period;

            study.Calculate(cache);
            return study.Output;
        }

        public IList<double> adx(int period)
        {
            Study index = new AverageDirectionalMovementIndex();
            var param = (AdxParameters)index.Parameters;
            // The ADX smoothing period and the DX period both take the same value.
            param.AdxPeriod = param.DXPeriod = period;

            index.Calculate(cache);
            return index.Output;
        }

        public IList<double> ado()
        {
            // Takes no period; the four price series are passed straight to the static calculator.
            return AccumulationDistributionOscillator.Calculate(cache.HighSeries,
                                            cache.LowSeries, cache.OpenSeries, cache.CloseSeries);
        }

        public IList<double> atr(int period)
        {
            // Uses the cache's precomputed true-range series with the period as given.
            return AverageTrueRange.Calculate(cache.TrueRangeSeries, period);
        }

        public IList<double> cci(int period)
        {
            // Uses the average series. The third argument is the delay of a simple moving average
            // over the same period.
            return CommodityChannelIndex.Calculate(cache.AverageSeries,
                period, MovingAverage.CalculateDelay(MovingAverageType.Simple, period));
        }

        public IList<double> avgcci(int period1, int period2)
        {
            Study study = new CommodityChannelIndexAverage();
            // period1 sets the CCI length and period2 the length of its average.
            var param = (CciAvgParameters)study.Parameters;
            param.CciPeriod = period1;
            param.AveragePeriod = period2;

            study.Calculate(cache);
            return study.Output;
        }

        public IList<double> dio(int period)
        {
            Study study = new DirectionalMovementOscillator();
            var param = (DirectionalMovementParameters)study.Parameters;
            // Period is a double parameter, so the int is widened.
            param.Period = (double)period;

            study.Calculate(cache);
            return study.Output;
        }

        public IList<double> dmineg(int period)
        {
            // Returns the negative line. dmipos runs the same calculation for the positive line,
            // so requesting both computes it twice.
            var index = new DirectionalMovementIndex();
            var param = (DirectionalMovementParameters)index.Parameters;
            param.Period = (double)period;

            index.Calculate(cache);
            return index.Negative.DataArray;
        }
        public IList<double> dmipos(int period)
        {
            var index = new DirectionalMovementIndex();
            var param = (DirectionalMovementParameters)index.Parameters;
            param.Period = (double)period;

            index.Calculate(cache);
            return index.Positive.DataArray;
        }

        public IList<double> hvol(int period)
        {
            Study study = new HistoricalVolatility();
            var param = (HistoricalVolatilityParameters)study.Parameters;
            // Only the standard-deviation period is set.
            param.StdDevPeriod = period;

            study.Calculate(cache);
            return study.Output;
        }

        public IList<double> obv()
        {
            // No calculation is done here; the cache property supplies the series.
            return cache.OnBalanceVolumeSeries;
        }

        /// <summary>
        /// savg, mavg, eavg, wavg, havg and navg differ only in average type: Simple, Exponential,
        /// WildersSmoothing, Weighted, HamWeight and NoLagExponential.
        /// </summary>
        public IList<double> savg(int period)
        {
            // Each of the six builds a fresh MovingAverage and differs from the others only in
            // AverageType, so any change to how the period is set must be made in all six.
            Study study = new MovingAverage();
            var param = (MovingAverageParameters)study.Parameters;
            param.AverageType = MovingAverageType.Simple;
            param.Period = (double)period;

            study.Calculate(cache);
            return study.Output;
        }

        public IList<double> mavg(int period)
        {
            Study study = new MovingAverage();
            var param = (MovingAverageParameters)study.Parameters;
            param.AverageType = MovingAverageType.Exponential;
            param.Period = (double)period;

            study.Calculate(cache);
            return study.Output;
        }

        public IList<double> eavg(int period)
        {
            Study study = new MovingAverage();
            var param = (MovingAverageParameters)study.Parameters;
            param.AverageType = MovingAverageType.WildersSmoothing;
            param.Period = (double)period;

            study.Calculate(cache);
            return study.Output;
        }
        public IList<double> wavg(int period)
        {
            Study study = new MovingAverage();
            var param = (MovingAverageParameters)study.Parameters;
            param.AverageType = MovingAverageType.Weighted;
            param.Period = (double)period;

            study.Calculate(cache);
            return study.Output;
        }
        public IList<double> havg(int period)
        {
            Study study = new MovingAverage();
            var param = (MovingAverageParameters)study.Parameters;
            param.AverageType = MovingAverageType.HamWeight;
            param.Period = (double)period;

            study.Calculate(cache);
            return study.Output;
        }

        public IList<double> navg(int period)
        {
            Study study = new MovingAverage();
            var param = (MovingAverageParameters)study.Parameters;
            param.AverageType = MovingAverageType.NoLagExponential;
            param.Period = (double)period;

            study.Calculate(cache);
            return study.Output;
        }

        public IList<double> fstoch(int period)
        {
            Study study = new FastStochastic();
            var param = (StochasticParameters)study.Parameters;
            // Only the K period is set; the other stochastic settings keep their defaults.
            param.KPeriod = period;

            study.Calculate(cache);
            return study.Output;
        }

        public IList<double> sstoch(int period1, int period2)
        {
            Study study = new SlowStochastic();
            var param = (StochasticParameters)study.Parameters;
            // period1 is the K period and period2 its averaging period.
            param.KPeriod = period1;
            param.KAveragePeriod = period2;

            study.Calculate(cache);
            return study.Output;
        }

        public IList<double> mstoch(int period1, int period2, int period3)
        {
            // Returns exactly what ssstoch returns for the same arguments.
            return ssstoch(period1, period2, period3);
        }

        public IList<double> ssstoch(int period1, int period2, int period3)
        {
            var study = new ModifiedStochastic();
            var param = (StochasticParameters)study.Parameters;
            param.KPeriod = period1;
            param.KAveragePeriod = period2;
            // period3 averages the D line, which is what this method returns instead of Output.
            param.DAveragePeriod = period3;

            study.Calculate(cache);
            return study.DLine.DataArray;
        }

        public IList<double> bb(int period, double dev)
        {
            var bands = new BollingerBands();
            var param = (BollingerParameters)bands.Parameters;
            param.AveragePeriod = period;
            // Only the top deviation is set and only the top band is returned; the lower band
            // keeps its default setting.
            param.TopDeviation = dev;

            bands.Calculate(cache);
            return bands.TopLine.DataArray;
        }

        public IList<double> keltner(int period, double coef)
        {
            var kh = new KeltnerChannels();
            var param = (KeltnerParameters)kh.Parameters;
            param.Period = period;
            // Only the top coefficient is set, and only the top channel is returned.
            param.TopCoefficient = coef;

            kh.Calculate(cache);
            return kh.Top.DataArray;
        }

        public IList<double> mom(int period)
        {
            Study study = new Momentum();
            var param = (MomentumParameters)study.Parameters;
            param.Period = period;

            study.Calculate(cache);
            return study.Output;
        }

        public IList<double> rsi(int period)
        {
            Study study = new RelativeStrengthIndex();
            var param = (RelativeStrengthIndexParameters)study.Parameters;
            // Like mom, this follows the general pattern with a single Period.
            param.Period = period;

            study.Calculate(cache);
            return study.Output;
        }
        /// <summary>
        /// Unlike atr, this averages true range with the WildersSmoothing type.
        /// </summary>
        public IList<double> atr2(int period)
        {
            // The int period is widened to double to match the calculator's parameter.
            return MovingAverage.CalculateMovingAverage(cache.TrueRangeSeries,
                            MovingAverageType.WildersSmoothing, (double)period, false);
        }
    }
}
