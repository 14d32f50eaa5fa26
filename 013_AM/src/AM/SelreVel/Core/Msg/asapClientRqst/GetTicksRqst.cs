/*
 * Builds and reads a fixed 33-byte request for ticks of one instrument. The selects bit set
 * travels in the QData byte through the base constructor, and Selects reads it back from there.
 * The other fields are packed at fixed offsets after byte 17, and the requested count is clamped
 * into a range. The instrument id and request id stay on the object only, so an instance wrapped
 * around a received byte[] has them unset.
 */
namespace AM.SelreVel.Core.Msg.asapClientRqst {
	using System;
	using System.Text;

	using AM.SelreVel.Core.Msg;
	using AM.SelreVel.Core.API.TimeServices;
	using AM.SelreVel.Core.Util;

	/// <summary>
	/// This class can be used to instantiate an GetTicksRqst from a raw message
	/// received over the SyncChannel <br />
	/// GetTicksRqst(byte[] msg) <br />
	/// To create a request to be sent over the SendSyncChannel use<br />
	/// GetTicksRqst(...)
	/// </summary>
	internal class GetTicksRqst: BaseClientSynchRqst {
		private const int INUM_OFFSET					= 17;
		private const int INUM_LEN						= 4;
		private const int MAX_COUNT_OFFSET				= 21;
		private const int MAX_COUNT_LEN					= 2;
		private const int START_TIME_OFFSET				= 23;
		private const int TIME_LEN						= 4;
		private const int END_TIME_OFFSET				= 27;
		/// <summary>
		/// The exclude mask field is two bytes wide, so the flags must fit in 16 bits. USE_TRULE at
		/// 32768 (0x8000) is the highest bit that fits.
		/// </summary>
		private const int EXCLUDE_MASK_OFFSET			= 31;
		private const int EXCLUDE_MASK_LEN				= 2;
		
		/// <summary>
		/// 33 is EXCLUDE_MASK_OFFSET 31 plus EXCLUDE_MASK_LEN 2.
		/// </summary>
		internal const int GET_TICK_RQST_LENGTH			= 33;
		internal const int MAX_TICKS					= 32000;
		internal const int MIN_TICKS					= 2048;
		
		/// <summary>
		/// Each select is its own bit, so callers OR them into one byte. For example, PRICE_SELECT
		/// | VOLUME_SELECT gives 6.
		/// </summary>
		internal const byte PREVIEW_SELECT				= 1;
		internal const byte PRICE_SELECT				= 2;
		internal const byte VOLUME_SELECT				= 4;
		internal const byte TIME_SELECT					= 8;
		internal const byte BATE_SELECT					= 16;
		internal const byte BARRIER_SELECT				= 32;

		/// <summary>
		/// Each exclude flag is also a distinct bit and is ORed into ExcludeMask.
		/// </summary>
		internal const int EXCLUDE_TRADE			    = 1;
		internal const int EXCLUDE_BID				    = 2;
		internal const int EXCLUDE_ASK				    = 4;
		internal const int EXCLUDE_SETTLE			    = 8;
		internal const int LME_HACK					    = 16;
		internal const int USE_TRULE					= 32768;
		private int instID;
		string requestID;			

		internal GetTicksRqst(byte[] msg)
			: base(msg) { }

		internal GetTicksRqst(int inum, DateTime startTime,
			DateTime endTime, uint maxCount, byte selects, uint excludeMask, int instID, string requestID)
			: base(GET_TICK_RQST_LENGTH,(byte)ClientServerMessageType.GET_TICKS, selects, 1) {
			this.Inum = inum;
			// Keeps MaxCount between MIN_TICKS and MAX_TICKS. For example, 50000 becomes 32000, 0
			// or 100 becomes 2048, and 5000 is stored as given.
			if (maxCount > MAX_TICKS) {
				this.MaxCount = MAX_TICKS;
			} else if (maxCount < MIN_TICKS) {
				this.MaxCount = MIN_TICKS;
			} else {
				this.MaxCount = maxCount;
			}
            this.StartTime = startTime;
			this.EndTime = endTime;
			this.InstID = instID;
			this.ExcludeMask = excludeMask;
			this.requestID = requestID;
		}

		internal string RequestID {
			get { return requestID; }
			set { requestID = value; }
		}

		internal int InstID {
			get { return instID; }
			set { instID = value; }
		}

		/// <summary>
		/// Combination of (byte)PREVIEW_SELECT, PRICE_SELECT, VOLUME_SELECT, TIME_SELECT, BATE_SELECT, BARRIER_SELECT
		/// </summary>
		internal byte Selects { get { return (byte)QData; } } // Position in header bytes
		
