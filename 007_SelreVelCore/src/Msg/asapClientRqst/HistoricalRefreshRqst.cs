/*
 * Builds and reads a fixed-size client request asking for historical data on one symbol over a
 * time range. Each property reads or writes its own field straight in the shared Bytes buffer at a
 * fixed offset after the base header. The typed constructor therefore only has the base class
 * allocate the buffer and then fills every field through the setters. The byte-array constructor
 * wraps existing bytes that the properties decode in place, and the request reports that no
 * response is expected.
 */
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.Util;
using System;
using System.Text;

namespace SelreVel.Core.Msg.asapClientRqst
{
	/// <summary>
	///   DSMGR originates a request for historical refresh data on an
	///   instrument symbol.  An instrument's data structure must have been
	///   subscribed by the server before it may be referenced in a Historical
	///   Refresh request.
	/// </summary>
	internal class HistoricalRefreshRqst : BaseClientSynchRqst
	{
		private const int TIME_LEN = 4;

		private const int TYPE_LEN = 1;

		private const int SYMBOL_LEN = 24;

		private const int START_TIME_OFFSET = START_OFFSET;			// 17 (+ 0) zero

		private const int END_TIME_OFFSET = START_TIME_OFFSET + TIME_LEN;		// 21 (+ 4) zero

		private const int TYPE_OFFSET = END_TIME_OFFSET + TIME_LEN;			// 25 (+ 4) zero

		private const int SYMBOL_OFFSET = TYPE_OFFSET + TYPE_LEN;			// 26 (+ 1) zero

		/// <summary>
		/// The body adds 33 bytes to the header: two 4-byte times, a 1-byte type code and a 24-byte
		/// symbol area.
		/// </summary>
		internal const int HIST_REFRESH_RQST_LENGTH = SYMBOL_OFFSET + SYMBOL_LEN;	// 50 (+ 24) zero


		internal HistoricalRefreshRqst(byte[] msg) : base(msg)
		{
		}

		internal HistoricalRefreshRqst
		(
			string symbol,
			InstrumentCreator.HistoricalRefreshType refreshType,
			DateTime startTime,
			DateTime endTime
		) : base(HIST_REFRESH_RQST_LENGTH, 28)
		{
			// Each assignment packs into Bytes, so the base constructor must already have
			// allocated the full 50-byte buffer.
			StartTime = startTime;
			EndTime = endTime;
			RefreshType = refreshType;
			Symbol = symbol;
		}

		internal string Symbol {
			get { return BytePacker.unpackString(Bytes, SYMBOL_OFFSET); }
			set {
				// Only the symbol's own ASCII bytes are copied; any bytes after them in the
				// 24-byte area are left as they were.
				byte[] b = Encoding.ASCII.GetBytes(value.ToCharArray());
				Array.Copy(b, 0, Bytes, SYMBOL_OFFSET, b.Length);
			}
		}


		internal InstrumentCreator.HistoricalRefreshType RefreshType {
			get {
				// Any unrecognized code byte, including 0, falls to the default and reads as
				// Daily, so the getter returns one of four values.
				char type = (char)Bytes[TYPE_OFFSET];
				switch (type) {
					case 'm':
						return InstrumentCreator.HistoricalRefreshType.Mtab;
					case 't':
						return InstrumentCreator.HistoricalRefreshType.Tick;
					case 'i':
						return InstrumentCreator.HistoricalRefreshType.IDay;
					case 'd':
					default:
						return InstrumentCreator.HistoricalRefreshType.Daily;
				}
			}
			set {
				// Writes the one-letter code the getter maps back; any value outside the three
				// named cases is written as 'd'.
				switch (value) {
					case InstrumentCreator.HistoricalRefreshType.Mtab:
						Bytes[TYPE_OFFSET] = (byte)'m'; break;
					case InstrumentCreator.HistoricalRefreshType.Tick:
						Bytes[TYPE_OFFSET] = (byte)'t'; break;
					case InstrumentCreator.HistoricalRefreshType.IDay:
						Bytes[TYPE_OFFSET] = (byte)'i'; break;
					case InstrumentCreator.HistoricalRefreshType.Daily:
					default:
						Bytes[TYPE_OFFSET] = (byte)'d'; break;
				}
			}
		}

		internal DateTime StartTime {
			get {
				return AspenDate.minsSince1900Factory(
						(int)BytePacker.unpack4ByteNum(Bytes, START_TIME_OFFSET));
			}
			set {
				// The converted value is cast to uint and packed into 4 bytes; the getter casts it
				// back to int before turning it into a DateTime.
				uint millToMins = (uint)AspenDate.getMinsSince1900(value);
				BytePacker.pack4ByteNum(Bytes, START_TIME_OFFSET, millToMins);
			}
		}

		internal DateTime EndTime {
			get {
				return AspenDate.minsSince1900Factory(
						(int)BytePacker.unpack4ByteNum(Bytes, END_TIME_OFFSET));
			}
			set {
				uint millToMins = (uint)AspenDate.getMinsSince1900(value);
				BytePacker.pack4ByteNum(Bytes, END_TIME_OFFSET, millToMins);
			}
		}

		/// <summary>
		/// Returns false, marking this request as one with no response.
		/// </summary>
		internal override System.Boolean ResponseExpected {
			get { return false; }
		}

		public override string ToString()
		{
			StringBuilder buffy = new StringBuilder();
			buffy.Append(GetType().FullName);
			buffy.Append(" symbol : " + Symbol);
			buffy.Append(", refreshType : " + RefreshType.ToString() + " ");
			// Shows the raw packed number in brackets beside its converted DateTime, so the stored
			// value and its conversion can be compared.
			buffy.Append(", StartTime["
				+ BytePacker.unpack4ByteNum(Bytes, START_TIME_OFFSET)
				+ "]: " + StartTime.ToString());
			buffy.Append(", EndTime["
				+ BytePacker.unpack4ByteNum(Bytes, END_TIME_OFFSET)
				+ "]: " + EndTime.ToString());
			buffy.Append(base.ToString() + "]");

			return buffy.ToString();
		}
	}
}
