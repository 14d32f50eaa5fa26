using SelreVel.Core.API.TimeServices;
using SelreVel.Core.Util;
using SelreVel.Logging;
using System;
using System.Reflection;
using System.Text;

namespace SelreVel.Core.API.FFPage
{
    /// <summary>
    /// Bridge object for delivering QuoteV300X data
    /// </summary>
    public class BridgeObject
    {
        #region Private Members
        /// <summary>
        /// Header layout: 2-byte count, 2-byte cycle, 4-byte time, so the first update starts at
        /// byte 8.
        /// </summary>
        private const int COUNT_OFFSET = 0; // Update count
        private const int COUNT_LEN = 2;

        private const int CYCLE_OFFSET = 2; // Computer cycle number
        private const int CYCLE_LEN = 2;

        private const int TIME_OFFSET = 4; // Time stamp
        private const int TIME_LEN = 4;

        private const int FIRST_UPDATE_OFFSET = TIME_OFFSET + TIME_LEN;
        #endregion

        private int count;              // Update count
        private int cycle;              // Computer cycle number
        private DateTime time;          // Time stamp
        private IndividualUpdate[] updates;   // In Quote_V300X format

        //Falls back to count 0 if the Bloomberg data subscription is not found or the data is bad
        internal BridgeObject(byte[] data)
        {
            try
            {
                this.count = BytePacker.unpack2ByteNum(data, COUNT_OFFSET);
                this.cycle = BytePacker.unpack2ByteNum(data, CYCLE_OFFSET);
                
                // With a count of zero, the time stays at its default and Updates stays null, so
                // callers must check Updates for null before using it.
                if (count > 0)
                {
                    int utime = BytePacker.unpack4ByteNum(data, TIME_OFFSET);
                    // The 4-byte value is read as minutes since 1900 and turned into a DateTime.
                    this.time = AspenDate.minsSince1900Factory(utime);
                    this.updates = new IndividualUpdate[this.count];

                    int offset = FIRST_UPDATE_OFFSET;
                    for (int i = 0; i < this.count; i++)
                    {
                        // Updates have variable length, so each one starts where the previous one
                        // ended. One update that fails to parse ends the parse, and the object
                        // falls back to count 0.
                        this.updates[i] = new IndividualUpdate(data, offset);       //side effect of constructor also advances the offset
                        offset = this.updates[i].NextOffset;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                this.count = 0;
                this.cycle = 0;
                this.time = DateTime.MinValue;
                this.updates = null;
            }
        }

        #region Public Properties
        /// <summary>
        /// Number of individual field/page updates in this message
        /// </summary>
        public int Count { get { return this.count; } }

        /// <summary>
        /// Computer cycle number for the update
        /// </summary>
        public int Cycle { get { return this.cycle; } }

        /// <summary>
        /// Time of the update (?)
        /// </summary>
        public DateTime Time { get { return this.time; } }

        /// <summary>
        /// Indivigual field/page updates
        /// </summary>
        public IndividualUpdate[] Updates { get { return this.updates; } }
        #endregion

        #region ToString
        public override string ToString()
        {
            StringBuilder myString = new StringBuilder();

            myString.Append("BridgeObject count " + this.Count.ToString() + ", cycle " + this.Cycle.ToString() + ", time " + this.Time.ToString());

            if (this.Updates != null)
            {
                foreach (IndividualUpdate myIU in this.Updates)
                {
                    myString.Append(", " + (myIU != null ? myIU.ToString() : null));
                }
            }

            return myString.ToString();
        }
        #endregion

        #region Logging Helper
        private static readonly SelreVel.Logging.ILog log = SelreVel.Logging.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        /// <summary>
        /// Individual update for a fieldpage tile
        /// </summary>
        public class IndividualUpdate
        {
            /// <summary>
            /// Values start at 1. IDFFFLAGBIT tests bit (value - 1), so BF_INCL_COLOR is mask 1,
            /// BF_INCL_ATTRIB is mask 2 and BF_INCL_FIELDS is mask 4.
            /// </summary>
            private enum bfpage_attribs
            {
                BFPAGE_ATTRIBS_RANGE_START = 1,
                BF_INCL_COLOR = BFPAGE_ATTRIBS_RANGE_START,
                BF_INCL_ATTRIB,
                BF_INCL_FIELDS,
                BF_INCL_EXTENDED_ASCII,
                BF_WAIT_FOR_FULL_PAGE,
                BF_RAW_PAGE_DATA,
                BF_INCL_FIELD_INDEX,
                BF_PAGE_IN_UNICODE,
                BFPAGE_ATTRIBS_RANGE_END_
            }

            /// <summary>
            /// Holds the starting offset. The constructor parameter with the same name is advanced
            /// past each byte as it is read.
            /// </summary>
            int updateOffset;       //track this objects place in the data buffer

            int nextOffset;         //only valid after constructor

            private int row;        // Quote page row for FIRST character of this range
            private int column;     // Quote page column for the FIRST character of this range
            private int length;     // Number of quote page characters in this range
            private int flags;      // bfpage_attribs for data

            private char[] data;    // Does not provide data length, therefore must use this.length. Includes the goofy Bloomberg "ellipses" in place of long character strings.  For example..."AT..."
            private char[] colors;  // Only valid if (flags & BF_INCL_COLOR)
            private char[] attributes;    // Only valid if (flags & BF_INCL_ATTRIB)
            private QuoteV300X quoteV300X;      //Only valid if (flags & BF_INCL_FIELDS)

            /// <summary>
            /// Layout: row, column, length and flags in one byte each, then length text bytes,
            /// then, depending on flags, length colour bytes, length attribute bytes and a 32-byte
            /// quote. For example, length 5 with only colours set gives nextOffset = start + 4 + 5
            /// + 5 = start + 14.
            /// </summary>
            internal IndividualUpdate(byte[] dataBytes, int updateOffset)
            {
                try
                {
                    this.updateOffset = updateOffset;

                    // Each field is a single unsigned byte, so row, column and length are all in
                    // the range 0 to 255.
                    this.row = dataBytes[updateOffset];
                    this.column = dataBytes[updateOffset += 1];
                    this.length = dataBytes[updateOffset += 1];
                    this.flags = dataBytes[updateOffset += 1];

                    this.data = new char[this.length];
                    for (int i = 0; i < this.length; ++i)
                    {
                        // Each byte is widened straight to a char, which reads the text as
                        // single-byte characters.
                        this.data[i] = (char)dataBytes[updateOffset += 1];
                    }

                    // BFPAGE_ATTRIBS_RANGE_START has the same value as BF_INCL_COLOR, so this
                    // tests the colour bit.
                    if (IDFFFLAGBIT(bfpage_attribs.BFPAGE_ATTRIBS_RANGE_START))
                    {
                        this.colors = new char[this.length];
                        for (int i = 0; i < this.length; ++i)
                        {
                            this.colors[i] = (char)dataBytes[updateOffset += 1];
                        }
                    }

                    if (IDFFFLAGBIT(bfpage_attribs.BF_INCL_ATTRIB))
                    {
                        this.attributes = new char[this.length];
                        for (int i = 0; i < this.length; ++i)
                        {
                            this.attributes[i] = (char)dataBytes[updateOffset += 1];
                        }
                    }

                    if (IDFFFLAGBIT(bfpage_attribs.BF_INCL_FIELDS))
                    {
                        // The pre-increment moves past the last byte consumed so far to the first
                        // byte of the quote.
                        this.quoteV300X = new QuoteV300X(dataBytes, ++updateOffset);
                        // After this step updateOffset points at the quote's last byte, which
                        // keeps the rule that updateOffset always sits on the last byte consumed.
                        updateOffset += QuoteV300X.BytesLength - 1;     //offset here will advanceby 1 for the loop
                    }

                    // updateOffset points at the last byte read, so the next update starts one
                    // byte later.
                    nextOffset = updateOffset + 1;
                }
                catch (Exception ex)
                {
                    log.Error(ex);

                    this.row = 0;
                    this.column = 0;
                    this.length = 0;
                    this.flags = 0;
                    throw;
                }
            }

            /// <summary>
            /// bitnum counts from 1, so value 1 tests mask 0x01 and value 3 tests mask 0x04.
            /// </summary>
            private Boolean IDFFFLAGBIT(bfpage_attribs bitnum)
            {
                return ((this.flags & (1 << ((int)bitnum - 1))) != 0);
            }

            internal int NextOffset { get { return nextOffset; } }

            /// <summary>
            /// First row the update applies to
            /// </summary>
            public Int32 Row { get { return this.row; } }

            /// <summary>
            /// First column the update applies to
            /// </summary>
            public Int32 Column { get { return this.column; } }

            /// <summary>
            /// Number of columns the update text it may occupy
            /// </summary>
            public Int32 Length { get { return this.length; } }

            /// <summary>
            /// Bit flags for the attributes BF_page_attribs
            /// </summary>
            public Int32 Flags { get { return this.flags; } }

            /// <summary>
            /// Updated text starting at orow and column ocol.
            /// </summary>
            public char[] Data { get { return this.data; } }

            /// <summary>
            /// On, if any, syntax coloring for the updated range
            /// </summary>
            public char[] Colors { get { return this.colors; } }

            /// <summary>
            /// Field/Quote attribute flags
            /// </summary>
            public char[] Attributes { get { return this.attributes; } }

            /// <summary>
            /// If not null, Bloomberg field or quote data corresponding to this object in QuoteV300X format
            /// </summary>
            public QuoteV300X QuoteV300X { get { return this.quoteV300X; } }

            public override string ToString()
            {
                StringBuilder myString = new StringBuilder();

                // always expected
                myString.Append("Update row " + this.Row.ToString() + ", column " + this.Column.ToString() + ", length " + this.Length.ToString() + ", flags " + this.Flags.ToString() + ", data " + new String(this.Data));

                myString.Append(this.Colors == null ? ", No Colors" : ", Has Colors");
                myString.Append(this.Attributes == null ? ", No Attributes" : ", Has Attributes");
                myString.Append(this.QuoteV300X == null ? ", No QuoteV300X" : ", " + this.QuoteV300X.ToString());

                return myString.ToString();
            }
        }

        /// <summary>
        /// Represents a quote returned from the Bloomberg QuoteV300X struct
        /// </summary>
        public class QuoteV300X
        {
            /// <summary>
            /// Fixed width of the symbol text. Padding bytes stay in Symbol as chars.
            /// </summary>
            private const int BF_SYMBOL_LEN_v300 = 24;

            private Int32 row;                      // Quote page row
            private Int32 col;                      // Quote page column
            private Int32 width;                    // Quote page width
            private Boolean updated;                // Was quote updated
            private String symbol;                  // Symbol
            private Int32 permissionID;             // Subscription permissionID

            /// <summary>
            /// Layout: row, col, width and updated in one byte each, then 24 symbol bytes, then a
            /// 4-byte permission id, for 4 + 24 + 4 = 32 bytes in all, matching BytesLength.
            /// </summary>
            internal QuoteV300X(byte[] data, int offset)
            {
                try
                {
                    this.row = data[offset];
                    this.col = data[++offset];
                    this.width = data[++offset];
                    this.updated = (data[++offset] != 0);

                    char[] myChars = new char[BF_SYMBOL_LEN_v300];
                    for (int i = 0; i < BF_SYMBOL_LEN_v300; i++)
                    {
                        myChars[i] = (char)data[++offset];
                    }
                    this.symbol = new String(myChars);
                    // The pre-increment moves from the last symbol byte to the first byte of the
                    // permission id, which is offset + 28 from the start of the quote.
                    this.permissionID = BytePacker.unpack4ByteNum(data, ++offset);
                }
                catch (Exception ex)
                {
                    log.Error(ex);

                    this.row = 0;
                    this.col = 0;
                    this.width = 0;
                    this.updated = false;
                    this.symbol = "";
                    this.permissionID = 0;
                }
            }
            /// <summary>
            /// First row the quote data applies to
            /// </summary>
            public Int32 Row { get { return this.row; } }

            /// <summary>
            /// First column the quote data applies to
            /// </summary>
            public Int32 Column { get { return this.col; } }

            /// <summary>
            /// Field length or Dynamic_Char_Width for realtime quotes
            /// </summary>
            public Int32 Width { get { return this.width; } }

            /// <summary>
            /// True if the quote was updated, false if it's stale
            /// </summary>
            public Boolean Updated { get { return this.updated; } }


            /// <summary>
            /// Security symbol
            /// </summary>
            public String Symbol { get { return this.symbol; } }

            /// <summary>
            /// Quote permissions ID
            /// </summary>
            public Int32 PermissionID { get { return this.permissionID; } }

            /// <summary>
            /// Must stay equal to the bytes the constructor reads. IndividualUpdate uses it to skip
            /// past the quote.
            /// </summary>
            internal static Int32 BytesLength
            {
                get
                {
                    return 32;
                }
            }

            public override string ToString()
            {
                return "QuoteV300X row " + this.Row.ToString() + ", col " + this.Column.ToString() + ", width " + this.Width.ToString() + ", updated " + this.Updated.ToString() + ", symbol " + this.Symbol + ", permID " + this.PermissionID.ToString();
            }
        }  
    }
}
