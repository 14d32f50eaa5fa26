/*
 * Builds and holds one shared, lazily created map from InstField.Vals members to the suffix
 * strings that AMExtSymbolController appends to symbols. Init fills the map from the public string
 * fields, and three getters read it: one for any mapped field, and two restricted to the DW and
 * warrant subsets. The setters change entries at run time; changing a public string field after
 * Init does not change the map. GetActualRankingSymbol reads the suffix and prefix fields directly
 * rather than through the map.
 */
using SelreVel.Core.API.Instruments;
using System;
using System.Collections.Generic;
using ELNODOR.ChartAdapter;
using NORRORIX;
using SelreVel.Core;

namespace ELNODOR.QuoteAdapter
{
    /// <summary>
    /// Singleton for look-up suffix mapping for Extension field.
    /// </summary>
    public class ExtSymbolSuffix
    {
        /// <summary>
        /// Created on the first access to Instance and never replaced afterwards.
        /// </summary>
        static ExtSymbolSuffix _instance = null;
        static object _instanceLock = new object();

        private Dictionary<InstField.Vals, string> _suffixMapping;
        /// <summary>
        /// Several fields share one value (for example DELTA, GEARING, SENSITIVITY and
        /// EFFECTIVE_GEARING), so those fields produce the same extension symbol.
        /// </summary>
        public string MONEYNESS = "PMN";
        public string PCT_MONEYNESS = "PMN";
        public string ALL_IN_PREMIUM = "AIPX";
        public string INTRINSIC = "AIPX";
        public string EFFECTIVE_GEARING = "DELX";
        public string GEARING = "DELX";
        public string DELTA = "DELX";
        public string SENSITIVITY = "DELX";
        public string IMPLIED_VOL = "IV";
        public string TIME_DECAY = "TD";
        /// <summary>
        /// The three RANKING prefixes are matched against the main symbol in GetActualRankingSymbol
        /// to choose which suffix to strip.
        /// </summary>
        public string RANKING_EXTENSION_PREFIX = "SETDX";
        public string RANKING_PMN_PREFIX = "SETDWITM";
        public string RANKING_DELX_PREFIX = "SETDWHG";

        /// <summary>
        /// Default constructor
        /// </summary>
        private ExtSymbolSuffix()
        {
        }

