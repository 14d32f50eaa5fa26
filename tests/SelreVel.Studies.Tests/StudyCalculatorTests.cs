using System.Collections.Generic;
using SelreVel.Studies;
using Xunit;

namespace SelreVel.Studies.Tests
{
    /// <summary>
    /// The static calculators on hand-made bars (WPF-free: no study object is built). Expected
    /// values are worked out by hand in the comments.
    /// </summary>
    public class StudyCalculatorTests
    {
        const double N = double.NaN;

        static void Near(double[] expected, IList<double> actual)
        {
            Assert.NotNull(actual);
            Assert.Equal(expected.Length, actual.Count);
            for (int i = 0; i < expected.Length; i++)
            {
                if (double.IsNaN(expected[i]))
                    Assert.True(double.IsNaN(actual[i]), "index " + i + " should be NaN, is " + actual[i]);
                else
                    Assert.True(System.Math.Abs(expected[i] - actual[i]) < 1e-9, "index " + i + ": expected " + expected[i] + ", got " + actual[i]);
            }
        }

        [Fact]
        public void MovingAverageTypesWarmUpAndGapFill()
        {
            var x = new double[] { 2, 4, 6, 8, 10 };
            // simple, 3 bars: (2+4+6)/3, (4+6+8)/3, (6+8+10)/3
            Near(new[] { N, N, 4, 6, 8 }, MovingAverage.CalculateMovingAverage(x, MovingAverageType.Simple, 3, 0, false));
            // exponential, 3 bars -> factor 2/(3+1) = 0.5, seeded with the first price: 2, 3, 4.5, 6.25, 8.125
            Near(new[] { 2, 3, 4.5, 6.25, 8.125 }, MovingAverage.CalculateMovingAverage(x, MovingAverageType.Exponential, 3, 0, false));
            // weighted, 3 bars, newest weighs 3/6: (3*6+2*4+1*2)/6 ...
            Near(new[] { N, N, 28 / 6.0, 40 / 6.0, 52 / 6.0 }, MovingAverage.CalculateMovingAverage(x, MovingAverageType.Weighted, 3, 0, false));
            // Wilder, 3 bars: y = (price + 2 * last) / 3 from a seed of 2
            double w1 = (4 + 2 * 2) / 3.0, w2 = (6 + 2 * w1) / 3, w3 = (8 + 2 * w2) / 3, w4 = (10 + 2 * w3) / 3;
            Near(new[] { 2, w1, w2, w3, w4 }, MovingAverage.CalculateMovingAverage(x, MovingAverageType.WildersSmoothing, 3, 0, false));
            // a period below 1 is a smoothing factor: 0.5 is the 3-bar exponential, and 3 bars for the others
            Near(new[] { 2, 3, 4.5, 6.25, 8.125 }, MovingAverage.CalculateMovingAverage(x, MovingAverageType.Exponential, 0.5, 0, false));
            Near(new[] { N, N, 4, 6, 8 }, MovingAverage.CalculateMovingAverage(x, MovingAverageType.Simple, 0.5, 0, false));
            // an unknown type gives all NaN, a null input null
            Near(new[] { N, N, N, N, N }, MovingAverage.CalculateMovingAverage(x, (MovingAverageType)99, 3, 0, false));
            Assert.Null(MovingAverage.CalculateMovingAverage(null, MovingAverageType.Simple, 3, false));
            // without a delay given, a simple average hides its first `period` bars
            Near(new[] { N, N, N, 6, 8 }, MovingAverage.CalculateMovingAverage(x, MovingAverageType.Simple, 3, false));

            // a gap is skipped, or with gap fill carries the last price: (2+2)/2, (2+6)/2, (6+8)/2
            var gap = new double[] { 2, N, 6, 8 };
            Near(new[] { N, N, 4, 7 }, MovingAverage.CalculateMovingAverage(gap, MovingAverageType.Simple, 2, 0, false));
            Near(new[] { N, 2, 4, 7 }, MovingAverage.CalculateMovingAverage(gap, MovingAverageType.Simple, 2, 0, true));
        }

