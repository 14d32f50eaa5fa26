/*
 * Parses a binary packet into a header of count, cycle and time, followed by count variable-length
 * updates. The BridgeObject constructor reads the fixed header. It then builds each
 * IndividualUpdate at the offset where the previous one ended, taken from its NextOffset. Each
 * update reads four single-byte header values and its character data, then optional color,
 * attribute and QuoteV300X blocks chosen by bits of its flags byte. Any exception during parsing
 * leaves the BridgeObject with count 0, cycle 0, DateTime.MinValue and null Updates.
 */
using System;
using System.Text;
using AM.SelreVel.Core.API.TimeServices;
using AM.SelreVel.Core.Util;


namespace AM.SelreVel.Core.API.FFPage
{
    public class BridgeObject
    {
        /// <summary>
        /// Header layout: count in bytes 0-1, cycle in bytes 2-3, time in bytes 4-7, and the first
        /// update starting at byte 8.
        /// </summary>
        private const int COUNT_OFFSET = 0;
        private const int COUNT_LEN = 2;
        private const int CYCLE_OFFSET = 2;
        private const int CYCLE_LEN = 2;
        private const int TIME_OFFSET = 4;
        private const int TIME_LEN = 4;
        private const int FIRST_UPDATE_OFFSET = 8;

        private int count;
        private int cycle;
        private DateTime time;
        /// <summary>
        /// Null whenever count is not positive or parsing failed; otherwise holds exactly count
        /// entries in packet order.
        /// </summary>
        private IndividualUpdate[] updates;


        internal BridgeObject(byte[] data)
        {
            try
            {
                count = BytePacker.unpack2ByteNum(data, COUNT_OFFSET);
                cycle = BytePacker.unpack2ByteNum(data, CYCLE_OFFSET);
                // Time and updates are read only for a positive count, so a packet with count 0
                // leaves time at its default, which equals DateTime.MinValue, and Updates null.
                if (count > 0)
                {
                    time = AspenDate.minsSince1900Factory(BytePacker.unpack4ByteNum(data, TIME_OFFSET));
                    updates = new IndividualUpdate[count];
                    // Updates lie back to back with no index, so each start depends on the sizes
                    // of all earlier ones, and one malformed update shifts every later offset.
                    int updateOffset = FIRST_UPDATE_OFFSET;
                    for (int i = 0; i < count; i++)
                    {
                        updates[i] = new IndividualUpdate(data, updateOffset);
                        // Example: an update at offset 8 with length 3 and no flag bits uses bytes
                        // 8 through 14, so the next one starts at 15.
                        updateOffset = updates[i].NextOffset;
                    }
                }
            }
            catch (Exception)
            {
                // A throw from any update, for example a read past the end of data, discards the
                // whole packet, including updates already parsed.
                count = 0;
                cycle = 0;
                time = DateTime.MinValue;
                updates = null;
            }
        }


        public int Count
        {
            get { return count; }
        }

        public int Cycle
        {
            get { return cycle; }
        }

        public DateTime Time
        {
            get { return time; }
        }

        public IndividualUpdate[] Updates
        {
            get { return updates; }
        }

        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            result.Append("BridgeObject count " + Count + ", cycle " + Cycle + ", time " + Time.ToString());
            // Needed because Updates is null for an empty or failed packet.
            if (Updates != null)
            {
                foreach (IndividualUpdate u in Updates)
                    result.Append(", " + u);
            }
            return result.ToString();
        }


        /// <summary>
        /// One update: row, column, length and flags bytes, then length data bytes and the optional
        /// blocks that the flags select.
        /// </summary>
        public class IndividualUpdate
        {
            #region Private fields.

            private int updateOffset;
            private int nextOffset;

            private int row;
            private int column;
            private int length;
            private int flags;

            /// <summary>
            /// Each byte becomes one char with the same numeric value, so values 0-255 map to
            /// U+0000-U+00FF without any text encoding.
            /// </summary>
            private char[] data;
            /// <summary>
            /// These three stay null unless the matching flag bit is set; ToString tests them for
            /// null.
            /// </summary>
            private char[] colors = null;
            private char[] attributes = null;
            private QuoteV300X quoteV300X = null;

            #endregion

            #region  Flags enumerations ...

            /// <summary>
            /// Values are 1-based bit numbers into the flags byte, turned into masks by
            /// IDFFFLAGBIT; BFPAGE_ATTRIBS_RANGE_START shares value 1 with BF_INCL_COLOR.
            /// </summary>
            private enum bfpage_attribs
            {
                BFPAGE_ATTRIBS_RANGE_START = 1,
                BF_INCL_COLOR = BFPAGE_ATTRIBS_RANGE_START,
                BF_INCL_ATTRIB = 2,
                BF_INCL_FIELDS = 3,
                BF_INCL_EXTENDED_ASCII = 4,
                BF_WAIT_FOR_FULL_PAGE = 5,
                BF_RAW_PAGE_DATA = 6,
                BF_INCL_FIELD_INDEX = 7,
                BF_PAGE_IN_UNICODE = 8,
                BFPAGE_ATTRIBS_RANGE_END_ = 9
            }

            #endregion

            #region Constructors and Initialization ...