        /// <summary>
        /// Accessor for the singleton instance.
        /// </summary>
        public static ExtSymbolSuffix Instance
        {
            get
            {
                // Every access takes the lock, not just the first, so concurrent first calls still
                // create exactly one instance.
                lock (_instanceLock)
                {
                    if (_instance == null)
                    {
                        _instance = new ExtSymbolSuffix();
                        // Init runs inside the lock, before the instance is returned, so no caller
                        // sees an empty map.
                        _instance.Init();  
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// Accessor for the suffix mapping data structure.
        /// </summary>
        public Dictionary<InstField.Vals, string> SuffixMapping
        {
            get {
                return _suffixMapping;
            }
        }

        /// <summary>
        /// Initialize the mappings
        /// </summary>
        public void Init()
        {
            // Init is public; calling it again rebuilds the map from the current field values and
            // discards changes made with SetSuffixExtension.
            _suffixMapping = new Dictionary<InstField.Vals, string>();

            _suffixMapping.Add(InstField.Vals.INTRINSIC, INTRINSIC);
            _suffixMapping.Add(InstField.Vals.MONEYNESS, MONEYNESS);
            _suffixMapping.Add(InstField.Vals.PCT_MONEYNESS, PCT_MONEYNESS);
            _suffixMapping.Add(InstField.Vals.ALL_IN_PREMIUM, ALL_IN_PREMIUM);
            _suffixMapping.Add(InstField.Vals.EFFECTIVE_GEARING, EFFECTIVE_GEARING);
            _suffixMapping.Add(InstField.Vals.GEARING, GEARING);
            _suffixMapping.Add(InstField.Vals.DELTA, DELTA);
            _suffixMapping.Add(InstField.Vals.SENSITIVITY, SENSITIVITY);
            _suffixMapping.Add(InstField.Vals.IMPLIED_VOL, IMPLIED_VOL);
            _suffixMapping.Add(InstField.Vals.TIME_DECAY, TIME_DECAY);
        }

        /// <summary>
        /// Returns the suffix extension for input FieldId
        /// </summary>
        /// <returns></returns>
        public string GetSuffixExtension(int fieldId)
        {
            System.Type enumType = typeof(InstField.Vals);
            // An id outside InstField.Vals returns null, and so does a defined field with no
            // entry. FilterExtensionFields treats a null result as an ordinary field.
            if (Enum.IsDefined(enumType, fieldId))
            {
                if (_suffixMapping.ContainsKey((InstField.Vals)fieldId))
                {
                    return _suffixMapping[(InstField.Vals)fieldId];
                }
            }
            return null;  // no stated FieldID
        }

        /// <summary>
        /// Returns the suffix extension for input FieldId.
        /// Only respects subset of fields which apply to DW contract only.
        /// </summary>
        /// <returns></returns>
        public string GetDwSuffixExtension(int fieldId)
        {
            System.Type enumType = typeof(InstField.Vals);
            if (Enum.IsDefined(enumType, fieldId))
            {
                // All ten fields filled by Init are accepted here; a field added later through
                // SetSuffixExtension still returns null, because it is not in the switch.
                switch ((InstField.Vals)fieldId)
                {
                    // for DWs
                    case InstField.Vals.INTRINSIC:
                    case InstField.Vals.MONEYNESS:
                    case InstField.Vals.PCT_MONEYNESS:
                    case InstField.Vals.ALL_IN_PREMIUM:
                    case InstField.Vals.EFFECTIVE_GEARING:
                    case InstField.Vals.GEARING:
                    case InstField.Vals.DELTA:
                    case InstField.Vals.SENSITIVITY:
                    case InstField.Vals.IMPLIED_VOL:
                    case InstField.Vals.TIME_DECAY:
                        // Guards against a missing entry, since the dictionary is exposed through
                        // SuffixMapping and can be changed by callers.
                        if (_suffixMapping.ContainsKey((InstField.Vals)fieldId))
                        {
                            return _suffixMapping[(InstField.Vals)fieldId];
                        }
                        break;
                }
            }
            return null;  // no stated FieldID
        }

        /// <summary>
        /// Returns the suffix extension for input FieldId.
        /// Only respects subset of fields which apply to Warrant only.
        /// </summary>
        /// <returns></returns>
        public string GetWarrantSuffixExtension(int fieldId)
        {
            System.Type enumType = typeof(InstField.Vals);
            if (Enum.IsDefined(enumType, fieldId))
            {
                // Seven fields qualify: MONEYNESS, PCT_MONEYNESS and TIME_DECAY are excluded, so
                // warrants get no extension symbol for them.
                switch ((InstField.Vals)fieldId)
                {
                    // for Warrants
                    case InstField.Vals.INTRINSIC:
                    case InstField.Vals.ALL_IN_PREMIUM:
                    case InstField.Vals.EFFECTIVE_GEARING:
                    case InstField.Vals.GEARING:
                    case InstField.Vals.DELTA:
                    case InstField.Vals.SENSITIVITY:
                    case InstField.Vals.IMPLIED_VOL:
                        if (_suffixMapping.ContainsKey((InstField.Vals)fieldId))
                        {
                            return _suffixMapping[(InstField.Vals)fieldId];
                        }
                        break;
                }
            }
            return null;  // no stated FieldID
        }

        /// <summary>
        /// sets the suffix extension for input FieldId
        /// </summary>
        /// <param name="fieldId"></param>
        /// <param name="suffix"></param>
        public void SetSuffixExtension(int fieldId, string suffix)
        {
            // Replaces or adds an entry; an undefined id is ignored silently. Storing a null
            // suffix makes GetSuffixExtension return null, so FilterExtensionFields then keeps
            // that field as an ordinary one.
            System.Type enumType = typeof(InstField.Vals);
            if (Enum.IsDefined(enumType, fieldId))
            {
                InstField.Vals EnumField = (InstField.Vals)fieldId;
                if (_suffixMapping.ContainsKey(EnumField))
                {
                    _suffixMapping[EnumField] = suffix;
                }
                else
                {
                    _suffixMapping.Add(EnumField, suffix);
                }
            }
        }

        /// <summary>
        /// sets the suffix extension for input field name
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="suffix"></param>
        public void SetSuffixExtension(string fieldName, string suffix)
        {
            InstField.Vals enumField;
            // TryParse matches names case-sensitively and also accepts numeric strings. A number
            // that is not a defined member is then rejected by the int overload's IsDefined check.
            if( Enum.TryParse<InstField.Vals>(fieldName, out enumField) )
            {
                SetSuffixExtension( (int)enumField, suffix );
            }
        }
    }
}
