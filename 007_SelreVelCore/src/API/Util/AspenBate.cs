using System;
using System.Text;
using System.Reflection;

namespace SelreVel.Core.API.Util
{
    /// <summary>
    /// <para>
    /// AspenBate encapsulates the ASAP Bate datatype.  The Bate datatype
    /// encapsulates/encodes three separate independent pieces of information.
    /// </para><para>
    /// An AspenBate object can be created with either the full Bate code value or
    /// with just the PackedBate value.
    /// </para>
    /// </summary>
    public struct AspenBate
    {
        // These masks manage the sections of the packed 16 bit BATE:
        // XXXX EEEE EEEE EBBB
        // ^^^^ Exchange Mask
        //      ^^^^ ^^^^ ^ Bate Extension Mask
        //                 ^^^ Base Bate Mask
        private const int EXTENSION_MASK = 0x0FF8;
        /// <summary>
        /// Bits 0-2 hold the code, bits 3-11 the extensions and bits 12-15 the exchange. Example:
        /// BID (2) | UPTICK (0x10) | RX_NASDAQ (5 &lt;&lt; 12) packs to 0x5012.
        /// </summary>
        internal const int EXCH_MASK = 0xF000;
        internal const int BATE_MASK = 0x0007;
        private const int EXCH_SHIFT = 12;

        /// <summary>
        /// Base Bate below, 3-bits within Packed Bate value.
        /// Packed Bate's remaining bits] are extensions and an exchange item.
        /// </summary>
        public enum BateCode
        {
            LAST    = 0,
            TRADE   = 1,
            BID     = 2,
            ASK     = 3,
            SETTLE  = 4,
            OPEN    = 5,
            CLOSE   = 6,
            /// <summary>
            /// The code has 3 bits; a value above 7 would spill into the extension bits.
            /// </summary>
            VOLBATE = 7,            // CODE VALUE TO CALC VOL
        } // DO NOT EXCEED 8-1==7 (3 bits)

        /// <summary>Known group of Bate Extensions</summary>
        [Flags]
        public enum BateExtension
        {
            NO_EXTENSION = 0x0000,
            /// <summary>
            /// Every extension must stay within bits 3-11 (0x0FF8). Bits outside that range are
            /// dropped by the constructor and by the setter.
            /// </summary>
            SELLSIDE = 0x00008,     // '8'
            UPTICK = 0x00010,       // '16'
            DNTICK = 0x00020,       // '32'
            NEWHI = 0x00040,        // '64'
            NEWLO = 0x00080,        // '128'
            SPLIT = 0x00100,        // '256'
            BUYSIDE = 0x00200,      // '512'
            FILTERED = 0x00400,     // '1024'
            ROUND_UP = 0x00800,     // '2048'
            
            // These BATES are special and thus are marked
            // as some sort of group/combination of other extensions.
            NEW_HI_LO = NEWLO | NEWHI,
            HI_LO_UP_DN = NEWLO | NEWHI | UPTICK | DNTICK | SELLSIDE | BUYSIDE,
        }

        /// <summary>
        /// Regional/Local exchange designator subset of Bate Extensions
        /// Has MAX of 16 slots, but only defines a subset, this are the 
        /// defined exchanges.
        /// </summary>
        public enum RegionalExchanges
        {
            RX_DEFAULT   = 0,
            RX_BOSTON    = 1,    // 'b'
            RX_CINCIN    = 2,    // 'c'
            RX_MIDWEST   = 3,    // 'm'
            RX_PACIFIC   = 4,    // 'p'
            RX_NASDAQ    = 5,    // 'q'
            RX_PHILLY    = 6,    // 'x'
            RX_INSTINET  = 7,    // 'i'
            RX_NYSE      = 8,    // 's'
            RX_AMEX      = 9,    // 'a'

            /// <summary>
            /// The exchange has only 4 bits, so 16 itself encodes as 0: 16 &lt;&lt; 12 is 0x10000,
            /// which EXCH_MASK removes. It marks the limit, not a usable exchange.
            /// </summary>
            MAX_REGIONAL_EXCHANGES = 16,
        }

        /// <summary> 
        /// Pre-created static AspenBate objects for access to the standard BATE
        /// code values.
        /// </summary>
        public static AspenBate LastBate = new AspenBate(0);
        /// <summary>
        /// Each holds only a base code, with no extension and the default exchange.
        /// </summary>
        public static AspenBate TradeBate = new AspenBate(1);
        public static AspenBate BidBate = new AspenBate(2);
        public static AspenBate AskBate = new AspenBate(3);
        public static AspenBate SettleBate = new AspenBate(4);

        /// <summary>
        /// The packed bate value.
        /// </summary>
        private int bate;

        //
        // This array is here to save itterating over the enum above.  If this
        // changes, then this array must change. 
        static private BateExtension[] allBateExtensions =
        {
            BateExtension.SELLSIDE, BateExtension.UPTICK, BateExtension.DNTICK,
            BateExtension.NEWHI, BateExtension.NEWLO, BateExtension.SPLIT, BateExtension.BUYSIDE,
            BateExtension.FILTERED
        };

