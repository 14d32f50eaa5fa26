/*
 * Keeps one process-wide table of MAX_ROLLOVER_RULES rollover rules in static fields; an instance
 * serves only to carry that table through serialization. The table is filled with nine default
 * rules the first time RolloverRulesList is read or an instance is deserialized, and
 * initializedFromStore records that this has happened. Serializing writes every slot of the static
 * table. Deserializing fills the defaults if needed and then overwrites slots 0 to count-1 with
 * the stored rules. Loading therefore changes the shared table for every caller, and later slots
 * keep their defaults.
 */
using System;
using SelreVel.Core.API.Util;
using System.Runtime.Serialization;

namespace SelreVel.Core.API.BarCaches {
    [Serializable]
    public class RolloverSet:ISerializable{

        internal RolloverSet() {
        }

        public const int MAX_ROLLOVER_RULES = 9;



        /// <summary>
        /// Slot i receives DefaultRule(i+1), so each rule's RuleNum equals its position plus one.
        /// </summary>
        private static void SetDefaultRules() {
            rolloverRulesList[0] = DefaultRule1;
            rolloverRulesList[1] = DefaultRule2;
            rolloverRulesList[2] = DefaultRule3;
            rolloverRulesList[3] = DefaultRule4;
            rolloverRulesList[4] = DefaultRule5;
            rolloverRulesList[5] = DefaultRule6;
            rolloverRulesList[6] = DefaultRule7;
            rolloverRulesList[7] = DefaultRule8;
            rolloverRulesList[8] = DefaultRule9;
        }

        private static RolloverRules[] rolloverRulesList = new RolloverRules[MAX_ROLLOVER_RULES];


        /// <summary>
        /// Rules 1 and 6 to 9 are days-before-expiration rules with adjust off. Rules 2 to 5 are
        /// prior-month, prior-week, volume and open-interest rules with adjust on. All use zero
        /// days, zero forward and all months.
        /// </summary>
        internal static RolloverRules DefaultRule1 = new RolloverRules(1, RolloverRules.RolloverType.DaysBeforeExpiration, 0, false, 0, null);
			
        internal static RolloverRules DefaultRule2 = new RolloverRules(2, RolloverRules.RolloverType.PriorMonth, 0, true, 0, null);

        private static RolloverRules DefaultRule3 = new RolloverRules(3, RolloverRules.RolloverType.PriorWeek, 0, true, 0, null);

        private static RolloverRules DefaultRule4 = new RolloverRules(4, RolloverRules.RolloverType.Volume, 0, true, 0, null);

        private static RolloverRules DefaultRule5 = new RolloverRules(5, RolloverRules.RolloverType.OpenInterest, 0, true, 0, null);

        private static RolloverRules DefaultRule6 = new RolloverRules(6, RolloverRules.RolloverType.DaysBeforeExpiration, 0, false, 0, null);

        private static RolloverRules DefaultRule7 = new RolloverRules(7, RolloverRules.RolloverType.DaysBeforeExpiration, 0, false, 0, null);

        private static RolloverRules DefaultRule8 = new RolloverRules(8, RolloverRules.RolloverType.DaysBeforeExpiration, 0, false, 0, null);

        private static RolloverRules DefaultRule9 = new RolloverRules(9, RolloverRules.RolloverType.DaysBeforeExpiration, 0, false, 0, null);

        /// <summary>
        /// False until the defaults are loaded; both the deserializing constructor and
        /// RolloverRulesList check it first.
        /// </summary>
        private static bool initializedFromStore = false;

        #region Serialization methods

        internal RolloverSet(SerializationInfo info, StreamingContext context) {
            int readVersion = info.GetInt32(SERIALIZE_VERSION_STR);
            int count = info.GetInt32(SERIALIZE_COUNT_STR);
            // Loading defaults first means slots past the stored count hold default rules rather
            // than null.
            if (!initializedFromStore) {
                GetFromStore();
            }
            // The stored count must not exceed MAX_ROLLOVER_RULES, or writing into the fixed-size
            // array throws; a stored entry that is not a RolloverRules lands in its slot as null.
            for (int i = 0; i < count; i++) {
                RolloverRules rule = (info.GetValue(SERIALIZE_STR + i, typeof(RolloverRules)) as RolloverRules);
                rolloverRulesList[i] = rule;
            }            
        }
        public void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue(SERIALIZE_VERSION_STR, RolloverSet.version);
            // Writes the count as MAX_ROLLOVER_RULES and each slot under "Rule" plus its index,
            // Rule0 to Rule8. It reads the static array directly, without the lazy load that
            // RolloverRulesList performs.
            info.AddValue(SERIALIZE_COUNT_STR, MAX_ROLLOVER_RULES);
            int i = 0;
            foreach (RolloverRules rule in rolloverRulesList) {
                info.AddValue(SERIALIZE_STR + i, rule, typeof(RolloverRules));
                i++;
            }
        }

        // used for serialization
        private const int version = 1;
        private const String SERIALIZE_VERSION_STR = "RolloverSetVersion";
        private const String SERIALIZE_COUNT_STR = "RolloverSetCount";
        private const String SERIALIZE_STR = "Rule";
        #endregion

        private static void GetFromStore() {
            // The defaults are written before the flag is set, so every later check finds a filled
            // table.
            SetDefaultRules();
            initializedFromStore = true;
        }

        public static void SaveToStore() {
        }

        public static RolloverRules[] RolloverRulesList {
            get {
                if (!initializedFromStore) {
                    GetFromStore();
                }
                // Returns the live static array, so assigning a slot changes the rules that every
                // caller and the next serialization see.
                return rolloverRulesList;
            }
        }
    }
}
