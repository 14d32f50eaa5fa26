/*
 * Serves per-symbol field values from a cache through one shared instance. The constructor maps
 * each SILField to the short code that keys each symbol's inner dictionary; SetSILCache installs
 * the outer symbol dictionary, and GetSymbolFieldValue goes from symbol to field code to value,
 * converting it or falling back to default(T). Lookups and the cache swap take the same lock.
 */
using System;
using System.Collections.Generic;
using SelreVel.Framework.DataModel;

namespace SelreVel.Core.Util
{
    public sealed class SILUtils
    {
        /// <summary>
        /// Lazy builds the instance once, on the first read of Instance, in its default thread-safe
        /// mode.
        /// </summary>
        private static readonly Lazy<SILUtils> _instance = new Lazy<SILUtils>(() => new SILUtils());
        public static SILUtils Instance { get { return _instance.Value; } }

        private Dictionary<SelreVel.Framework.DataModel.SILField, string> _fieldSILMap;
        /// <summary>
        /// Symbol to a dictionary keyed by field codes such as "A" or "AN"; until SetSILCache runs
        /// it is null and every lookup returns null.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> _symbolCache;
        private object _lockMap = new object();

        private SILUtils() 
        {
            _fieldSILMap = new Dictionary<SelreVel.Framework.DataModel.SILField, string>()
            {
                {SelreVel.Framework.DataModel.SILField.ASPEN_SYMBOL_NAME, "A"}, 
                {SelreVel.Framework.DataModel.SILField.EXCHANGE_SYMBOL_NAME, "A2"}, 
                {SelreVel.Framework.DataModel.SILField.DESCRIPTION, "B"}, 
                {SelreVel.Framework.DataModel.SILField.EXCHID, "C"}, 
                {SelreVel.Framework.DataModel.SILField.ASSET_CLASS, "D"}, 
                {SelreVel.Framework.DataModel.SILField.SECURITY_TYPE, "E"}, 
                {SelreVel.Framework.DataModel.SILField.BOARDLOT, "F"}, 
                {SelreVel.Framework.DataModel.SILField.SECTOR_NUMBER, "G"}, 
                {SelreVel.Framework.DataModel.SILField.INDUSTRY_NUMBER, "H"}, 
                {SelreVel.Framework.DataModel.SILField.ISSUER_NUMBER, "I"}, 
                {SelreVel.Framework.DataModel.SILField.UNDERLYING, "J"}, 
                {SelreVel.Framework.DataModel.SILField.LASTTRADE_DATE, "K"}, 
                {SelreVel.Framework.DataModel.SILField.IS_NORMAL, "L"}, 
                {SelreVel.Framework.DataModel.SILField.IS_TRADE, "M"}, 
                {SelreVel.Framework.DataModel.SILField.IS_TRADE_TFEX, "N"}, 
                {SelreVel.Framework.DataModel.SILField.IS_UNDERLYING_DW, "O"}, 
                {SelreVel.Framework.DataModel.SILField.IS_DW, "P"}, 
                {SelreVel.Framework.DataModel.SILField.IS_COMMON_STOCK, "Q"}, 
                {SelreVel.Framework.DataModel.SILField.IS_UNDERLYING_FOREIGN, "R"}, 
                {SelreVel.Framework.DataModel.SILField.IS_SET, "S"}, 
                {SelreVel.Framework.DataModel.SILField.IS_MAI, "T"}, 
                {SelreVel.Framework.DataModel.SILField.IS_SET100, "U"}, 
                {SelreVel.Framework.DataModel.SILField.IS_SET50, "V"}, 
                {SelreVel.Framework.DataModel.SILField.IS_SETCLMV, "W"}, 
                {SelreVel.Framework.DataModel.SILField.IS_SETHD, "X"}, 
                {SelreVel.Framework.DataModel.SILField.IS_SETTHSI, "Y"}, 
                {SelreVel.Framework.DataModel.SILField.IS_SETWB, "Z"}, 
                {SelreVel.Framework.DataModel.SILField.IS_SSET, "AA"}, 
                {SelreVel.Framework.DataModel.SILField.END_DATE, "AB"}, 
                {SelreVel.Framework.DataModel.SILField.TFEX_TYPE_ID, "AC"}, 
                {SelreVel.Framework.DataModel.SILField.TFEX_ORDER, "AD"}, 
                {SelreVel.Framework.DataModel.SILField.BENEFIT, "AE"}, 
                {SelreVel.Framework.DataModel.SILField.OPTION_TYPE, "AF"}, 
                {SelreVel.Framework.DataModel.SILField.FUND_COMPANY_NAME, "AG"},
                {SelreVel.Framework.DataModel.SILField.FUND_TYPE, "AH"}, 
                {SelreVel.Framework.DataModel.SILField.FUND_CATEGORY, "AI"}, 
                {SelreVel.Framework.DataModel.SILField.FUND_CLASSIFICATION, "AJ"}, 
                {SelreVel.Framework.DataModel.SILField.FUND_RISK_LEVEL, "AK"}, 
                {SelreVel.Framework.DataModel.SILField.FUND_DIVIDEND_PAY_POLICY, "AL"}, 
                {SelreVel.Framework.DataModel.SILField.FUND_TAGS, "AM"}, 
                {SelreVel.Framework.DataModel.SILField.MULTIPLIER, "AN"}, 
            };
        }

