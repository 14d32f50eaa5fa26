/*
 * Describes one rollover rule: rule number, type, days before expiration, adjust flag,
 * consecutive-forward count and a month mask. The main constructor clamps days-before into
 * MIN_DAYS_BEFORE..MAX_DAYS_BEFORE and replaces a null mask with one that selects every month; the
 * consecutive-forward count is stored as given. Equals compares every field, and compares the mask
 * by its bit pattern rather than by reference. Custom serialization writes a version and each
 * field under fixed keys. Reading runs the default constructor first, then overwrites all fields
 * with the stored values, which are not clamped again.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Collections;
using SelreVel.Core.API.TimeServices;

namespace SelreVel.Core.API.BarCaches 
{
    [Serializable]
    public class RolloverRules : ISerializable 
    {
        public enum RolloverType { DaysBeforeExpiration, 
                                                            PriorWeek, 
                                                            PriorMonth, 
                                                            Volume, 
                                                            OpenInterest };

        /// <summary>
        /// Bounds used by the main constructor to clamp numDaysBefore.
        /// </summary>
        public const int MIN_DAYS_BEFORE = 0;
        public const int MAX_DAYS_BEFORE = 60;

        public const int MIN_CONS_FWD = 0;
        public const int MAX_CONS_FWD = 9;

        public RolloverRules() : this(RolloverType.DaysBeforeExpiration) {
		}

		/// <summary>
		/// Rule number 1, zero days before, no adjust, zero forward and all months selected, with
		/// only the type chosen by the caller.
		/// </summary>
		public RolloverRules(RolloverType rolloverType) : this(1, rolloverType, 0, false, 0, null) {
		}

        public RolloverRules(int ruleNum, RolloverType rolloverType, int numDaysBefore, bool adjust, int numConsForward, BitArray months) {
            this.ruleNum = ruleNum;
            this.rolloverType = rolloverType;
            // Out-of-range values are pulled to the nearest bound: -5 becomes 0, 75 becomes 60,
            // and 30 is kept.
            if (numDaysBefore < MIN_DAYS_BEFORE) {
                numDaysBefore = MIN_DAYS_BEFORE;
            }
            else if (numDaysBefore > MAX_DAYS_BEFORE) {
                numDaysBefore = MAX_DAYS_BEFORE;
            }
            this.numDaysBefore = numDaysBefore;
            this.adjust = adjust;
            if (months == null) {
                // Null means no month restriction: a mask of AspenDate.NUM_MONTHS bits, all set.
                this.months = new BitArray(AspenDate.NUM_MONTHS, true);
            }
            else {
                // The caller's BitArray is kept by reference, so later changes the caller makes to
                // it show through Months, Equals and ToString.
                this.months = months;
            }
            this.numConsFoward = numConsForward;
        }

        public int RuleNum {
            get { return this.ruleNum; }
        }
        public RolloverType Rollover {
            get { return this.rolloverType; }
        }
        public int NumDaysBefore {
            get {
                return this.numDaysBefore;
            }
        }
        public bool Adjust {
            get { return this.adjust; }
        }
        public int NumConsForward {
            get { return this.numConsFoward; }
        }
        /// <summary>
        /// Returns the stored array itself, so a caller that changes it changes this rule's mask.
        /// </summary>
        public BitArray Months{
            get{ return this.months;}
        }
        public override bool Equals(object obj) {
            RolloverRules rr = obj as RolloverRules;
            // The masks match only when both have the same length and the same bits, even when
            // they are different BitArray objects.
            return (rr != null &&
                    rr.ruleNum == ruleNum &&
                    rr.rolloverType == rolloverType &&
                    rr.numDaysBefore == numDaysBefore &&
                    rr.adjust == adjust &&
                    rr.numConsFoward == numConsFoward &&
                    BitArrayString(rr.months) == BitArrayString(months));
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// One character per bit in index order; bits true, false, true give "101".
        /// </summary>
        private static string BitArrayString(BitArray bitArray) {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bitArray.Length; i++) {
                if (bitArray.Get(i))
                    sb.Append("1");
                else
                    sb.Append("0");
            }
            return sb.ToString();
        }

        public override string ToString() {
            return ruleNum + ": " + rolloverType.ToString() +
                    ", NumDaysBefore:" + numDaysBefore.ToString() +
                    ", Adjust:" + adjust.ToString() +
                    ", #ConsFwd:" + numConsFoward.ToString() + 
                    ", Months:" + BitArrayString(months);
        }
        /// <summary>
        /// Keys under which each field is stored; renaming one stops data written under the old key
        /// from being read.
        /// </summary>
        private const String SERIALIZE_VERSION_STR = "version";
        private const String SERIALIZE_RULENUM_STR = "ruleNum";
        private const String SERIALIZE_ROLLOVERTYPE_STR = "rolloverType";
        private const String SERIALIZE_NUMDAYSBEFORE_STR = "numDaysBefore";
        private const String SERIALIZE_ADJUST_STR = "adjust";
        private const String SERIALIZE_NUMCONSFORWARD_STR = "numConsFoward";
        private const String SERIALIZE_MONTHS_STR = "months"
            ;

        /// <summary>
        /// The chained this() sets default values first, which the stored values then replace. A
        /// missing key makes SerializationInfo throw, so the stream must hold every key written by
        /// GetObjectData.
        /// </summary>
        protected RolloverRules(SerializationInfo info, StreamingContext context) : this()
        {
            int readVersion = info.GetInt32(SERIALIZE_VERSION_STR);
            this.ruleNum = info.GetInt32(SERIALIZE_RULENUM_STR);
            this.rolloverType = (RolloverType)info.GetValue(SERIALIZE_ROLLOVERTYPE_STR, typeof(RolloverType));
            this.numDaysBefore = info.GetInt32(SERIALIZE_NUMDAYSBEFORE_STR);
            this.adjust = info.GetBoolean(SERIALIZE_ADJUST_STR);
            this.numConsFoward = info.GetInt32(SERIALIZE_NUMCONSFORWARD_STR);
            this.months = (BitArray) info.GetValue(SERIALIZE_MONTHS_STR, typeof(BitArray));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes the version followed by each field under its key, the type and mask with
            // their declared types.
            info.AddValue(SERIALIZE_VERSION_STR, RolloverRules.version);
            info.AddValue(SERIALIZE_RULENUM_STR, this.ruleNum);
            info.AddValue(SERIALIZE_ROLLOVERTYPE_STR, this.rolloverType, typeof(RolloverType));
            info.AddValue(SERIALIZE_NUMDAYSBEFORE_STR, this.numDaysBefore);
            info.AddValue(SERIALIZE_ADJUST_STR, this.adjust);
            info.AddValue(SERIALIZE_NUMCONSFORWARD_STR, this.numConsFoward);
            info.AddValue(SERIALIZE_MONTHS_STR, this.months, typeof(BitArray));
        }

        /// <summary>
        /// Version number written with every serialized rule.
        /// </summary>
        private const int version = 1;

        private int ruleNum;
        private RolloverType rolloverType;
        private int numDaysBefore;
        private bool adjust;
        private int numConsFoward;
        private BitArray months;
    }
}
