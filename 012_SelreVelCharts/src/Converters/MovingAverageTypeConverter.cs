/*
 * Maps between MovingAverageType values and short text keys through a static dictionary of twelve
 * pairs, filled by the static constructor before first use. Both directions fall back to Simple
 * and "simple" when nothing matches.
 */
using System;
using System.Collections.Generic;
using SelreVel.Studies;

namespace SelreVel.Charts.Converters
{
    public class MovingAverageTypeConverter
    {
        /// <summary>
        /// Not every key is the lowercase enum name: NoLagExponential is "nolag", DoubleExponential
        /// is "double", TripleExponential is "triple" and WildersSmoothing is "wilder". Stored
        /// strings must use these exact keys.
        /// </summary>
        static MovingAverageTypeConverter()
        {
            dictionary = new Dictionary<String, MovingAverageType>();
            dictionary.Add("simple", MovingAverageType.Simple);
            dictionary.Add("modified", MovingAverageType.Modified);
            dictionary.Add("exponential", MovingAverageType.Exponential);
            dictionary.Add("weighted", MovingAverageType.Weighted);
            dictionary.Add("hamweight", MovingAverageType.HamWeight);
            dictionary.Add("nolag", MovingAverageType.NoLagExponential);
            dictionary.Add("double", MovingAverageType.DoubleExponential);
            dictionary.Add("triple", MovingAverageType.TripleExponential);
            dictionary.Add("adaptive", MovingAverageType.Adaptive);
            dictionary.Add("leastsquares", MovingAverageType.LeastSquares);
            dictionary.Add("triangular", MovingAverageType.Triangular);
            dictionary.Add("wilder", MovingAverageType.WildersSmoothing);
        }

        public static string ToString(MovingAverageType value)
        {
            // Scans the twelve pairs in order. A value absent from the table returns "simple",
            // which ToType maps back to Simple.
            foreach (var item in dictionary)
            {
                if (item.Value.Equals(value))
                {
                    return item.Key;
                }
            }

            return "simple";
        }

        public static MovingAverageType ToType(string key)
        {
            MovingAverageType value;

            // Needs an exact, case-sensitive match. For example, "Simple" and "sma" both fall back
            // to MovingAverageType.Simple.
            if(!dictionary.TryGetValue(key, out value))
            {
                value = MovingAverageType.Simple;
            }

            return value;
        }
        
        private static Dictionary<String, MovingAverageType> dictionary;
    }
}
