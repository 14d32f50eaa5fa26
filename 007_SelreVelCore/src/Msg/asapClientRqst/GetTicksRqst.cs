/*
 * Builds a GET_TICKS request. After the network header it packs an inum, a tick count limit, start
 * and end times, an exclusion mask and a start block, while the select flags ride in QData. The
 * constructor clamps the count, writes the times, then derives the start block from the times as
 * they read back from the bytes. The instance and request IDs stay in fields and are not sent.
 * ToString decodes both the select and the exclusion bit sets by name.
 */
using System;
using System.Text;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;




namespace SelreVel.Core.Msg.asapClientRqst {
    
    /// <summary>
    /// This class represents an asap client request: GET_TICKS. This request
    /// asks the server for tick data based upon a range of time.
    /// </summary>
    internal class GetTicksRqst : BaseClientSynchRqst {
        
        private const int INUM_OFFSET                = full_network_header_len;
        private const int INUM_LEN                   = ( 32 / 8 );
        private const int MAX_COUNT_OFFSET           = INUM_OFFSET + INUM_LEN;
        private const int MAX_COUNT_LEN              = ( 16 / 8 );
        private const int START_TIME_OFFSET          = MAX_COUNT_OFFSET + MAX_COUNT_LEN;
        private const int TIME_LEN                   = ( 32 / 8 );
        private const int END_TIME_OFFSET            = START_TIME_OFFSET + TIME_LEN;
        private const int EXCLUDE_MASK_OFFSET        = END_TIME_OFFSET + TIME_LEN;
        private const int EXCLUDE_MASK_LEN           = ( 16 / 8 );
        private const int START_BLOCK_OFFSET         = EXCLUDE_MASK_OFFSET + EXCLUDE_MASK_LEN;
        private const int START_BLOCK_LEN            = ( 16 / 8 );

        /// <summary>
        /// The body is 4 + 2 + 4 + 4 + 2 + 2, that is 18 bytes after the header.
        /// </summary>
        internal const int GET_TICK_RQST_LENGTH     = START_BLOCK_OFFSET + START_BLOCK_LEN;

        internal const int MAX_TICKS = 32000;
        internal const int MIN_TICKS = 2048;


        /// <summary>
        /// Bit flags passed to the constructor as selects and stored as QData; they can be
        /// combined, so PRICE_SELECT | VOLUME_SELECT gives 0x06.
        /// </summary>
        internal const byte PREVIEW_SELECT           = 0x01;
        internal const byte PRICE_SELECT             = 0x02;
        internal const byte VOLUME_SELECT            = 0x04;
        internal const byte TIME_SELECT              = 0x08;
        internal const byte BATE_SELECT              = 0x10;
        internal const byte BARRIER_SELECT           = 0x20;


        /// <summary>
        /// Bits of the 2-byte exclusion mask; USE_TRULE is the top bit of those 16.
        /// </summary>
        internal const int  EXCLUDE_TRADE            = 0x0001;
        internal const int  EXCLUDE_BID              = 0x0002;
        internal const int  EXCLUDE_ASK              = 0x0004;
        internal const int  EXCLUDE_SETTLE           = 0x0008;
        internal const int  LME_HACK                 = 0x0010;
        internal const int  USE_TRULE                = 0x8000;


        private int instID;

        //  The request ID that identifies which PacingPair within the instID's
        //  PacingController we are using.
        private int requestID;

        internal GetTicksRqst( byte[] msg ) : base( msg ) {
        }

        internal GetTicksRqst(int inum, DateTime startTime, DateTime endTime,
                              uint maxCount, byte selects, uint excludeMask,
                              int instID, int requestID) :

            // GET_TICK_RQST_LENGTH is message length
            // MT_GET_TICKS_RQST is message type
            // selects are QData
            base(GET_TICK_RQST_LENGTH, MT_GET_TICKS_RQST, selects, 1)
        {
            Inum = inum;

			// Keeps the count within 2048 to 32000: 100 becomes 2048, 50000 becomes 32000, and
			// 5000 stays 5000.
			if (maxCount > MAX_TICKS)
                MaxCount = MAX_TICKS;
			else if (maxCount < MIN_TICKS)
                MaxCount = MIN_TICKS;
			else
                MaxCount = maxCount;

			StartTime = startTime;
            EndTime = endTime;
            InstID = instID;
            // The mask is packed into a 2-byte field.
            ExcludeMask = excludeMask;
            this.requestID = requestID;

            // Must run after StartTime and EndTime are set, because it compares the values read
            // back from the bytes. A start later than the end yields 2047; otherwise, including
            // when the two are equal, it yields 0.
            StartBlock = (uint)(StartTime > EndTime ? 2047 : 0);
        }


