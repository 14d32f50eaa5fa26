/*
 * Carries one instrument notification: the instrument, its state, a message, and either a state
 * change or a list of changed data fields, chosen by which constructor runs. A static table of
 * localized state names is filled by BuildLocalizedDescriptors and read by InstStateDisplayName,
 * so that lookup works only after the build has run. ToString and AppendInstFields render the
 * event and its field names as text.
 */
using System.Text;

using SelreVel.Core.API.Util;
using SelreVel.Core.API.Main;

namespace SelreVel.Core.API.Instruments {
    /*
     * event data describing a change of instrument state or data
     */
    public class InstEventArgs {
        public enum ChangedVals { STATE_CHANGED, DATA_CHANGED };

        private ChangedVals whatChanged;

        private IInstrument baseInst;
        private InstState instState;
        private InstFieldUpdate[] whatDataChanged;
        private string message;

        /// <summary>
        /// A shared zero-length array, so state-change events expose an empty list rather than
        /// null.
        /// </summary>
        private readonly static InstFieldUpdate[] EmptyInstFieldUpdate = new InstFieldUpdate[0];

        public InstEventArgs(IInstrument baseInst, InstState instState, string message) {
            this.whatChanged = ChangedVals.STATE_CHANGED;
            this.whatDataChanged = EmptyInstFieldUpdate;
            this.baseInst = baseInst;
            this.instState = instState;
            this.message = message;
        }

        /// <summary>
        /// Stores the caller's array as given; if it is null, WhatDataChanged is null and
        /// AppendInstFields appends nothing for it.
        /// </summary>
        public InstEventArgs(IInstrument baseInst, InstState instState, InstFieldUpdate[] whatDataChanged, string message) {
            this.whatChanged = ChangedVals.DATA_CHANGED;
            this.baseInst = baseInst;
            this.instState = instState;
            this.whatDataChanged = whatDataChanged;
            this.message = message;
        }

        public IInstrument BaseInst {
            get {
                return baseInst;
            }
        }

        public InstState State {
            get { return instState; }
        }

        private static string[] instStateDisplayNames; // used to accessed DisplayNames quickly

        /// <summary>
        /// Indexes the table by the enum's integer value; before BuildLocalizedDescriptors runs,
        /// the table is null and this call throws.
        /// </summary>
        public static string InstStateDisplayName ( InstState curState ) {
            return instStateDisplayNames[(int) curState];
        }

        internal static void BuildLocalizedDescriptors ( ) {
            // Sizes the table by the number of InstState values and indexes it by each value's
            // integer, so the values are expected to run from 0 to count minus one; a value
            // outside that range would fall outside the array.
            instStateDisplayNames = new string[EnumHelper.GetValues(typeof(InstState)).Length];

            foreach (InstState thisInstState in EnumHelper.GetValues(typeof(InstState))) {
                // Resource keys have the form InstState.<member name>.DisplayName.
                string block = CoreMain.GetLocalizedString("InstState." + thisInstState.ToString() + ".DisplayName");
                instStateDisplayNames[(int) thisInstState] = block;
            }
        }

        public override string ToString() {
            StringBuilder sb = new StringBuilder("InstEventArgs, " + whatChanged.ToString() + ", " + instState.ToString() + (baseInst == null ? "" : ", [inst " + baseInst.ToString() + "]"));
            if (message != null && message.Length > 0 ) {
                sb.Append(", msg=" + message);
            }

            // A state-change event carries the empty array, so its text ends in "[]".
            sb = AppendInstFields(sb, WhatDataChanged);

            return sb.ToString();
        }

        public static StringBuilder AppendInstFields ( StringBuilder sb, InstFieldUpdate[] instField ) 
        {
            // A null array appends nothing, not even brackets; otherwise names are separated by
            // single spaces, e.g. "[A B]".
            if ( instField != null ) {
                sb.Append("[");
                string sep = "";
                foreach ( InstFieldUpdate iff in instField ) {
                    sb.Append(sep + iff.InstrumentField.DisplayName);
                    sep = " ";
                }
                sb.Append("]");
            } 

            return sb;
        }
        
        public ChangedVals WhatChanged
        {
            get { return whatChanged; }
        }

        public InstFieldUpdate[] WhatDataChanged {
            get { return whatDataChanged; }
        }

        public string Message {
            get { return message; }
        }
    }
}
