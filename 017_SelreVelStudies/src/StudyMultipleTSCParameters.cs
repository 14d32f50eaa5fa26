/*
 * Holds the extra symbol that a multi-instrument study follows, together with the previous symbol
 * and the matching Aspen symbols, so that ResetExtraSymbol can revert a change.
 */
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    [DataContract]
    public abstract class StudyMultipleTSCParameters : StudyParameters
    {
        private string extraSymbol;
        private string previousExtraSymbol;
        private string extraAspenSymbol;
        private string previousExtraAspenSymbol;
        private const string DEFAULT_EXTRA_SYMBOL = "SET";

        public StudyMultipleTSCParameters()
        {
            extraSymbol = DEFAULT_EXTRA_SYMBOL;
        }

        /// <summary>
        /// Stored upper-cased. Assigning null throws NullReferenceException from ToUpper;
        /// PreviousExtraSymbol behaves the same way.
        /// </summary>
        public string ExtraSymbol
        {
            get
            {
                return extraSymbol;
            }
            set
            {
                extraSymbol = value.ToUpper();
            }
        }

        public string PreviousExtraSymbol
        {
            get
            {
                return previousExtraSymbol;
            }
            set
            {
                previousExtraSymbol = value.ToUpper();
            }
        }

        public string ExtraAspenSymbol {
            get
            {
                return extraAspenSymbol;
            }
            set
            {
                extraAspenSymbol = value;
            }
        }

        public string PreviousExtraAspenSymbol
        {
            get
            {
                return previousExtraAspenSymbol;
            }
            set
            {
                previousExtraAspenSymbol = value;
            }
        }

        /// <summary>
        /// Returns false when the symbol is unchanged. Otherwise it restores the previous symbol,
        /// or DEFAULT_EXTRA_SYMBOL when no previous one was kept, and copies back the previous
        /// Aspen symbol. For example, extra ABC with previous null becomes SET and the Aspen symbol
        /// becomes null. The fields are written directly, so the setters' upper-casing is skipped.
        /// </summary>
        public bool ResetExtraSymbol()
        {
            if (extraSymbol.Equals(previousExtraSymbol))
                return false;
            extraSymbol = string.IsNullOrEmpty(previousExtraSymbol) ? DEFAULT_EXTRA_SYMBOL : previousExtraSymbol;
            extraAspenSymbol = previousExtraAspenSymbol;
            return true;
        }
    }
}
