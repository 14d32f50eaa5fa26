using System.Collections.Generic;
using SelreVel.Core.Msg.asapNotice;

namespace SelreVel.Core.API.XTicker {
    /// <summary>
    /// Holds the field updates received for one instrument of an XTicker
    /// </summary>
    public class XTickerData {
        private int inum;
        /// <summary>
        /// Fields are kept in arrival order. A field id appears more than once if the notice
        /// repeats it.
        /// </summary>
        private ICollection<XTickerField> fields;

        /// <summary>
        /// The instrument number the updates belong to
        /// </summary>
        public int Inum {
            get { return inum; }
        }

        /// <summary>
        /// One instance is built per matching packet, so it holds only that packet's updates.
        /// </summary>
        internal XTickerData(int inum) {
            this.inum = inum;
            this.fields = new List<XTickerField>();
        }

        /// <summary>
        /// Converts one element of an XTicker notice into a typed field and stores it
        /// </summary>
        /// <param name="td">The notice element to add</param>
        internal void addNotice(XTickerNotice.TickerData td) {
            // Element types are tested in turn. An element of none of the three types is dropped
            // silently.
            if (td is XTickerNotice.IntTickerData) {
                XTickerNotice.IntTickerData intData = (XTickerNotice.IntTickerData)td;
                IntTickerField intField = new IntTickerField(intData.fid, intData.intVal);
                fields.Add(intField);
                return;
            }
            if (td is XTickerNotice.DoubleTickerData) {
                XTickerNotice.DoubleTickerData doubleData = (XTickerNotice.DoubleTickerData)td;
                DoubleTickerField doubleField = new DoubleTickerField(doubleData.fid, doubleData.doubleVal);
                fields.Add(doubleField);
                return;
            }
            if (td is XTickerNotice.StringTickerData) {
                XTickerNotice.StringTickerData stringData = (XTickerNotice.StringTickerData)td;
                StringTickerField stringField = new StringTickerField(stringData.fid, stringData.stringVal);
                fields.Add(stringField);
            }
        }

        /// <summary>
        /// The fields updated by this notice
        /// </summary>
        public ICollection<XTickerField> UpdateFields {
            // Returns the live list, not a copy; adding or removing through it changes this
            // object.
            get { return fields; }
        }

        /// <summary>
        /// Base class of a single updated field
        /// </summary>
        public abstract class XTickerField {
            private XTickerFieldID fid;

            internal XTickerField(int fid) {
                // The id is cast without a range check, so an id with no named member keeps its
                // numeric value.
                this.fid = (XTickerFieldID)fid;
            }

            public XTickerFieldID FieldID {
                get { return fid; }
            }
        }

        /// <summary>
        /// A field holding an integer value
        /// </summary>
        public class IntTickerField : XTickerField {
            private int intVal;

            internal IntTickerField(int fid, int value) : base(fid) {
                this.intVal = value;
            }

            public int IntVal {
                get { return intVal; }
            }
        }

        /// <summary>
        /// A field holding a double value
        /// </summary>
        public class DoubleTickerField : XTickerField {
            private double doubleVal;

            internal DoubleTickerField(int fid, double value) : base(fid) {
                this.doubleVal = value;
            }

            public double DoubleVal {
                get { return doubleVal; }
            }
        }

        /// <summary>
        /// A field holding a string value
        /// </summary>
        public class StringTickerField : XTickerField {
            private string stringVal;

            internal StringTickerField(int fid, string value) : base(fid) {
                this.stringVal = value;
            }

            public string StringVal {
                get { return stringVal; }
            }
        }

        /// <summary> Identifies the field carried by an update </summary>
        public enum XTickerFieldID {
            GTFID_SYMBOL = 0,
            GTFID_TRADE = 1,
            GTFID_PREV = 2,
            GTFID_UNITS = 3,
            GTFID_BATE = 4,
            GTFID_BID = 5,
            GTFID_ASK = 6,
            GTFID_HIGH = 7,
            GTFID_LOW = 8,
            GTFID_OPEN = 9,
            GTFID_TRADESIZE = 10,
            GTFID_BIDSIZE = 11,
            GTFID_ASKSIZE = 12,
            GTFID_VOLUME = 13,
            GTFID_TIME = 14,
            GTFID_EXPANSION = 31,
        }
    }
}
