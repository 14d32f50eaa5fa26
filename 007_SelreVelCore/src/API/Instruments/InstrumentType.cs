using System;
using System.Collections.Generic;
using System.Collections;
using System.Resources;
using SelreVel.Core.API.Main;


namespace SelreVel.Core.API.Instruments
{
    /// <summary>
    /// An instrument type returned from the server.
    /// </summary>
    public class InstrumentType : IComparable
    {
        #region fields

        /// <summary>The new types are name only. The type flags are used by JAcc.</summary>
        internal const int T_UNK = 0x0;
        /// <summary>
        /// Values 0x1 to 0xf and 0x10 are plain codes, not bits; only T_PUT (0x40) and T_OPT (0x80)
        /// act as flags that are OR'ed onto a base code.
        /// </summary>
        internal const int T_FUT = 0x1;
        internal const int T_STK = 0x2;
        internal const int T_FX = 0x3;
        internal const int T_NOTE = 0x4;
        internal const int T_MORT = 0x5;
        internal const int T_IX = 0x6;
        internal const int T_PFD = 0x7;
        internal const int T_BOND = 0x8;
        internal const int T_MUT = 0x9;
        internal const int T_MM = 0xa;
        internal const int T_FUND = 0xb;
        internal const int T_CASH = 0xc;
        internal const int T_SPREAD = 0xd;
        internal const int T_MUNI = 0xe;
        internal const int T_SWAP = 0xf;
        internal const int T_ETF = 0x10;
        /// <summary>
        /// 0x1e is 30 and shares the low bits 0x2, 0x4, 0x8 and 0x10 with other codes, so it can
        /// only be tested by equality, never with a mask.
        /// </summary>
        internal const int T_CONT = 0x1e;
        internal const int T_FWD = 0x20;
        internal const int T_PUT = 0x40;
        internal const int T_OPT = 0x80;
        /// <summary>
        /// 65535 has every low bit set, including T_OPT and T_PUT, so IsOpt and Expires exclude it
        /// by name before they test any mask.
        /// </summary>
        internal const int T_JACC_PSEUDO = 65535;

        // Note these are unique (not additive).
        internal const int T_FUT_OPT = T_FUT | T_OPT;
        /// <summary>
        /// Example: T_STK_OPT is 0x2 | 0x80 = 0x82, and adding T_PUT gives 0xC2 for a stock put.
        /// </summary>
        internal const int T_STK_OPT = T_STK | T_OPT;
        internal const int T_FX_OPT = T_FX | T_OPT;
        internal const int T_IX_OPT = T_IX | T_OPT;
        internal const int T_NOTE_OPT = T_NOTE | T_OPT;
        internal const int T_CASH_OPT = T_CASH | T_OPT;
        /// <summary>
        /// 44 is 0x2C, which has neither the T_OPT nor the T_PUT bit, so it is never reported as an
        /// option.
        /// </summary>
        internal const int T_PLATTS = 44;
        /// <summary>Type bits of futures and options, the types with open interest.</summary>
        internal const int DERIVATIVE = T_FUT | T_OPT;
        /// <summary>Data the client loads itself (apply bars) sits on pseudo contracts.</summary>
        internal const int BATCH = T_JACC_PSEUDO;

        /// <summary>
        /// This must be declared before the static instances below, because static fields
        /// initialize in text order and every constructor call adds to this map.
        /// </summary>
        private static IDictionary<int, InstrumentType> typeMap = new Dictionary<int, InstrumentType>();

        private string invariantName;
        private string displayName;
        private int type;

