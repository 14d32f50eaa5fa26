using System;
using System.Collections.Generic;
using SelreVel.Studies;

namespace SelreVel.Charts.Converters
{
    /// <summary>
    /// Maps the lowercase moving average type names used by clients to MovingAverageType values and
    /// back.
    /// </summary>
    public class MovingAverageTypeConverter
    {
        static MovingAverageTypeConverter()
        {
            dictionary = new Dictionary<String, MovingAverageType>();
            dictionary.Add("simple", MovingAverageType.SIMPLE);
            dictionary.Add("modified", MovingAverageType.MODIFIED);
            dictionary.Add("exponential", MovingAverageType.EXPONENTIAL);
            dictionary.Add("weighted", MovingAverageType.WEIGHTED);
            dictionary.Add("hamweight", MovingAverageType.HAM_WEIGHTED);
            dictionary.Add("nolag", MovingAverageType.NO_LAG);
            dictionary.Add("double", MovingAverageType.DOUBLE_EXP_SMOOTHED);
            dictionary.Add("triple", MovingAverageType.TRIPLE_EXP_SMOOTHED);
            dictionary.Add("adaptive", MovingAverageType.ADAPTIVE);
            dictionary.Add("leastsquares", MovingAverageType.LEAST_SQUARES);
            dictionary.Add("triangular", MovingAverageType.TRIANGULAR);
            dictionary.Add("wilder", MovingAverageType.WILDER);
        }

        /// <summary>
        /// Linear scan of the table; a value that has no name comes back as "simple".
        /// </summary>
        public static string ToString(MovingAverageType value)
        {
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

            // Unknown keys fall back to SIMPLE; a null key makes TryGetValue throw.
            if(!dictionary.TryGetValue(key, out value))
            {
                value = MovingAverageType.SIMPLE;
            }

            return value;
        }
        
        private static Dictionary<String, MovingAverageType> dictionary;
    }
}