        [Fact]
        public void RelativeStrengthIndexDecaysItsSumsAndSkipsGaps()
        {
            // period 2: changes +1, (gap), +2 -> 100; sums then halve: up 1.5, down 0 + 1 -> 1.5/2.5 = 60;
            // up 0.75 + 2 = 2.75, down 0.5 -> 2.75/3.25
            var rsi = RelativeStrengthIndex.Calculate(new double[] { 1, 2, N, 4, 3, 5 }, 2);
            Near(new[] { N, N, N, 100, 60, 100 * 2.75 / 3.25 }, rsi);
        }

        [Fact]
        public void MacdIsShortAverageMinusLongWithASignalAverage()
        {
            var parms = new MacdParameters
            {
                AverageType1 = MovingAverageType.Simple, Period1 = 2,
                AverageType2 = MovingAverageType.Simple, Period2 = 3,
                SignalAverageType = MovingAverageType.Simple, SignalPeriod = 2,
            };
            var x = new double[] { 1, 2, 3, 4, 6 };
            IList<double> signal;
            // both averages wait the larger warm-up (3 bars): SMA2 3.5, 5 minus SMA3 3, 13/3
            var macd = Macd.Calculate(x, x, parms, out signal);
            Near(new[] { N, N, N, 0.5, 5 - 13 / 3.0 }, macd);
            Near(new[] { N, N, N, N, (0.5 + 5 - 13 / 3.0) / 2 }, signal);

            // the order of the periods does not change the sign: still the shorter minus the longer
            parms.Period1 = 3;
            parms.Period2 = 2;
            Near(new[] { N, N, N, 0.5, 5 - 13 / 3.0 }, Macd.Calculate(x, x, parms, out signal));
        }

        [Fact]
        public void BollingerBandsUsePopulationDeviationPerSide()
        {
            var parms = new BollingerParameters
            {
                AverageType = MovingAverageType.Simple, AveragePeriod = 3,
                StdDevAverageType = MovingAverageType.Simple, StdDevAveragePeriod = 1,
                TopDeviation = 2, BottomDeviation = 1,
            };
            List<double> top, bottom;
            // windows 3,4,5 and 4,5,6: mean 4 and 5, population deviation sqrt(2/3);
            // the warm-up is 3 (average) + 1 (deviation average) = 4 bars
            var avg = BollingerBands.Calculate(new double[] { 1, 2, 3, 4, 5, 6 }, parms, out top, out bottom);
            double sd = System.Math.Sqrt(2.0 / 3);
            Near(new[] { N, N, N, N, 4, 5 }, avg);
            Near(new[] { N, N, N, N, 4 + 2 * sd, 5 + 2 * sd }, top);
            Near(new[] { N, N, N, N, 4 - sd, 5 - sd }, bottom);
        }

        [Fact]
        public void ParabolicStartsShortAfterTheUpMoveAndFlipsLong()
        {
            var highs = new double[] { 10, 11, 12, 11, 10, 9, 11 };
            var lows = new double[] { 8, 9, 10, 9.5, 8.5, 7, 9 };
            // up move until the high falls (bar 3): short from that high, 11. Bar 4: 11 - 2.5 * 0.02
            // is held at the previous high 11; bar 5: new low 7, factor 0.04: 11 - 4 * 0.04 = 10.84;
            // bar 6: high 11 reaches the SAR -> long at the extreme low 7.
            // Each SAR is written one slot later (it is the stop for the next bar).
            var sar = Parabolic.Calculate(highs, lows, 0.02, 0.2);
            Near(new[] { N, N, N, N, N, 11, 10.84, 7 }, sar);
        }

        [Fact]
        public void ZigZagMovesPivotsAndCanExtendToTheLastBar()
        {
            var x = new double[] { 100, 105, 112, 108, 99, 101, 95, 104, 106, 103 };
            // 10%: 112 confirms the rise from 100; 99 turns down, then 95 replaces it; 106 turns up
            Near(new[] { 100, N, 112, N, N, N, 95, N, 106, N }, ZigZag.Calculate(x, x, 0.10, false));
            Near(new[] { 100, N, 112, N, N, N, 95, N, 106, 103 }, ZigZag.Calculate(x, x, 0.10, true));
        }

