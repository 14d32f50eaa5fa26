/*
 * Defines instrument categories as a set of shared instances keyed by integer code. Option types
 * combine a base code with the option bit (128), and puts also add the put bit (64). Each instance
 * registers itself in a static code map from its constructor, and getInstrument,
 * GetAllInstrumentTypes and GetByDisplayName all read that map. BuildLocalizedDescriptors replaces
 * display names from resources, which changes ToString, GetByDisplayName matches and CompareTo
 * order. The flag properties test bits of the code.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using mellaRex;


namespace AM.SelreVel.Core.API.Instruments
{
    public class InstrumentType : IComparable
    {
        private string invariantName;
        private string displayName;
        private int type;

        /// <summary>
        /// Base category codes; every code below must be unique, because the constructor adds each
        /// one to a dictionary.
        /// </summary>
        internal const Int32 T_UNK     = 0;
        internal const Int32 T_FUT     = 1;
        internal const Int32 T_STK     = 2;
        internal const Int32 T_FX      = 3;
        internal const Int32 T_NOTE    = 4;
        internal const Int32 T_MORT    = 5;
        internal const Int32 T_IX      = 6;
        internal const Int32 T_BOND = 8;
        internal const Int32 T_MUT     = 9;
        internal const Int32 T_MM      = 10;
        internal const Int32 T_FUND    = 11;
        internal const Int32 T_CASH    = 12;
        internal const Int32 T_SPREAD  = 13;
        internal const Int32 T_MUNI    = 14;
        internal const Int32 T_SWAP    = 15;
        internal const Int32 T_ETF     = 16;

        internal const Int32 T_CONT    = 30;
        internal const Int32 T_FWD     = 32;
        internal const Int32 T_PUT     = 64;
        internal const Int32 T_OPT     = 128;
        /// <summary>
        /// 0xFFFF has every low bit set, including the option (128) and put (64) bits, so the flag
        /// properties exclude it explicitly.
        /// </summary>
        internal const Int32 T_JACC_PSEUDO = 0xFFFF;

        /// <summary>
        /// Option codes add bit 128 to the base code, for example 128 | 2 = 130 for stock calls;
        /// puts also add bit 64, giving 194 for stock puts.
        /// </summary>
        internal const Int32 T_FUT_OPT  = (T_OPT | T_FUT);
        internal const Int32 T_STK_OPT  = (T_OPT | T_STK);
        internal const Int32 T_FX_OPT   = (T_OPT | T_FX);
        internal const Int32 T_IX_OPT   = (T_OPT | T_IX);
        internal const Int32 T_NOTE_OPT = (T_OPT | T_NOTE);
        internal const Int32 T_CASH_OPT = (T_OPT | T_CASH);

        internal const Int32 T_PLATTS  = 44;

        /// <summary>
        /// Must be declared before the static instances, because static initializers run in textual
        /// order and each constructor adds to this map, which would otherwise still be null.
        /// </summary>
        private static IDictionary<Int32, InstrumentType> typeMap = new Dictionary<Int32, InstrumentType>();

        public static InstrumentType UNKNOWN   = new InstrumentType("Unknown",       T_UNK);
        public static InstrumentType FUTURE    = new InstrumentType("Future",        T_FUT);
        public static InstrumentType STOCK     = new InstrumentType("Stock",         T_STK);
        public static InstrumentType FX        = new InstrumentType("Fx",            T_FX);
        public static InstrumentType NOTE      = new InstrumentType("Note",          T_NOTE);
        public static InstrumentType MORT      = new InstrumentType("Mort",          T_MORT);
        public static InstrumentType IX        = new InstrumentType("Index",         T_IX);
        public static InstrumentType BOND      = new InstrumentType("Bond",          T_BOND);
        public static InstrumentType MUT       = new InstrumentType("Mut",           T_MUT);
        public static InstrumentType MM        = new InstrumentType("MM",            T_MM);
        public static InstrumentType FUND      = new InstrumentType("Fund",          T_FUND);
        public static InstrumentType CASH      = new InstrumentType("Cash",          T_CASH);
        public static InstrumentType SPREAD    = new InstrumentType("Spread",        T_SPREAD);
        public static InstrumentType MUNI      = new InstrumentType("Muni",          T_MUNI);
        public static InstrumentType SWAP      = new InstrumentType("Swap",          T_SWAP);
        public static InstrumentType ETF       = new InstrumentType("ETF",           T_ETF);

        public static InstrumentType CONT      = new InstrumentType("Cont",          T_CONT);
        public static InstrumentType FWD       = new InstrumentType("Fwd",           T_FWD);
        public static InstrumentType PSEUDO    = new InstrumentType("Pseudo",        T_JACC_PSEUDO);

        public static InstrumentType FUT_CALL  = new InstrumentType("FutCall",      T_FUT_OPT);
        public static InstrumentType FUT_PUT   = new InstrumentType("FutPut",       (T_FUT_OPT | T_PUT));
        public static InstrumentType STK_CALL  = new InstrumentType("StkCall",      T_STK_OPT);
        public static InstrumentType STK_PUT   = new InstrumentType("StkPut",       (T_STK_OPT | T_PUT));
        public static InstrumentType FX_CALL   = new InstrumentType("FxCall",       T_FX_OPT);
        public static InstrumentType FX_PUT    = new InstrumentType("FxPut",        (T_FX_OPT | T_PUT));
        public static InstrumentType IX_CALL   = new InstrumentType("IdxCall",      T_IX_OPT);
        public static InstrumentType IX_PUT    = new InstrumentType("IdxPut",       (T_IX_OPT | T_PUT));
        public static InstrumentType NOTE_CALL = new InstrumentType("NoteCall",     T_NOTE_OPT);
        public static InstrumentType NOTE_PUT  = new InstrumentType("NotePut",      (T_NOTE_OPT | T_PUT));
        public static InstrumentType CASH_CALL = new InstrumentType("CashCall",     T_CASH_OPT);
        public static InstrumentType CASH_PUT  = new InstrumentType("CashPut",      (T_CASH_OPT | T_PUT));

        public static InstrumentType PLATTS    = new InstrumentType("Platts",       T_PLATTS);

        /// <summary>
        /// Dictionary.Add throws on a repeated code, and during static initialization that surfaces
        /// as a TypeInitializationException.
        /// </summary>
        private InstrumentType(String name, Int32 type)
        {
            invariantName = name;
            displayName = name;
            this.type = type;
            typeMap.Add(type, this);
        }

        public override String ToString()
        {
            return displayName;
        }

        public Int32 Type
        {
            get { return type; }
        }

        public String InvariantName
        {
            get { return invariantName; }
        }

        public String DisplayName
        {
            get { return displayName; }
        }

        /// <summary>
        /// A known code returns its registered instance, so reference comparison works for it. An
        /// unknown code gets a new instance named by its hexadecimal value: 0x1F becomes "1F". That
        /// instance registers itself, so later calls return the same one and it appears in
        /// GetAllInstrumentTypes.
        /// </summary>
        public static InstrumentType getInstrument(Int32 type)
        {
            InstrumentType instrumentType = null;

            // Look for a single bit type.
            if (typeMap.ContainsKey(type))
            {
                instrumentType = typeMap[type];
            }

            // Unkown type, make up a name for the type.
            if (instrumentType == null)
                return new InstrumentType(string.Format("{0:X}", type), type);

            return instrumentType;
        }

        public static ICollection<InstrumentType> GetAllInstrumentTypes()
        {
            // Returns the map's live value collection, which also shows types added later by
            // getInstrument.
            return typeMap.Values;
        }

        /// <summary>
        /// Return an instrument type if its display name matches the argument.
        /// </summary>
        /// <param name="displayName">display name to compare</param>
        /// <returns>instrument type instance or null if not found.</returns>
        public static InstrumentType GetByDisplayName(String displayName)
        {
            // Iterating all keys is ugly but we don't keep a display-name hash.
            foreach (KeyValuePair<Int32, InstrumentType> entry in typeMap)
            {
                // Compares against the current display name, which BuildLocalizedDescriptors may
                // have replaced; the first match in map order wins.
                InstrumentType type = entry.Value;
                if (type.DisplayName == displayName) {
                    return type;
                }
            }

            return null;
        }

        /// <summary>
        /// Looks up invariantName plus ".DisplayName", for example "StkCall.DisplayName", in
        /// GlobalConfig.UICultureInfo, and keeps the current name when no string comes back.
        /// </summary>
        internal static void BuildLocalizedDescriptors()
        {
            ResourceManager resMgr = new ResourceManager(typeof(InstrumentType));

            foreach (KeyValuePair<Int32, InstrumentType> entry in typeMap )
            {
                InstrumentType instType = entry.Value;
                String localizedDescriptor = resMgr.GetString(instType.invariantName + ".DisplayName", GlobalConfig.UICultureInfo);

                if (localizedDescriptor != null)
                    instType.displayName = localizedDescriptor;
            }

            resMgr.ReleaseAllResources();
        }

        public Boolean IsOpt
        {
            get
            {
                // Example: 130 and 194 are options, while 1, 30 and 0xFFFF are not.
                return type != T_JACC_PSEUDO && (type & T_OPT) != 0;
            }
        }

        public Boolean IsPutOpt
        {
            get
            {
                // The put bit counts only together with the option bit, so a code of 64 alone is
                // not a put.
                return IsOpt && (type & T_PUT) != 0;
            }
        }

        public Boolean IsCallOpt
        {
            get
            {
                // Any option without the put bit, for example 129 (FutCall).
                return IsOpt && ! IsPutOpt;
            }
        }

        public Boolean Expires
        {
            get
            {
                // True when the code has the option bit or is a future, e.g. FUT (1), STK_CALL
                // (130) or FX_PUT (195).
                return type != T_JACC_PSEUDO && ((type & T_OPT) != 0 || type == T_FUT);
            }
        }

        public Int32 CompareTo(Object o)
        {
            // Orders by display name, so the order can change after localization; o must be a
            // non-null InstrumentType, or the cast or field access throws.
            return displayName.CompareTo(((InstrumentType) o).displayName);
        }
    }
}