        /// <summary>
        /// Each type code must appear only once here; Dictionary.Add throws on a duplicate key,
        /// which would make the type initializer fail.
        /// </summary>
        public static InstrumentType UNKNOWN = new InstrumentType("Unknown", T_UNK);
        public static InstrumentType FUTURE = new InstrumentType("Future", T_FUT);
        public static InstrumentType STOCK = new InstrumentType("Stock", T_STK);
        public static InstrumentType FX = new InstrumentType("Fx", T_FX);
        public static InstrumentType NOTE = new InstrumentType("Note", T_NOTE);
        public static InstrumentType MORT = new InstrumentType("Mort", T_MORT);
        public static InstrumentType IX = new InstrumentType("Index", T_IX);
        public static InstrumentType PFD = new InstrumentType("PfdStk", T_PFD);
        public static InstrumentType BOND = new InstrumentType("Bond", T_BOND);
        public static InstrumentType MUT = new InstrumentType("Mut", T_MUT);
        public static InstrumentType MM = new InstrumentType("MM", T_MM);
        public static InstrumentType FUND = new InstrumentType("Fund", T_FUND);
        public static InstrumentType CASH = new InstrumentType("Cash", T_CASH);
        public static InstrumentType SPREAD = new InstrumentType("Spread", T_SPREAD);
        public static InstrumentType MUNI = new InstrumentType("Muni", T_MUNI);
        public static InstrumentType SWAP = new InstrumentType("Swap", T_SWAP);
        public static InstrumentType ETF = new InstrumentType("ETF", T_ETF);
        public static InstrumentType CONT = new InstrumentType("Cont", T_CONT);
        public static InstrumentType FWD = new InstrumentType("Fwd", T_FWD);
        public static InstrumentType PSEUDO = new InstrumentType("Pseudo", T_JACC_PSEUDO);
        public static InstrumentType FUT_CALL = new InstrumentType("FutCall", T_FUT_OPT);
        public static InstrumentType FUT_PUT = new InstrumentType("FutPut", T_FUT_OPT | T_PUT);
        public static InstrumentType STK_CALL = new InstrumentType("StkCall", T_STK_OPT);
        public static InstrumentType STK_PUT = new InstrumentType("StkPut", T_STK_OPT | T_PUT);
        public static InstrumentType FX_CALL = new InstrumentType("FxCall", T_FX_OPT);
        public static InstrumentType FX_PUT = new InstrumentType("FxPut", T_FX_OPT | T_PUT);
        public static InstrumentType IX_CALL = new InstrumentType("IdxCall", T_IX_OPT);
        public static InstrumentType IX_PUT = new InstrumentType("IdxPut", T_IX_OPT | T_PUT);
        public static InstrumentType NOTE_CALL = new InstrumentType("NoteCall", T_NOTE_OPT);
        public static InstrumentType NOTE_PUT = new InstrumentType("NotePut", T_NOTE_OPT | T_PUT);
        public static InstrumentType CASH_CALL = new InstrumentType("CashCall", T_CASH_OPT);
        public static InstrumentType CASH_PUT = new InstrumentType("CashPut", T_CASH_OPT | T_PUT);
        public static InstrumentType PLATTS = new InstrumentType("Platts", T_PLATTS);

        #endregion fields

        #region constructors

        /// <summary>
        /// Private, so the only registered types are the static fields; getInstrument builds others
        /// but does not register them.
        /// </summary>
        private InstrumentType(String invariantName, int type)
        {
            this.invariantName = invariantName;
            // The invariant name stands in as the display name until BuildLocalizedDescriptors
            // finds a resource for it.
            this.displayName = invariantName; // to be replaced later when resources are loaded
            this.type = type;

            // Due to the enumeration-like nature of this class,
            // each instance which is created during static classloading
            // should be registered individually.
            typeMap.Add(type, this);
        }

        #endregion constructors

        #region public methods

        /// <summary>
        /// Returns desciptive string for this InstrumentType.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return displayName;
        }

        #endregion public methods

        #region public properties

        /// <summary>The mask integer type.</summary>
        public int Type
        {
            get
            {
                return type;
            }
        }

        /// <summary>
        /// The invariant string representation of this type. This
        /// invariant string (unlike the ToString results) is not culture
        /// specific (is locale independent) and can be safely persisted
        /// to xml files. Never change this value, or the change will
        /// break any xml file that holds a reference to this object.
        /// </summary>
        public string InvariantName
        {
            get
            {
                return invariantName;
            }
        }

        /// <summary>
        /// A friendly display string  based upon the current culture info (not locale independent).
        /// </summary>
        public string DisplayName
        {
            get
            {
                return displayName;
            }
        }

        #endregion public properties

        #region internals