        [Fact]
        public void LinearRegressionSlopeAndInterceptOverTheWindow()
        {
            var x = new double[] { 1, 3, 2, 5, 1 };
            // period 3, x numbered 1..3 oldest to newest, first fit at index 3:
            // (1,3),(2,2),(3,5): slope (3*22 - 6*10)/(3*14 - 36) = 1, intercept (10 - 6)/3
            // (1,2),(2,5),(3,1): slope (3*15 - 6*8)/6 = -0.5, intercept (8 + 3)/3
            Near(new[] { N, N, N, 1, -0.5 }, LinearRegressionSlope.Calculate(x, 3));
            Near(new[] { N, N, N, 4 / 3.0, 11 / 3.0 }, LinearRegressionIntercept.Calculate(x, 3));
        }

        [Fact]
        public void FunctionAndMathExWindowsSkipGaps()
        {
            var a = new double[] { 1, N, 2, 3 };
            // sums of the last two real values: 1, -, 1+2, 2+3
            Near(new[] { 1, N, 3, 5 }, Function.RangeSum(a, 2));
            // the rolling maximum of two real values reaches back over the gap at index 2
            Near(new[] { 3, N, 3, 2 }, Function.RMax(new double[] { 3, N, 2, 1 }, 2));
            Assert.Equal(2, MathEx.FindMin(a, 3, 2));
            Assert.Equal(2.0, MathEx.Avg(1, N, 3));
            Assert.Throws<System.ArgumentOutOfRangeException>(() => MathEx.FindMax(a, 4, 2));
            // A crosses above B at index 2 and below at 3; the first bar has no previous one
            Near(new[] { N, 0, 1, -1 }, Function.Cross(new double[] { 1, 1, 3, 1 }, new double[] { 2, 2, 2, 2 }));
        }

        [Fact]
        public void GimelfarbPowerOnADojiComparesThePreviousCloseWithTheOpen()
        {
            // bar 1 is a doji (open = close 10, high 12, low 8) after a close of 9, below the open:
            // bear max(o - l, h - c) = 2, bull max(o - prev, h - l) = 4; bar 0 has no previous close
            var cache = new StudyCacheDynamic();
            cache.SetOpenSeries(new double[] { 9, 10 });
            cache.SetHighSeries(new double[] { 9, 12 });
            cache.SetLowSeries(new double[] { 9, 8 });
            cache.SetCloseSeries(new double[] { 9, 10 });
            var parms = new BearBullPowerParameters { Method = BearBullPowerType.Gimelfarb };
            Near(new[] { N, 2 }, BearPower.Calculate(cache, parms));
            Near(new[] { N, 4 }, BullPower.Calculate(cache, parms));
        }

        [Fact]
        public void ShiftArrayKeepsTheInputLength()
        {
            var x = new double[] { 1, 2, 3, 4 };
            Near(new[] { N, N, 1, 2 }, Function.ShiftArray(x, 2));
            Near(new[] { 3, 4, N, N }, Function.ShiftArray(x, -2));
        }

        [Fact]
        public void LinearRegressionWindowsReachBackOverAGap()
        {
            // period 3, the gap at index 3 widens the window by one bar: 3,2,5 and 2,5,1 as in
            // LinearRegressionSlopeAndInterceptOverTheWindow
            var x = new double[] { 1, 3, 2, N, 5, 1 };
            Near(new[] { N, N, N, N, 1, -0.5 }, LinearRegressionSlope.Calculate(x, 3));
            Near(new[] { N, N, N, N, 4 / 3.0, 11 / 3.0 }, LinearRegressionIntercept.Calculate(x, 3));
            // y = i + 1 over indexes 0..3 is fitted and drawn at the same x
            Near(new double[] { 1, 2, 3, 4, N }, LinearRegression.SimplePoint2PointRegression(new double[] { 1, 2, 3, 4, 9 }, 0, 3));
        }