            internal IndividualUpdate(byte[] dataBytes, int updateOffset)
            {
                try
                {
                    this.updateOffset = updateOffset;
                    // updateOffset is pre-incremented before each later read, so throughout the
                    // parse it names the last byte consumed rather than the next one.
                    this.row = dataBytes[updateOffset];
                    this.column = dataBytes[++updateOffset];
                    this.length = dataBytes[++updateOffset];
                    this.flags = dataBytes[++updateOffset];

                    this.data = new char[length];
                    for (int i = 0; i < length; i++)
                        this.data[i] = (char) dataBytes[++updateOffset];

                    // Bit 0 of flags (mask 1): one color byte per data character follows the data.
                    if (IDFFFLAGBIT(bfpage_attribs.BFPAGE_ATTRIBS_RANGE_START))
                    {
                        this.colors = new char[length];
                        for (int i = 0; i < length; i++)
                            this.colors[i] = (char) dataBytes[++updateOffset];
                    }

                    // Bit 1 (mask 2): one attribute byte per data character follows.
                    if (IDFFFLAGBIT(bfpage_attribs.BF_INCL_ATTRIB))
                    {
                        this.attributes = new char[length];
                        for (int i = 0; i < length; i++)
                            this.attributes[i] = (char) dataBytes[++updateOffset];
                    }

                    // Bit 2 (mask 4): a fixed 32-byte QuoteV300X block follows, starting one past
                    // the last consumed byte.
                    if (IDFFFLAGBIT(bfpage_attribs.BF_INCL_FIELDS))
                    {
                        this.quoteV300X = new QuoteV300X(dataBytes, ++updateOffset);
                        // Moves to the block's last byte to keep the last-consumed convention; a
                        // block starting at 15 leaves updateOffset at 46 and NextOffset at 47.
                        updateOffset += QuoteV300X.BytesLength - 1;
                    }

                    // One past the last consumed byte. An exception is passed on, so the packet
                    // falls back to count 0.
                    this.nextOffset = updateOffset + 1;
                }
                catch (Exception)
                {
                    // The rethrow makes the BridgeObject constructor discard the whole packet, so
                    // these zeroed values are never read through a finished instance.
                    row = 0;
                    column = 0;
                    length = 0;
                    flags = 0;
                    throw;
                }
            }

            /// <summary>
            /// Maps bit number n to mask 1 &lt;&lt; (n - 1); for example BF_INCL_FIELDS (3) tests
            /// mask 4, and flags 5 selects colors and the quote block but not attributes.
            /// </summary>
            private bool IDFFFLAGBIT(bfpage_attribs bitnum)
            {
                return ((flags & (1 << ((int) bitnum - 1))) != 0);
            }

            #endregion

            internal int NextOffset
            {
                get { return nextOffset; }
            }

            public int Row
            {
                get { return row; }
            }

            public int Column
            {
                get { return column; }
            }

            public int Length
            {
                get { return length; }
            }

            public int Flags
            {
                get { return flags; }
            }

            public char[] Data
            {
                get { return data; }
            }

            public char[] Colors
            {
                get { return colors; }
            }

            public char[] Attributes
            {
                get { return attributes; }
            }

            public QuoteV300X QuoteV300X
            {
                get { return quoteV300X; }
            }

            public override string ToString()
            {
                StringBuilder result = new StringBuilder();
                result.Append("Update row " + Row + ", column " + Column + ", length " + Length + ", flags " + Flags + ", data " + new string(Data));
                result.Append(Colors == null ? ", No Colors" : ", Has Colors");
                result.Append(Attributes == null ? ", No Attributes" : ", Has Attributes");
                result.Append(this.QuoteV300X == null ? ", No QuoteV300X" : ", " + this.QuoteV300X);

                return result.ToString();
            }
        }


        /// <summary>
        /// Fixed 32-byte block: row, column, width and updated bytes at offsets 0-3, a 24-byte
        /// symbol at 4-27, and a 4-byte permission ID at 28-31.
        /// </summary>
        public class QuoteV300X
        {
            private const int BF300_MAXSYMBLEN = 24;

            private int row;
            private int col;
            private int width;
            private bool updated;
            private string symbol;
            private int permissionID;

            internal QuoteV300X(byte[] data, int offset)
            {
                try
                {
                    this.row = data[offset];
                    this.col = data[++offset];
                    this.width = data[++offset];
                    this.updated = (data[++offset] != 0);
                    char[] chars = new char[BF300_MAXSYMBLEN];
                    for (int i = 0; i < BF300_MAXSYMBLEN; i++)
                        chars[i] = (char) data[++offset];
                    // The symbol always has 24 characters, padding bytes included, because nothing
                    // trims it.
                    this.symbol = new string(chars);
                    this.permissionID = BytePacker.unpack4ByteNum(data, ++offset);
                }
                catch (Exception)
                {
                    // Unlike IndividualUpdate this constructor does not rethrow, so a short buffer
                    // yields zeroed fields here while the caller still advances its offset by 32.
                    this.row = 0;
                    this.col = 0;
                    this.width = 0;
                    this.updated = false;
                    this.symbol = "";
                    this.permissionID = 0;
                }
            }

            public int Row
            {
                get { return row; }
            }

            public int Column
            {
                get { return col; }
            }

            public int Width
            {
                get { return width; }
            }

            public bool Updated
            {
                get { return updated; }
            }

            public string Symbol
            {
                get { return symbol; }
            }

            public int PermissionID
            {
                get { return permissionID; }
            }

            /// <summary>
            /// Must equal the bytes the constructor reads (4 + 24 + 4), because IndividualUpdate
            /// advances its offset by this value.
            /// </summary>
            internal static int BytesLength
            {
                get { return 32; }
            }

            public override string ToString()
            {
                return "QuoteV300X row " + Row + ", col " + Column + ", width " + Width + ", updated " + Updated.ToString() + ", symbol " + Symbol + ", permID " + PermissionID;
            }
        }
    }
}