        /// <summary>
        /// Return instrument level for type parameter. If no instrument 
        /// exists for this level, then a level will be constructed
        /// and returned.
        /// </summary>
        /// <param name="type">an int reprsenting level.</param>
        /// <returns>an instrument reprsenting level.</returns>
        public static InstrumentType getInstrument(int type)
        {
            // An unknown code gets a hex invariant name; for example, 300 becomes "12C".
            InstrumentType value;

            if (!typeMap.TryGetValue(type, out value))
            {
                // if there is no dude for this type,
                // then build (but do not register) one
                // that functions like one of the standard types.
                value = new InstrumentType(String.Format("{0:X}", type), type);
            }

            return value;
        }

        public static ICollection<InstrumentType> GetAllInstrumentTypes()
        {
            // This is a live view of the map's values, not a copy, so it grows when getInstrument
            // adds a type.
            return typeMap.Values;
        }

        /// <summary>
        /// Compares display names exactly and case-sensitively, so the result depends on the
        /// current UI culture; returns null when nothing matches.
        /// </summary>
        public static InstrumentType GetByDisplayName(string displayName)
        {
            foreach (KeyValuePair<int, InstrumentType> kvPair in typeMap)
            {
                InstrumentType instTypeVal = kvPair.Value;

                // If two types share one localized name, whichever the map enumerates first is
                // returned.
                if (instTypeVal.DisplayName == displayName)
                {
                    return instTypeVal;
                }
            }

            // no match found
            return null; 
        }

        /// <summary>
        /// When the locale/UICultureInfo changes, all localized resources need to change.
        /// This function is one of the requirement steps to change the resources 
        /// within the application.
        /// </summary>
        internal static void BuildLocalizedDescriptors()
        {
            // get the localized manager given the current locale
            ResourceManager mgr = new ResourceManager(typeof(InstrumentType));

            foreach (KeyValuePair<int, InstrumentType> kvPair in typeMap)
            {
                InstrumentType instTypeVal = kvPair.Value;

                String invariantName = instTypeVal.InvariantName;

                // Resources are keyed by invariant name plus ".DisplayName"; for example
                // "Future.DisplayName".
                string displayName = mgr.GetString(instTypeVal.invariantName + ".DisplayName",
                                                    UberMgr.Instance.UICultureInfo);

                // set the new value only if found in the resource dictionary.
                if (displayName != null)
                {
                    instTypeVal.displayName = displayName;
                }
            }

            mgr.ReleaseAllResources();
        }

        /// <summary>
        /// is option, call or put
        /// </summary>
        public bool IsOpt
        {
            get
            {
                // Example: FUT_PUT is 0x1 | 0x80 | 0x40 = 0xC1, so both the option bit and the put
                // bit are set.
                return type != T_JACC_PSEUDO && ((type & T_OPT) != 0);
            }
        }

        /// <summary>
        /// is put option
        /// </summary>
        public bool IsPutOpt
        {
            get
            {
                return IsOpt && ((type & T_PUT) != 0);
            }
        }

        /// <summary>
        /// is call option
        /// </summary>
        public bool IsCallOpt
        {
            get
            {
                // A call is an option whose put bit is clear; STK_CALL (0x82) qualifies and
                // STK_PUT (0xC2) does not.
                return IsOpt && !IsPutOpt;
            }
        }

        /// <summary>
        /// Returns true if this type has an associated expiration date.
        /// </summary>
        public bool Expires
        {
            get
            {
                // True for a future or any code with the option bit; FX (0x3), MORT (0x5) and the
                // other odd base codes do not expire.
                return type != T_JACC_PSEUDO && ((type & T_OPT) != 0 || type == T_FUT);
            }
        }

        #endregion internals

        #region IComparable members

        /// <summary>
        /// Compares two instances of this type. returns -1, 0, 1
        /// </summary>
        public int CompareTo(Object o)
        {
            // the dispalyName is used for ordering before invariant name
            InstrumentType instType = (InstrumentType)o;

            // Ordering follows the localized display name, so a sorted list may change order when
            // the culture changes. A non-InstrumentType argument throws InvalidCastException, and
            // null throws NullReferenceException.
            return displayName.CompareTo(instType.displayName);
        }

        #endregion // IComparable
    }
}