        [Fact]
        public void LinearRegressionOfAFlatWindowHasSlopeZeroAndItsMean()
        {
            var x = new double[] { 2, 2, 2, 2 };
            Near(new[] { N, N, N, 0 }, LinearRegressionSlope.Calculate(x, 3));
            Near(new[] { N, N, N, 2 }, LinearRegressionIntercept.Calculate(x, 3));
            Near(new[] { N, N, N, 2 }, TimeSeriesForecast.Calculate(x, 3));
        }

        [Fact]
        public void MeldaTorNodvelleMexThresholdsSurviveALayoutLoad()
        {
            // a layout holding only the RSI oversold level; the other levels keep their defaults
            var xml = "<MeldaTorNodvelleMexParameters xmlns=\"http://schemas.datacontract.org/2004/07/SelreVel.Studies\">"
                + "<RSIOverSold>20</RSIOverSold></MeldaTorNodvelleMexParameters>";
            var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(MeldaTorNodvelleMexParameters));
            var parms = (MeldaTorNodvelleMexParameters)serializer.ReadObject(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)));
            Assert.Equal(20, parms.RSIOverSold);
            Assert.Equal(73.3, parms.RSIOverBought);
            Assert.Equal(-1.7, parms.MACDOverSold);
        }

        [Fact]
        public void TimeAndMoneyVolatilityMeasuresAGapAgainstTheAverageFound()
        {
            var parms = new TimeAndMoneyParameters { AverageType = MovingAverageType.Simple, AveragePeriod = 1, LookBack = 1 };
            // the 1-bar average is the price (hidden at index 0, a gap at 2); index 3 looks back past
            // the gap to index 1: 100 * (4 - 2) / 2 = 100, then (5 - 4) / 4 = 25 and (6 - 5) / 5 = 20 percent;
            // each p becomes sqrt(|(p * p + 50) / 50 - ((p + 50) / 50)^2|)
            var tmv = TimeAndMoneyVolatility.Calculate(new double[] { 1, 2, N, 4, 5, 6 }, parms);
            Near(new[] { N, N, N, System.Math.Sqrt(192), System.Math.Sqrt(11.25), System.Math.Sqrt(7.04) }, tmv);
        }

        [Fact]
        public void RenkoParametersReloadWithFullBoxReversalAndOpen()
        {
            // reversal and open percent are not saved; a reloaded layout must get the full box back,
            // not 0 (a 0 open amount never moves past the brick and the build never ends)
            var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(RenkoParameters));
            var stream = new System.IO.MemoryStream();
            serializer.WriteObject(stream, new RenkoParameters { BoxSize = 2 });
            stream.Position = 0;
            var loaded = (RenkoParameters)serializer.ReadObject(stream);
            Assert.Equal(2m, loaded.BoxSize);
            Assert.Equal(100, loaded.ReversalPercent);
            Assert.Equal(100, loaded.OpenPercent);
        }

        [Fact]
        public void TrueHighAndLowReachThePreviousClose()
        {
            List<double> trueHigh, trueLow;
            // bar 1 lies above the previous close 9: true low 9; bar 2 below the previous close 12:
            // true high 12; the true range is true high minus true low
            var tr = TrueRange.Calculate(new double[] { 9, 12, 10 }, new double[] { 10, 11, 11.5 }, new double[] { 8, 10, 9.5 }, out trueHigh, out trueLow);
            Near(new[] { 2, 2, 2.5 }, tr);
            Near(new double[] { 10, 11, 12 }, trueHigh);
            Near(new double[] { 8, 9, 9.5 }, trueLow);
        }

        [Fact]
        public void AverageTrueRangeSeedSkipsAGapWhereItStarts()
        {
            // period 2: the gap at the seed point pushes it back: (1+2)/2, then (1.5+3)/2, (2.25+4)/2
            Near(new[] { N, N, 1.5, 2.25, 3.125 }, AverageTrueRange.Calculate(new double[] { 1, N, 2, 3, 4 }, 2));
        }
    }
}