        internal int RequestID { get { return requestID; } }

        internal int InstID {
            get { return instID; }
            set { instID = value; }
        }

        internal byte  Selects {
            // Reads QData back as a byte, matching the byte that was passed as selects.
            get { return (byte)QData; }
        }

        internal int   Inum {
            get { return BytePacker.unpack4ByteNum(Bytes, INUM_OFFSET); }
            set { BytePacker.pack4ByteNum(Bytes, INUM_OFFSET, (uint)value); }
        }

		internal uint  MaxCount {
			get { return (uint)BytePacker.unpack2ByteNum(Bytes, MAX_COUNT_OFFSET);}
            set { BytePacker.pack2ByteNum(Bytes, MAX_COUNT_OFFSET, value); }
		}

		internal DateTime StartTime {
			get {
					return AspenDate.minsSince1900Factory(
						BytePacker.unpack4ByteNum(Bytes, START_TIME_OFFSET));
                }
			set {
					// The time goes into the message as the value AspenDate.getMinsSince1900
					// returns, cast to uint and packed into 4 bytes. The getter rebuilds the
					// DateTime from that stored number rather than from the assigned value.
					uint barTime = (uint)AspenDate.getMinsSince1900(value);
					
					BytePacker.pack4ByteNum(Bytes, START_TIME_OFFSET, barTime);
                }
		}

		internal DateTime EndTime {
			get {
					return AspenDate.minsSince1900Factory(
						BytePacker.unpack4ByteNum(Bytes, END_TIME_OFFSET));
                }
			set {
					uint barTime = (uint)AspenDate.getMinsSince1900(value);
					BytePacker.pack4ByteNum(Bytes, END_TIME_OFFSET, barTime);
                }
		}

        internal uint ExcludeMask {
            get { return (uint)BytePacker.unpack2ByteNum(Bytes, EXCLUDE_MASK_OFFSET);}
            set { BytePacker.pack2ByteNum(Bytes, EXCLUDE_MASK_OFFSET, value); }
        }

        internal uint StartBlock {
            get{ return (uint)BytePacker.unpack2ByteNum(Bytes, START_BLOCK_OFFSET); }
            set{ BytePacker.pack2ByteNum(Bytes, START_BLOCK_OFFSET, value); }
        }

        internal override bool ResponseExpected { get { return true; } }

		public override string ToString() {
			StringBuilder sb = new StringBuilder();
            sb.Append(GetType().FullName);
			sb.Append(" instID : " + InstID.ToString());
			sb.Append(", requestID : " + RequestID.ToString() + " ");
			sb.Append("[ Inum: " +  Inum.ToString());
            sb.Append(", MaxCount: " + MaxCount.ToString());
            // Prints the raw packed number in brackets beside the converted DateTime, so the
            // stored value and its reading can be compared.
            sb.Append(", StartTime[" + BytePacker.unpack4ByteNum(Bytes, START_TIME_OFFSET).ToString() + "]: " + StartTime.ToString());
            sb.Append(", EndTime[" + BytePacker.unpack4ByteNum(Bytes, END_TIME_OFFSET).ToString() + "]: " +  EndTime.ToString());

			byte s = Selects;
			sb.Append(", Selects [0x" + Convert.ToString(s, 16) + "]: ");
			if ((s & PREVIEW_SELECT) > 0) sb.Append("Preview ");
			if ((s & PRICE_SELECT) > 0) sb.Append("Price ");
			if ((s & VOLUME_SELECT) > 0) sb.Append("Volume ");
			if ((s & TIME_SELECT) > 0) sb.Append("Time ");
			if ((s & BATE_SELECT) > 0) sb.Append("Bate ");
			if ((s & BARRIER_SELECT) > 0) sb.Append("Barrier ");

            uint e = ExcludeMask;
            sb.Append(", Exclude[0x" + Convert.ToString(e, 16) + "]: ");
            // Ask is tested before bid here, so the printed names do not follow the bit order.
            if ((e & EXCLUDE_TRADE) > 0) sb.Append("Trades ");
            if ((e & EXCLUDE_ASK) > 0) sb.Append("Asks ");
            if ((e & EXCLUDE_BID) > 0) sb.Append("Bids ");
            if ((e & EXCLUDE_SETTLE) > 0) sb.Append("Settles ");
            if ((e & LME_HACK) > 0) sb.Append("LME hack ");
            if ((e & USE_TRULE) > 0) sb.Append("use trule ");

            // base.ToString() is appended inside the closing bracket.
            sb.Append(base.ToString() + "]");
            return sb.ToString();
		}
    }
}
