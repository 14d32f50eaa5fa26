/*
 * Library of series functions for scripts; FormulaStudy registers an instance as the host object
 * fn. Each method converts the script's argument with FormulaUtils.ConvertArray and passes the
 * list to a calculation class from SelreVel.Studies, returning its result. A script therefore
 * writes fn.mavg(close, 10) and gets a new series back.
 */
using SelreVel.Studies;
using System;
using System.Collections.Generic;

namespace SelreVel.Formulas
{
    public class Functions
    {

        // List Functions


        public List<double> abs(Object input)
        {
            // abs alone declares List<double> as its return type; the others return IList<double>.
            IList<double> list = FormulaUtils.ConvertArray(input);
            return Function.Abs(list);
        }

        public IList<double> rmax(Object input, int period)
        {
            IList<double> list = FormulaUtils.ConvertArray(input);
            return Function.RMax(list, period);
        }

        public IList<double> rmin(Object input, int period)
        {
            IList<double> list = FormulaUtils.ConvertArray(input);
            return Function.RMin(list, period);
        }

        public IList<double> pow(Object input, double power)
        {
            IList<double> list = FormulaUtils.ConvertArray(input);
            return Function.Power(list, power);
        }

        // Averages

        public IList<double> avg(Object input1, Object input2)
        {
            // Both inputs are converted separately and passed together as a two-element array.
            return Average.CalculateAverage(new IList<double>[] { FormulaUtils.ConvertArray(input1), FormulaUtils.ConvertArray(input2) });
        }

        // Indicators

        public IList<double> dev(Object input, int period)
        {
            IList<double> list = FormulaUtils.ConvertArray(input);
            // period is passed twice to StandardDeviation.Calculate, along with false.
            return StandardDeviation.Calculate(list, period, period, false);
        }

        public IList<double> savg(Object input, int period)
        {
            IList<double> list = FormulaUtils.ConvertArray(input);
            // The moving averages here differ only in the MovingAverageType chosen: savg Modified,
            // mavg Simple, eavg Exponential, wavg Weighted, havg HamWeight, navg NoLagExponential,
            // aavg Adaptive, wmma WildersSmoothing. All of them pass false as the last argument.
            return MovingAverage.CalculateMovingAverage(list, MovingAverageType.Modified, period, false);
        }

        public IList<double> mavg(Object input, int period)
        {
            IList<double> list = FormulaUtils.ConvertArray(input);
            return MovingAverage.CalculateMovingAverage(list, MovingAverageType.Simple, period, false);
        }

        public IList<double> eavg(Object input, int period)
        {
            IList<double> list = FormulaUtils.ConvertArray(input);
            return MovingAverage.CalculateMovingAverage(list, MovingAverageType.Exponential, period, false);
        }

        public IList<double> wavg(Object input, int period)
        {
            IList<double> list = FormulaUtils.ConvertArray(input);
            return MovingAverage.CalculateMovingAverage(list, MovingAverageType.Weighted, period, false);
        }

        public IList<double> havg(Object input, int period)
        {
            IList<double> list = FormulaUtils.ConvertArray(input);
            return MovingAverage.CalculateMovingAverage(list, MovingAverageType.HamWeight, period, false);
        }

        public IList<double> navg(Object input, int period)
        {
            IList<double> list = FormulaUtils.ConvertArray(input);
            return MovingAverage.CalculateMovingAverage(list, MovingAverageType.NoLagExponential, period, false);
        }

        public IList<double> aavg(Object input, int period)
        {
            IList<double> list = FormulaUtils.ConvertArray(input);
            return MovingAverage.CalculateMovingAverage(list, MovingAverageType.Adaptive, period, false);
        }

        public IList<double> wmma(Object input, int period)
        {
            IList<double> list = FormulaUtils.ConvertArray(input);
            return MovingAverage.CalculateMovingAverage(list, MovingAverageType.WildersSmoothing, period, false);
        }

        public IList<double> mom(Object input, int period)
        {
            IList<double> list = FormulaUtils.ConvertArray(input);
            // mom and rsi take only the series and a period, with no type or flag.
            return Momentum.Calculate(list, period);
        }

        public IList<double> rsi(Object input, int period)
        {
            IList<double> list = FormulaUtils.ConvertArray(input);
            return RelativeStrengthIndex.Calculate(list, period);
        }
    }
}
