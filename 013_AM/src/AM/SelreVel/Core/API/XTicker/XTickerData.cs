/*
 * Turns a stream of typed ticker notices for one instrument number into a list of typed fields.
 * The caller creates an instance with the number, passes each TickerData to addNotice, and then
 * reads UpdateFields. Each notice becomes one IntTickerField, DoubleTickerField or
 * StringTickerField that carries its numeric field ID and its value. The list belongs to the
 * instance and grows in the order notices arrive.
 */
using System.Collections.Generic;
using static AM.SelreVel.Core.Msg.asapNotice.XTickerNotice;

namespace AM.SelreVel.Core.API.XTicker
{
    public class XTickerData
    {
        /// <summary>
        /// Fields stay in arrival order, and the same field ID can appear more than once because
        /// nothing replaces an earlier entry.
        /// </summary>
        private ICollection<XTickerData.XTickerField> fields;
        private int inum;

        public int Inum
        {
            get
            {
                return inum;
            }
        }

        internal XTickerData(int inum)
        {
            this.inum = inum;
            this.fields = (ICollection<XTickerData.XTickerField>)new List<XTickerData.XTickerField>();
        }

        /// <summary>
        /// Chooses the field class from the notice's runtime type, testing for int, then double,
        /// then string; a notice of any other type, or a null one, fails all three tests and adds
        /// nothing.
        /// </summary>
        internal void addNotice(TickerData td)
        {
            if (td is IntTickerData)
            {
                IntTickerData intTickerData = (IntTickerData)td;
                XTickerData.IntTickerField intTickerField = new XTickerData.IntTickerField(intTickerData.fid, intTickerData.intVal);
                this.fields.Add((XTickerData.XTickerField)intTickerField);
            }
            else if (td is DoubleTickerData)
            {
                DoubleTickerData doubleTickerData = (DoubleTickerData)td;
                XTickerData.DoubleTickerField doubleTickerField = new XTickerData.DoubleTickerField(doubleTickerData.fid, doubleTickerData.doubleVal);
                this.fields.Add((XTickerData.XTickerField)doubleTickerField);
            }
            else
            {
                if (!(td is StringTickerData))
                    return;
                StringTickerData stringTickerData = (StringTickerData)td;
                XTickerData.StringTickerField stringTickerField = new XTickerData.StringTickerField(stringTickerData.fid, stringTickerData.stringVal);
                this.fields.Add((XTickerData.XTickerField)stringTickerField);
            }
        }

        /// <summary>
        /// Returns the instance's own list rather than a copy, so fields that addNotice adds later
        /// also appear in a collection already handed out.
        /// </summary>
        public ICollection<XTickerData.XTickerField> UpdateFields
        {
            get
            {
                return this.fields;
            }
        }

        public abstract class XTickerField
        {
            private XTickerData.XTickerFieldID fid;

            public XTickerData.XTickerFieldID FieldID
            {
                get
                {
                    return this.fid;
                }
            }

            /// <summary>
            /// The int is cast to the enum without a range check, so an ID such as 20, which has no
            /// named member, is kept as a plain numeric enum value.
            /// </summary>
            internal XTickerField(int fid)
            {
                this.fid = (XTickerData.XTickerFieldID)fid;
            }
        }

        /// <summary>
        /// Values run from 0 to 16 without gaps and then jump to 31, so the numbers 17 to 30 have
        /// no name here.
        /// </summary>
        public enum XTickerFieldID
        {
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
            GTFID_BUYSELL_IND = 15,
            GTFID_DESCRIPTION = 16,
            GTFID_EXPANSION = 31,
        }

        /// <summary>
        /// Each concrete subclass adds only a read-only value of its own type, so a consumer tests
        /// the runtime type of an XTickerField to know which value property to read.
        /// </summary>
        public class IntTickerField : XTickerData.XTickerField
        {
            private int intVal;

            public int IntVal
            {
                get
                {
                    return this.intVal;
                }
            }

            internal IntTickerField(int fid, int value)
              : base(fid)
            {
                this.intVal = value;
            }
        }

        public class DoubleTickerField : XTickerData.XTickerField
        {
            private double doubleVal;

            public double DoubleVal
            {
                get
                {
                    return this.doubleVal;
                }
            }

            internal DoubleTickerField(int fid, double value)
              : base(fid)
            {
                this.doubleVal = value;
            }
        }

        public class StringTickerField : XTickerData.XTickerField
        {
            private string stringVal;

            public string StringVal
            {
                get
                {
                    return this.stringVal;
                }
            }

            internal StringTickerField(int fid, string value)
              : base(fid)
            {
                this.stringVal = value;
            }
        }
    }
}
