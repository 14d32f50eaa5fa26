/*
 * Builds and reads a fixed 33-byte request for bars of one instrument. Each wire field sits at a
 * fixed offset starting at byte 17, and the properties read and write those bytes directly through
 * BytePacker rather than keeping copies. The public constructor fills the fields one after another
 * and caps the bar count. The byte[] constructor wraps a received message, so its properties
 * decode whatever the sender wrote.
 */
namespace AM.SelreVel.Core.Msg.asapClientRqst {
	using System;
	using System.Text;

	using AM.SelreVel.Core.Msg;
	using AM.SelreVel.Core.API.TimeServices;
	using AM.SelreVel.Core.Util;

	/// <summary>
	/// This class can be used to instantiate an GetBarsRqst from a raw message
	/// received over the SyncChannel <br />
	/// GetBarsRqst(byte[] msg) <br />
	/// To create a request to be sent over the SendSyncChannel use<br />
	/// GetBarsRqst(...)
	/// </summary>
	internal class GetBarsRqst: BaseClientSynchRqst {
		internal const int MAX_BARS					= 250;
		internal const int IGNORE_DELETED_BARS		= 1;
		internal const int INCLUDED_DELETED_BARS	= 0;

		private const int INUM_OFFSET				= 17;
		private const int INUM_LEN					= 4;
		private const int MAX_COUNT_OFFSET			= 21;
		private const int MAX_COUNT_LEN				= 2;
		private const int BAR_WIDTH_OFFSET			= 23;
		private const int BAR_WIDTH_LEN				= 2;
		private const int START_TIME_OFFSET			= 25;
		private const int START_TIME_LEN				= 4;
		private const int END_TIME_OFFSET			= 29;
		private const int END_TIME_LEN				= 4;
		
		/// <summary>
		/// 33 is the end of the last field: END_TIME_OFFSET 29 plus END_TIME_LEN 4.
		/// </summary>
		internal const int GET_BARS_RQST_LEN		= 33;
		
		internal const int SERVER_DAILY_BAR			= 60 * 24; // 24 hrs * 60 = 1440 mins
		/// <summary>
		/// instID and requestID live only on the object and are never packed into Bytes, so an
		/// instance built from a received byte[] holds 0 and null here until they are set.
		/// </summary>
		int instID;
		string requestID;			

		internal GetBarsRqst(byte[] msg)
			: base(msg) { }

		/// <summary>
		/// The base call passes 1 as the QData byte and 1 as the sequence number, in the same
		/// argument order the other requests use.
		/// </summary>
		internal GetBarsRqst(int inum, uint maxBars, DateTime startTime,
			DateTime endTime, uint barWidth, int instID, string requestID)
			: base(GET_BARS_RQST_LEN,(byte)ClientServerMessageType.GET_BARS, (byte) 1, 1){
			this.Inum = inum;
			// The cap equals MAX_BARS, written as a literal. For example, 1000 is stored as 250
			// and 100 is stored as 100. Because the parameter is unsigned, zero is the smallest
			// value that gets through.
			if (maxBars > 250) {
				this.MaxCount = 250;
			} else {
				this.MaxCount = maxBars;
			}
			this.StartTime = startTime;
			this.EndTime = endTime;
			this.BarWidth = barWidth;
			this.InstID = instID;
			this.requestID = requestID;
		}

		internal string RequestID {
			get { return requestID; }
			set { requestID = value; }
		}

		internal int Inum {
			get { return BytePacker.unpack4ByteNum(this.Bytes, INUM_OFFSET);  }
			set { BytePacker.pack4ByteNum(this.Bytes, INUM_OFFSET, (uint)value); }
		}
		internal int InstID {
			get { return instID; }
			set { instID = value; }
		}

		/// <summary>
		/// MaxCount and BarWidth each occupy only two bytes on the wire.
		/// </summary>
		internal uint MaxCount {
			get { return (uint) BytePacker.unpack2ByteNum(this.Bytes, MAX_COUNT_OFFSET); }
			set { BytePacker.pack2ByteNum(this.Bytes, MAX_COUNT_OFFSET, value); }
		}

		internal uint BarWidth {
			get { return (uint) BytePacker.unpack2ByteNum(this.Bytes, BAR_WIDTH_OFFSET); }
			set { BytePacker.pack2ByteNum(this.Bytes, BAR_WIDTH_OFFSET, value); }
		}

		/// <summary>
		/// Times are converted by AspenDate to a count of minutes and cast to uint for packing. The
		/// getter reverses this, so the value read back is whatever that minute count yields.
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
		internal override bool ResponseExpected {
			get { return true; }
		}
		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			sb.Append(this.GetType().FullName); 
			sb.Append("[ Inum: " + this.Inum);
			sb.Append(", MaxCount: " + this.MaxCount);
			sb.Append(", BarWidth: " + this.BarWidth);
			sb.Append(", StartTime: " + this.StartTime);
			sb.Append(", EndTime: " + this.EndTime);
			sb.Append(base.ToString() + "]");
			return sb.ToString();
		}
	}
}