        /// <summary> Bids table to deal with Exchange Bids</summary>
        static private int[] exch2enum_tbl = { 9, 1, 2, 0, 0, 0, 0, 0,
                                               7, 0, 0, 0, 3, 8, 0, 4,
			                                   0, 0, 5, 5, 0, 0, 0, 6 };

        /// <summary>
        /// Calculates the Bate for the given Exchange using 
        /// bitwise shifting to set the proper exchange bits.
        /// </summary>
        /// <param name="exch">char that represents the exchange, e.g. 'x'</param>
        /// <returns>an Int that represents exchange/bate combination, return code of 0 is none/unknown</returns>
        /// A table is used to do the exchange conversions.
        /// The exchange table is organized a-z starting at index 
        /// and each located has the receiving value (char) and 
        /// 0's for the chars not being used.
        static internal int shiftCharExchange(char exch) {
            // The table covers 'a' to 'x' (24 entries); any other char, capitals included, gives
            // 0. An entry of 5 becomes 5 << 12 = 0x5000, ready to be ORed into a packed bate.
            return ((exch >= 'a' && exch <= 'x') ? exch2enum_tbl[exch - 'a'] : 0) << EXCH_SHIFT & EXCH_MASK;
        }

        /// <summary>
        /// Create a new AspenBate object based on the given packedBate
        /// value.  This allows us to clone an object.
        /// </summary>
        /// <param name="bate">The new object's Bate</param>
        public AspenBate(int bate) {
            // The value is stored unmasked, so bits above 15 stay in PackedBate and count in
            // Equals.
            this.bate = bate;
        }
        
        public AspenBate(BateCode bateCode, BateExtension extensionMask, RegionalExchanges regionalExchange) {
            // Each part is masked to its own bits before ORing, so an oversized part cannot
            // overwrite the others.
            this.bate = ((int)bateCode & BATE_MASK) |
                        ((int)extensionMask & EXTENSION_MASK) |
                        (((int)regionalExchange << EXCH_SHIFT) & EXCH_MASK);
        }

        /// <summary>
        /// Retrieves the Bate Code portion of the packed bate
        /// </summary>
        public BateCode MyBateCode {
            get { return (BateCode)(this.bate & BATE_MASK); }
        }

        /// <summary>
        /// Retrieves the bate extension(s) - abstracted
        /// </summary>
        public BateExtension MyBateExtension {
            get { return (BateExtension)(this.bate & EXTENSION_MASK); }
            // Replaces only the extension bits and keeps the code and exchange bits.
            set { this.bate = (this.bate & ~EXTENSION_MASK) | ((int)value & EXTENSION_MASK); }
        }

        /// <summary>
        /// Quick path for the extension FLAG
        /// </summary>
        public bool IsFiltered {
            // FILTERED lies inside the extension bits, so this equals HasBateExtension(FILTERED).
            get { return (this.bate & (int)BateExtension.FILTERED) != 0; }
        }

        /// <summary>
        /// True when any bit of extension is set, so a combined value such as NEW_HI_LO matches a
        /// bate carrying only NEWHI. NO_EXTENSION always gives false.
        /// </summary>
        public bool HasBateExtension(BateExtension extension) {
            return (this.bate & (int)extension) != 0;
        }

        /// <summary>
        /// Retreive the designated regional exchange, if any.
        /// </summary>
        public RegionalExchanges RegionalExchange {
            // The result is always 0 to 15, and a value may have no named member.
            get { return (RegionalExchanges)((this.bate & EXCH_MASK) >> EXCH_SHIFT); }            
        }

        /// <summary>
        /// The bate as sent 
        /// </summary>
        public Int32 PackedBate
        {
            get { return this.bate; }
        }

        /// <summary>
        /// Lists only the flags in allBateExtensions, in that array's order and comma separated. An
        /// empty string means none of them is set.
        /// </summary>
        private string Extensions() {
            StringBuilder builder = new StringBuilder();
            bool firstItem = true;
            foreach (BateExtension extension in allBateExtensions) {
                if (this.HasBateExtension(extension)) {
                    if (firstItem) {
                        firstItem = false;
                    } else {
                        builder.Append(", ");
                    }
                    builder.Append(extension);
                }
            } return builder.ToString();
        }

        public override String ToString() {
            MethodBase base_meth = System.Reflection.MethodBase.GetCurrentMethod();
            return base_meth.DeclaringType.Name + " bate:" + this.MyBateCode.ToString() + ", extension:" + this.Extensions() + ", regionalEx:" + this.RegionalExchange.ToString();
        }

        public override bool Equals(object obj) {
            if (obj is AspenBate) {
                // Two bates are equal only when every packed bit matches, including bits outside
                // the three sections.
                return this.PackedBate == ((AspenBate)obj).PackedBate;
            } else {
                return false;
            }
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>Mask values for BATES obtained from agfapi.h</summary>
        [Flags]
        public enum BateFilter
        {
            /// <summary>
            /// These values are not the BateCode values: INCLUDE_BID is 1 while BateCode.BID is 2.
            /// </summary>
            INCLUDE_NONE   = 0,
            INCLUDE_BID    = 1,
            INCLUDE_ASK    = 2,
            INCLUDE_TRADE  = 4,
            INCLUDE_SETTLE = 8,
        }
    }
}
