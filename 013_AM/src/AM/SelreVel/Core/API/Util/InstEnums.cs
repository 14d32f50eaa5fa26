
/*
 * Holds sentinel int values, price scale-factor codes and trade-rule flags. Its static checks
 * decide whether a bid, ask or trade update counts as a trade, or may set a high or low.
 */
namespace AM.SelreVel.Core.API.Util
{
    public class InstEnums
    {
        /// <summary>
        /// IsNotANumber treats every int below this as not a number, and NoNum and SkipNum are
        /// derived from it.
        /// </summary>
        public const int MIN_NUM = -2147483640;
        /// <summary>
        /// These uint values read as int give -2147483647 for SKIP_NUM, -2147483646 for NO_NUM,
        /// -2147483645 for BLANK_NUM and -2147483644 for ZERO_NUM, so SKIP_NUM and NO_NUM match
        /// SkipNum and NoNum bit for bit, and all four fall below MIN_NUM.
        /// </summary>
        public const uint SKIP_NUM = 2147483649;
        public const uint NO_NUM = 2147483650;
        public const uint BLANK_NUM = 2147483651;
        public const uint ZERO_NUM = 2147483652;
        /// <summary>
        /// This is MIN_NUM + 1, so IsNotANumber returns false for it.
        /// </summary>
        public const int TH_NO_NUM = -2147483639;
        /// <summary>
        /// MaxBidAskDelta returns its own 32767 literal rather than this constant, so a change here
        /// needs the same change there.
        /// </summary>
        public const uint MAX_BID_ASK_DELTA = 32767;

        /// <summary>
        /// Scale factor enums...
        /// do not modify the order of these enums.
        /// </summary>
        public enum ScaleFactors
        {
            /// <summary>
            /// The numbers follow from the order and the explicit assignments, and aliases share a
            /// number: decimal scales run from 0 to 8 and fraction scales begin at 9.
            /// </summary>
            SCALE_INTEGER = 0,
            SCALE_1_DECIMAL = 1,
            SCALE_2_DECIMAL = 2,
            SCALE_TO_CENTS = SCALE_2_DECIMAL,
            SCALE_3_DECIMAL = 3,
            SCALE_4_DECIMAL = 4,
            SCALE_5_DECIMAL = 5,
            SCALE_6_DECIMAL = 6,
            SCALE_7_DECIMAL = 7,
            SCALE_8_DECIMAL = 8,
            SCALE_LAST_DECIMAL = SCALE_8_DECIMAL,
            SCALE_NR_64THS = 9,
            SCALE_FIRST_FRACTION = SCALE_NR_64THS,
            SCALE_NR_128THS,
            SCALE_NR_256THS,
            /// <summary>
            /// GOVPX and GOVPIX are 12, OPRA_32NDS is 13 and BF_HALF_32_PLUS is 14.
            /// </summary>
            SCALE_GOVPX = SCALE_NR_256THS + 1,
            SCALE_GOVPIX = SCALE_GOVPX,
            SCALE_OPRA_32NDS,
            SCALE_BF_HALF_32_PLUS,
            /// <summary>
            /// Set to 14 + 2 = 16, which leaves 15 unnamed; the names that follow count on from 17
            /// up to 27 for SCALE_8TH_32NDS.
            /// </summary>
            SCALE_REDUCE_32NDS = SCALE_BF_HALF_32_PLUS + 2,
            SCALE_HALVES = SCALE_REDUCE_32NDS + 1,
            SCALE_HALFS = SCALE_HALVES,
            SCALE_REDUCE_4THS,
            SCALE_REDUCE_8THS,
            SCALE_REDUCE_16THS,
            SCALE_NR_32NDS,
            SCALE_REDUCE_64THS,

            // New tick tables implementation
            SCALE_REDUCE_128THS, // 23
            SCALE_REDUCE_256THS, // 24

            // generally not used a PX scale factor, this is 
            // here because we have to keep all the doubles
            // consistent in a few rare situations.
            SCALE_8THS_OF_CENTS,

            // only used for the calculation of HB_PUT PX.
            // definittely not used a PX scale factor
            SCALE_HALF_64THS,

            SCALE_8TH_32NDS,

            /// <summary>
            /// PLUS32 is 28, OPRA is 29, HALF_32NDS is 30 and QUARTER_32NDS is 31.
            /// </summary>
            PLUS32_SCALE = SCALE_8TH_32NDS + 1,
            SCALE_PLUS32 = PLUS32_SCALE,
            OPRA_SCALE = PLUS32_SCALE + 1,
            SCALE_OPRA = OPRA_SCALE,

            SCALE_HALF_32NDS = OPRA_SCALE + 1,
            SCALE_QUARTER_32NDS,