        /// <summary>
        /// Returns null for a field with no code.
        /// </summary>
        private string MappingFieldNameCode(SelreVel.Framework.DataModel.SILField field)
        {
            lock(_lockMap)
            {
                if( _fieldSILMap.ContainsKey(field) ) return _fieldSILMap[field];
                else return null;
            }
        }

        /// <summary>
        /// Convert.ChangeType turns "12" into 12 for int, while "abc" throws FormatException, which
        /// GetSymbolFieldValue catches.
        /// </summary>
        private T ConvertFromString<T>(string str)
        {
            return (T)Convert.ChangeType(str, typeof(T));
        }

        /// <summary>
        /// A value already of type T is returned as is and a string is converted; any other type,
        /// such as a boxed long asked for as int, yields default(T), as do a missing value and any
        /// exception.
        /// </summary>
        public T GetSymbolFieldValue<T>(string symbol, SelreVel.Framework.DataModel.SILField field)
        {
            try
            {
                object valueFound = this.GetSymbolFieldValueInternal(symbol, field);
                if( valueFound != null )
                {
                    if (valueFound is T)
                    {
                        T retValue = (T)valueFound;
                        return retValue;
                    }
                    else if (valueFound is String)
                    {
                        return ConvertFromString<T>((string)valueFound);
                    }
                }
            }
            catch (Exception) {}
            return default(T);
        }

        private object GetSymbolFieldValueInternal(string symbol, SelreVel.Framework.DataModel.SILField field)
        {
            if (_symbolCache != null && !String.IsNullOrEmpty(symbol))
            {
                // A null code makes ContainsKey throw ArgumentNullException, which the public
                // caller turns into default(T).
                string fieldName = this.MappingFieldNameCode(field);

                lock (_lockMap)
                {
                    if (_symbolCache.ContainsKey(symbol))
                    {
                        Dictionary<string, object> fieldValues = _symbolCache[symbol];

                        if (fieldValues != null && fieldValues.ContainsKey(fieldName))
                        {
                            return fieldValues[fieldName];
                        }
                    }
                }
            }
            return null;
        }

        public List<string> GetFilteredSymbols(SelreVel.Framework.DataModel.SILField field, object value)
        {
            return null;
        }

        /// <summary>
        /// The given dictionary itself is kept, not a copy, so later changes the caller makes to it
        /// show up in lookups; passing null makes every lookup return default(T).
        /// </summary>
        public void SetSILCache(Dictionary<string, Dictionary<string, object>> symbolCache)
        {
            lock (_lockMap)
            {
                _symbolCache = symbolCache;
            }
        }
    }
}