		internal int Inum {
			get { return BytePacker.unpack4ByteNum(this.Bytes, INUM_OFFSET); }
			set { BytePacker.pack4ByteNum(this.Bytes, INUM_OFFSET, (uint)value); }
		}

		/// <summary>
		/// Only two bytes are reserved, and 32000 fits in them.
		/// </summary>
		internal uint MaxCount {
			get { return (uint) BytePacker.unpack2ByteNum(this.Bytes, MAX_COUNT_OFFSET); }
			set { BytePacker.pack2ByteNum(this.Bytes, MAX_COUNT_OFFSET, value); }
		}

		/// <summary>
		/// StartTime and EndTime use the same AspenDate minute-count conversion as the bar request,
		/// each into its own 4-byte slot.
		/// </summary>
		internal DateTime StartTime {
			get {
				int minsSince1900 = BytePacker.unpack4ByteNum(this.Bytes, START_TIME_OFFSET);
				return AspenDate.minsSince1900Factory(minsSince1900);
			}
			set {
				uint qMinsSince1900 = (uint) AspenDate.getMinsSince1900(value);
				BytePacker.pack4ByteNum(this.Bytes, START_TIME_OFFSET, qMinsSince1900);
			}
		}

		internal DateTime EndTime {
			get {
				int minsSince1900 = BytePacker.unpack4ByteNum(this.Bytes, END_TIME_OFFSET);
				return AspenDate.minsSince1900Factory(minsSince1900);
			}
			set {
				uint qMinsSince1900 = (uint) AspenDate.getMinsSince1900(value);
				BytePacker.pack4ByteNum(this.Bytes, END_TIME_OFFSET, qMinsSince1900);
			}
		}
		
		/// <summary>
		/// The getter returns the raw two-byte value. The named flags are tested against it only in
		/// ToString.
		/// </summary>
		internal uint ExcludeMask {
			get { return (uint) BytePacker.unpack2ByteNum(this.Bytes, EXCLUDE_MASK_OFFSET); }
			set { BytePacker.pack2ByteNum(this.Bytes, EXCLUDE_MASK_OFFSET, value); }
		}

		internal override bool ResponseExpected {
			get { return true; }
		}
		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			sb.Append(this.GetType().FullName); 
			sb.Append(" instID : " + InstID);
			sb.Append(", requestID : " + RequestID + " ");
			sb.Append("[ Inum: " + this.Inum);
			sb.Append(", MaxCount: " + this.MaxCount);
			// Prints the raw minute count before the decoded date, so both can be compared when
			// checking a conversion.
			sb.Append(", StartTime[" + BytePacker.unpack4ByteNum(this.Bytes, START_TIME_OFFSET) + "]: " + this.StartTime);
			sb.Append(", EndTime[" + BytePacker.unpack4ByteNum(this.Bytes, END_TIME_OFFSET) + "]: " + this.EndTime);
			byte selects = Selects;
			// Convert.ToString with base 16 prints the hex value without leading zeros. Each set
			// bit then adds its name, in bit order.
			sb.Append(", Selects [0x" + Convert.ToString(selects, 16) + "]: ");
			if ((selects & PREVIEW_SELECT) > 0) sb.Append("Preview ");
			if ((selects & PRICE_SELECT) > 0) sb.Append("Price ");
			if ((selects & VOLUME_SELECT) > 0) sb.Append("Volume ");
			if ((selects & TIME_SELECT) > 0) sb.Append("Time ");
			if ((selects & BATE_SELECT) > 0) sb.Append("Bate ");
			if ((selects & BARRIER_SELECT) > 0) sb.Append("Barrier ");
			uint exclude = ExcludeMask;
			sb.Append(", Exclude[0x" + Convert.ToString(exclude, 16) + "]: ");
			// Each set exclude flag appends its name. Asks are printed before Bids, which differs
			// from their bit order.
			if ((exclude & EXCLUDE_TRADE) != 0) sb.Append("Trades ");
			if ((exclude & EXCLUDE_ASK) != 0) sb.Append("Asks ");
			if ((exclude & EXCLUDE_BID) != 0) sb.Append("Bids ");
			if ((exclude & EXCLUDE_SETTLE ) != 0) sb.Append("Settles ");
			if ((exclude & LME_HACK ) != 0) sb.Append("LME hack ");
			if ((exclude & USE_TRULE ) != 0) sb.Append("use trule ");
			// The base description is appended last, inside the closing bracket.
			sb.Append(base.ToString() + "]");
			return sb.ToString();
		}
	}
}
