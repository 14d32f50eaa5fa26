using System;
using System.Collections.Generic;
using SelreVel.Studies;

namespace SelreVel.Charts.Converters
{
    /// <summary>
    /// Maps the lowercase price series names used by clients to DataSeries values and back.
    /// </summary>
    public class DataSeriesConverter
    {
        static DataSeriesConverter()
        {
            dictionary = new Dictionary<String, DataSeries>();
            dictionary.Add("high", DataSeries.HIGH);
            dictionary.Add("low", DataSeries.LOW);
            dictionary.Add("open", DataSeries.OPEN);
            dictionary.Add("close", DataSeries.CLOSE);
            dictionary.Add("midpoint", DataSeries.MIDPOINT);
            dictionary.Add("average", DataSeries.AVERAGE);
            dictionary.Add("firststudy", DataSeries.FIRST_STUDY);
        }

        /// <summary>
        /// Reverse lookup by linear scan; a value with no name, such as one not in the table, comes
        /// back as "close".
        /// </summary>
        public static string ToString(DataSeries value)
        {
            foreach (var item in dictionary)
            {
                if (item.Value.Equals(value))
                {
                    return item.Key;
                }
            }

            return "close";
        }

        public static DataSeries ToDataSeries(string key)
        {
            DataSeries value;

            // Unknown keys fall back to CLOSE; a null key makes TryGetValue throw rather than fall
            // back.
            if(!dictionary.TryGetValue(key, out value))
            {
                value = DataSeries.CLOSE;
            }

            return value;
        }
        
        private static Dictionary<String, DataSeries> dictionary;
    }
}