            // must be last...
            MAX_UNITS = SCALE_QUARTER_32NDS + 1,
            /// <summary>
            /// SCALE_MAX aliases MAX_UNITS, which is 32, one past the last scale.
            /// </summary>
            SCALE_MAX = MAX_UNITS
        }

        [System.Flags]
        public enum TradeRules
        {
            NO_TRULES = 0,
            BIDHI = 0x1,
            BIDLO = 0x2,
            ASKLO = 0x4,
            BIDTRD = 0x8,
            TRDXBA = 0x10,
            PRCXBA = 0x20,
            MIDTRD = 0x40,
            HLXBA = 0x80,
            ASKHI = 0x100,
            ASKTRD = 0x200,
            PRCOHL = 0x400,
            HLRANGE = 0x800,
            /// <summary>
            /// ASKNOTLAST shares 0x400 with PRCOHL and BIDNOTLAST shares 0x800 with HLRANGE, so a
            /// set bit cannot tell either pair apart.
            /// </summary>
            ASKNOTLAST = 0x400,
            BIDNOTLAST = 0x800,

            // masks...
            XCHG_TRULE = 0xFFFF,
            /// <summary>
            /// Equal to XCHG_TRULE with 0x1000 cleared; no named flag uses that bit.
            /// </summary>
            BCAST_TRULE = 0xEFFF
        }

        /// <summary>
        /// Private, so the class serves only as a holder for its constants and static members.
        /// </summary>
        private InstEnums()
        {
        }

        /// <summary>
        /// The FILTERED check runs first, so a filtered TRADE returns false. Otherwise a TRADE
        /// passes under any rules, an ASK needs ASKTRD and a BID needs BIDTRD, and every other code
        /// fails.
        /// </summary>
        static public bool TRuleBate(AspenBate bate, TradeRules tRules)
        {
            if ((bate.MyBateExtension & AspenBate.BateExtension.FILTERED) == AspenBate.BateExtension.FILTERED)
            {
                // this is a filtered bate don't add to the daQuote list!!
                return false;
            }
            if (bate.MyBateCode == AspenBate.BateCode.TRADE)
            {
                return true;
            }
            if (bate.MyBateCode == AspenBate.BateCode.ASK && (tRules & TradeRules.ASKTRD) != 0)
            {
                return true;
            }
            if (bate.MyBateCode == AspenBate.BateCode.BID && (tRules & TradeRules.BIDTRD) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Empty rules allow everything; otherwise the ask may set the high only with ASKHI or
        /// ASKTRD. Example: BIDHI alone gives false here and true in BidCanMakeHigh.
        /// </summary>
        static public bool AskCanMakeHigh(TradeRules tRules)
        {
            if(tRules == InstEnums.TradeRules.NO_TRULES)
            {
                return true;
            }
            return ( (InstEnums.TradeRules.ASKHI | InstEnums.TradeRules.ASKTRD) & tRules) != 0;
        }

        /// <summary>
        /// Same pattern as the other three checks, using ASKLO or ASKTRD.
        /// </summary>
        static public bool AskCanMakeLow(TradeRules tRules)
        {
            if(tRules == InstEnums.TradeRules.NO_TRULES)
            {
                return true;
            }
            return ( (InstEnums.TradeRules.ASKLO | InstEnums.TradeRules.ASKTRD) & tRules) != 0;
        }

        /// <summary>
        /// For bids the TRD flag counts for both sides: BIDTRD alone lets a bid set both the high
        /// and the low.
        /// </summary>
        static public bool BidCanMakeHigh(TradeRules tRules)
        {
            if (tRules == InstEnums.TradeRules.NO_TRULES)
            {
                return true;
            }
            return ((InstEnums.TradeRules.BIDHI | InstEnums.TradeRules.BIDTRD) & tRules) != 0;
        }

        static public bool BidCanMakeLow(TradeRules tRules)
        {
            if (tRules == InstEnums.TradeRules.NO_TRULES)
            {
                return true;
            }
            return ((InstEnums.TradeRules.BIDLO | InstEnums.TradeRules.BIDTRD) & tRules) != 0;
        }

        public static int NoNum
        {
            get { 
                return MIN_NUM - 6; // -2147483640 - 6 = -2147483646
            }
        }

        public static int SkipNum
        {
            get {
                return MIN_NUM - 7; // -2147483640 - 7 = -2147483647
            }
        }

        public static int MinNum
        {
            get { 
                return MIN_NUM;// -2147483640
            }
        }

        public static int MaxBidAskDelta
        {
            get { 
                return 32767; 
            }
        }

        public static bool IsNotANumber(int number)
        {
            // Example: NoNum (-2147483646), SkipNum and int.MinValue return true, while MIN_NUM,
            // TH_NO_NUM and 0 return false.
            return (number < MIN_NUM && number != int.MaxValue);
        }
    }
}
