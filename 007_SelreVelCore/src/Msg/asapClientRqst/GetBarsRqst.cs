using System;
using System.Text;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;




namespace SelreVel.Core.Msg.asapClientRqst {

    /// <summary>
    /// This class represents an asap client request: GET_BARS. This request
    /// asks the server for bar data based upon a range of time.
    /// </summary>
    internal class GetBarsRqst : BaseClientSynchRqst {


        /// <summary>
        /// Upper bound on bars per request; the constructor clamps any larger maxBars down to this
        /// value, so the two-byte count field never carries more.
        /// </summary>
        internal const int MAX_BARS = 250;


        /// <summary>
        /// Used to indicate that the request wants to IGNORE deleted bars.  This is
        /// the normal mode of operation.  Deleted bars basically don't appear to
        /// exist to API clients.
        /// </summary>
        internal const int IGNORE_DELETED_BARS = 0x1;
        /// <summary>
        /// Used to indicate that the request wants to INCLUDE deleted bars.  This should
        /// only be used when your client knows what it is doing!
        /// </summary>
        internal const int INCLUDED_DELETED_BARS = 0x0;


        /// <summary>
        /// The body starts right after the shared network header and the fields are laid out back
        /// to back. Each offset is the previous offset plus its length, so resizing one field moves
        /// every field after it.
        /// </summary>
        private const int INUM_OFFSET = full_network_header_len;
        private const int INUM_LEN = 4;
        private const int MAX_COUNT_OFFSET = INUM_OFFSET + INUM_LEN;
        private const int MAX_COUNT_LEN = 2;
        private const int BAR_WIDTH_OFFSET = MAX_COUNT_OFFSET + MAX_COUNT_LEN;
        private const int BAR_WIDTH_LEN = 2;
        private const int START_TIME_OFFSET = BAR_WIDTH_OFFSET + BAR_WIDTH_LEN;
        private const int START_TIME_LEN = 4;
        private const int END_TIME_OFFSET = START_TIME_OFFSET + START_TIME_LEN;
        private const int END_TIME_LEN = 4;


        /// <summary>
        /// Total length is the header plus 4+2+2+4+4 = 16 body bytes; it must equal END_TIME_OFFSET
        /// + END_TIME_LEN.
        /// </summary>
        internal const int GET_BARS_RQST_LEN = full_network_header_len +
                                                        INUM_LEN +
                                                        MAX_COUNT_LEN +
                                                        BAR_WIDTH_LEN +
                                                        START_TIME_LEN +
                                                        END_TIME_LEN;


        // Asap Server indicates 1 day bars by a width of 1440 (mins) instead
        // of 1000 which is what appears in the API.Util..PriceBarWidth class
        internal const int SERVER_DAILY_BAR = 1440;

        // mask off extra stuff (i.e. the flex volume request)
        internal const uint BW_MASK = 0x3fffu;
        // use 40-bit volume from dbbars
        internal const uint USE_DBBAR_VL = 0x4000u;


        private int instID;
        // The request ID that identifies which PacingPair within the 
        // instID's PacingController we are using.
        private int requestID;


        /// <summary>
        /// Constructor - used to create a new GetBars request for transmission
        /// to an Asap server.
        /// </summary>
        /// <param name="inum"></param>
        /// <param name="maxBars"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="barWidth"></param>
        /// <param name="instID"></param>
        /// <param name="requestID"></param>
        internal GetBarsRqst(int inum, uint maxBars, DateTime startTime,
                                             DateTime endTime, uint barWidth,
                                             int instID, int requestID)
            : base(GET_BARS_RQST_LEN, MT_GET_BARS_RQST, 1, 1) {

            // Each property writes straight into Bytes, so the field values live only in the
            // packed buffer.
            Inum = inum;

			// Requests above MAX_BARS are silently reduced (for example 1000 becomes 250); smaller
			// values, zero included, pass through unchanged.
			if (maxBars > MAX_BARS)
				MaxCount = MAX_BARS;
			else
				MaxCount = maxBars;

			// Times are stored as whole minutes since 1900 in four bytes, so seconds are lost and
			// reading back returns the minute value.
			StartTime = startTime;
            EndTime = endTime;
            // The full value is packed, flag bits included; only the getter masks with BW_MASK.
            BarWidth = barWidth;
            InstID = instID;
            this.requestID = requestID;

            // Taken from the caller's barWidth rather than the packed field, so it reflects the
            // USE_DBBAR_VL bit as it was passed in.
            FlexLargeVol = ((barWidth & USE_DBBAR_VL) != 0);
        }


        internal int RequestID { get { return requestID; } }

        internal int   Inum {
            get { return BytePacker.unpack4ByteNum(Bytes, INUM_OFFSET); }
            set {
                    BytePacker.pack4ByteNum(
                        Bytes, INUM_OFFSET, (uint)value);
                }
        }

        internal int InstID {
            get { return instID; }
            set { instID = value; }
        }

        internal bool FlexLargeVol { get; private set; }

        internal uint  MaxCount {
            get { return (uint)BytePacker.unpack2ByteNum(Bytes, MAX_COUNT_OFFSET); }
            set { BytePacker.pack2ByteNum(Bytes, MAX_COUNT_OFFSET, value); }
        }

        internal uint  BarWidth {
            // Masking with BW_MASK strips flag bits such as USE_DBBAR_VL, so this returns only the
            // width in minutes. For example, 0x4000 | 1440 reads back as 1440.
            get { return (uint)(BytePacker.unpack2ByteNum(Bytes, BAR_WIDTH_OFFSET) & BW_MASK); }
            set { BytePacker.pack2ByteNum(Bytes, BAR_WIDTH_OFFSET, value); }
        }

		internal DateTime StartTime {
			get {
					return AspenDate.minsSince1900Factory(
						BytePacker.unpack4ByteNum(Bytes, START_TIME_OFFSET));
                }
            set {
					// The cast to uint takes the minute count as it is; a time that gives a
					// negative count turns into a large unsigned value.
					uint barTime = 
						(uint)AspenDate.getMinsSince1900(value);
					
					BytePacker.pack4ByteNum(Bytes, START_TIME_OFFSET, barTime);
                }
        }

		internal DateTime EndTime {
			get {
					return AspenDate.minsSince1900Factory(
						BytePacker.unpack4ByteNum(Bytes, END_TIME_OFFSET));
                }
            set {
					uint barTime = 
						(uint)AspenDate.getMinsSince1900(value);

					BytePacker.pack4ByteNum(Bytes, END_TIME_OFFSET, barTime);
                }
        }

        internal override bool ResponseExpected { get { return true; } }

		public override string ToString() {
			StringBuilder sb = new StringBuilder();
            sb.Append(GetType().FullName);
			sb.Append("[ Inum: " + Inum.ToString());
            sb.Append(", MaxCount: " + MaxCount.ToString());
            sb.Append(", BarWidth: " + BarWidth.ToString());
            sb.Append(", StartTime: " + StartTime.ToString());
            sb.Append(", EndTime: " + EndTime.ToString());
            sb.Append(base.ToString() + "]");
            return sb.ToString();
		}
    }
}
