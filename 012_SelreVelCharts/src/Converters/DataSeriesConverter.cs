/*
 * Maps between DataSeries values and lowercase text keys through one static dictionary, which the
 * static constructor fills before first use. Both directions fall back to close when no match is
 * found.
 */
using System;
using System.Collections.Generic;
using SelreVel.Studies;

namespace SelreVel.Charts.Converters
{
    public class DataSeriesConverter
    {
        static DataSeriesConverter()
        {
            dictionary = new Dictionary<String, DataSeries>();
            dictionary.Add("high", DataSeries.High);
            dictionary.Add("low", DataSeries.Low);
            dictionary.Add("open", DataSeries.Open);
            dictionary.Add("close", DataSeries.Close);
            dictionary.Add("midpoint", DataSeries.MidPoint);
            dictionary.Add("average", DataSeries.Average);
            dictionary.Add("firststudy", DataSeries.FirstStudy);
        }

        public static string ToString(DataSeries value)
        {
            // Searches the seven pairs by value. A value with no entry yields "close", so
            // ToDataSeries(ToString(x)) gives Close rather than x for such a value.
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

            // Lookup is case-sensitive, so "High" is not found and gives Close. A null key makes
            // TryGetValue throw.
            if(!dictionary.TryGetValue(key, out value))
            {
                value = DataSeries.Close;
            }

            return value;
        }
        
        private static Dictionary<String, DataSeries> dictionary;
    }
}
