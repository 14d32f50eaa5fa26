/*
 * Static helpers that feed startup configuration into the charting and storage layers. CleanJson
 * normalizes raw JSON text. SetSILCache parses such text into a two-level dictionary that maps a
 * row key to a field map, and passes it to SILUtils.Instance.SetSILCache. Every other method
 * forwards one value unchanged to a static setter on ChartConfig, InstrumentData, BarWidthVal,
 * BarConflationAdmin or SQLiteManager, so their effect and any order of calls depend on those
 * classes.
 */
using SelreVel.Charts;
using SelreVel.Core;
using SelreVel.Core.API.TSC;
using SelreVel.Core.BaseCache;
using SelreVel.Core.BaseCache.BarCacheHandler;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLiteEntity;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ELNODOR.ChartAdapter
{
    /// <summary>
    /// Holds no state of its own; every member is static.
    /// </summary>
    public class AGConfigUtil
    {
        /// <summary>
        /// Regex.Unescape runs first, so escape sequences such as \n or \" in the raw text become
        /// real characters before carriage returns and line feeds are turned into spaces and the
        /// ends are trimmed.
        /// </summary>
        public static string CleanJson(string raw)
        {
            string result = Regex.Unescape(raw)
                .Replace("\r", " ")
                .Replace("\n", " ")
                .Trim();

            // Drops a comma that sits just before a closing brace or bracket; for example {"a":1,
            // } becomes {"a":1}, and [1,2,] becomes [1,2] on the next line.
            result = Regex.Replace(result, @",\s*}", "}");
            result = Regex.Replace(result, @",\s*]", "]");

            return result;
        }

        /// <summary>
        /// Accepts two shapes: an object with a Results array of row objects, each keyed by its A
        /// field, or an object whose object-valued properties are rows keyed by property name. Null
        /// or empty input does nothing. A parse or cast failure is written to the console and
        /// swallowed, and no dictionary is handed over when it happens during parsing.
        /// </summary>
        public static void SetSILCache(string jsonString)
        {
            try
            {
                if (!string.IsNullOrEmpty(jsonString))
                {
                    JObject jObj = JObject.Parse(jsonString);
                    if (jObj.Type == JTokenType.Object)
                    {
                        Dictionary<string, Dictionary<string, object>> silcache = new Dictionary<string, Dictionary<string, object>>();

                        if (jObj.ContainsKey("Results"))
                        {
                            // Each array element is cast to JObject; an element that is not an
                            // object throws and ends the whole call through the catch below.
                            foreach (JObject item in (JArray)jObj["Results"])
                            {
                                // Set only when the row has an A property, and the A value is also
                                // kept in the field map like any other field; rows with the same
                                // key replace earlier ones in silcache.
                                string keyId = string.Empty;
                                Dictionary<string, object> pairValues = new Dictionary<string, object>();

                                foreach (var pair in item.Properties())
                                {
                                    string key = pair.Name;
                                    JToken value = pair.Value;

                                    if (key == "A")
                                        keyId = value.ToString();

                                    object obj = null;
                                    // Primitive tokens become matching CLR values: integers as
                                    // long, floats as double, plus bool, DateTime and string. JSON
                                    // null stays null, and arrays or nested objects are stored as
                                    // their JSON text. For example {"A":"X1","N":3,"P":1.5} yields
                                    // key X1 mapped to A="X1", N=3L, P=1.5.
                                    if (value.Type == JTokenType.Integer)
                                    {
                                        obj = value.Value<long>();
                                    }
                                    else if (value.Type == JTokenType.Float)
                                    {
                                        obj = value.Value<double>();
                                    }
                                    else if (value.Type == JTokenType.Boolean)
                                    {
                                        obj = value.Value<bool>();
                                    }
                                    else if (value.Type == JTokenType.Date)
                                    {
                                        obj = value.Value<DateTime>();
                                    }
                                    else if (value.Type == JTokenType.String)
                                    {
                                        obj = value.Value<string>();
                                    }
                                    else if (value.Type == JTokenType.Null)
                                    {
                                        obj = null;
                                    }
                                    else
                                    {
                                        obj = value.ToString();
                                    }

                                    pairValues[key] = obj;
                                }

                                silcache[keyId] = pairValues;
                            }

                            // An empty Results array leaves the SIL cache untouched.
                            if (silcache.Count > 0)
                                SILUtils.Instance.SetSILCache(silcache);
                        }
                        else
                        {
                            // Top-level properties whose values are not objects (numbers, strings,
                            // arrays) are ignored; each object-valued property becomes a row keyed
                            // by its name, so {"X1":{"N":3}} gives X1 mapped to N=3L.
                            foreach (JProperty prop in jObj.Properties())
                            {
                                if (prop.Value.Type == JTokenType.Object)
                                {
                                    string keyId = prop.Name;
                                    Dictionary<string, object> pairValues = new Dictionary<string, object>();

                                    foreach (var pair in ((JObject)prop.Value).Properties())
                                    {
                                        string key = pair.Name;
                                        JToken value = pair.Value;

                                        object obj = null;
                                        // Same token-to-value mapping as in the Results branch.
                                        if (value.Type == JTokenType.Integer)
                                        {
                                            obj = value.Value<long>();
                                        }
                                        else if (value.Type == JTokenType.Float)
                                        {
                                            obj = value.Value<double>();
                                        }
                                        else if (value.Type == JTokenType.Boolean)
                                        {
                                            obj = value.Value<bool>();
                                        }
                                        else if (value.Type == JTokenType.Date)
                                        {
                                            obj = value.Value<DateTime>();
                                        }
                                        else if (value.Type == JTokenType.String)
                                        {
                                            obj = value.Value<string>();
                                        }
                                        else if (value.Type == JTokenType.Null)
                                        {
                                            obj = null;
                                        }
                                        else
                                        {
                                            obj = value.ToString();
                                        }

                                        pairValues[key] = obj;
                                    }

                                    silcache[keyId] = pairValues;
                                }
                            }
                        }

                        // An object with no object-valued properties produces an empty dictionary,
                        // and nothing is handed over.
                        if (silcache.Count > 0)
                            SILUtils.Instance.SetSILCache(silcache);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors go only to standard output; callers get no signal that the cache was not
                // set.
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// This and the setters below pass their argument on unchanged; when the value takes effect
        /// depends on when the receiving class reads it.
        /// </summary>
        public static void setBuildBarDayFromMTAB(bool flag)
        {
            ChartConfig.BuildBarDayFromMTAB = flag;
        }

        public static void setLotVolumeExchanges(IList<int> exchNumList)
        {
            InstrumentData.setLotVolumeExchanges(exchNumList);
        }

        public static void setWarrantOrDWExchanges(IList<int> exchNumList)
        {
            InstrumentData.setWarrantOrDWExchanges(exchNumList);
        }

        public static void setDefaultBarWidth(BarWidthVal.BarWidthType type, int width)
        {
            BarWidthVal.SetDefaultBarWidth(type, width);
        }

        public static void setBarConflationInterval(int secondInterval)
        {
            // Widened to long to match ConflateRateInSec; no range check is made, so zero or
            // negative values reach it as given.
            BarConflationAdmin.ConflateRateInSec = (long)secondInterval;
        }

        /// <summary>
        /// The SQLite settings below are also passed to SQLiteManager without validation.
        /// </summary>
        public static void SetTSSApplicationDataPath(string appDataPath)
        {
            SQLiteManager.SetApplicationDataPath(appDataPath);
        }

        public static void SetTSSSymbolsPerFile(int maxSymbolsPerFile)
        {
            SQLiteManager.SetMaxSymbolsInFile(maxSymbolsPerFile);
        }

        public static void SetTSSMaxSymbolsInCache(int maxSymbolsInCache)
        {
            SQLiteManager.SetMaxSymbolsInCache(maxSymbolsInCache);
        }

        public static void SetTSSMaxBarsInCache(int maxBarsInCache)
        {
            SQLiteManager.SetMaxBarsInCache(maxBarsInCache);
        }
    }
}
