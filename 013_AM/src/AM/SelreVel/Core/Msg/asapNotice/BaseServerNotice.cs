using System;
using System.Text;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapNotice
{
    /// <summary>
    /// Description of BaseServerNotice.
    /// </summary>
    /// 
    // A RT_NOTICE.
    internal class BaseServerNotice:MelneRag
    {
        // Message notice types
        internal const int NOTICE_OFFSET = 4;

		// Spare space field.
		internal const int  QDATA_OFFSET = 5;

		// Message specific expansion area.
		internal const int RESERVED_OFFSET = 6;

		// Any rt_notice may add up to 16 bytes of additional info.
		internal const int EXPANSION_OFFSET = 8;
		/// <summary>A notice's body starts after the 17-byte header.</summary>
		internal const int NOTICE_DATA_OFFSET = 17;

		internal override string MsgName {
			get {
				switch (NoticeType) {
					case 0: return "Contract Update Notice";
					case 4: return "Historical Update Notice";
					case 8: return "Symbol Change Notice";
					case 2: return "News Notice";
					case 21: return "News Notify Notice";
					case 3: return "News Delete Notice";
					case 7: return "Time Set Notice";
					case 1: return "FF Notice";
					case 5: return "Feature Update";
					case 6: return "Exchange Notice";
					case 9: return "Alert Notice";
					case 10: return "Closure Notice";
					case 11: return "Object Notice";
					case 12: return "DTN Segment List Notice";
					case 13: return "DTN Segment Def Notice";
					case 14: return "DTN News Keylist Notice";
					case 15: return "DTN Seg Cat Map Notice";
					case 16: return "DTN Page Notice";
					case 17: return "DTN RT Page Notice";
					case 18: return "DTN Seg Notice";
					case 19: return "Fund Update Notice";
					case 20: return "Jacc Profile Notice";
					case 26: return "Flex Contract Notice";
					case 27: return "Flex DOM Notice";
					case 28: return "Thai News Notice";
					case 146: return "Blackbox Notice";
					case 30: return "XTicker Notice";
				}
				// Unknown notice types show the base name plus the type in hex, e.g. ":1e" for 30.
				return base.MsgName + ":" + Convert.ToString(NoticeType, 16);
			}
		}
		
		// Gets and sets the message notice field.
		internal virtual int NoticeType {
			get {
				return Bytes[NOTICE_OFFSET];
			}
			set {
				Bytes[NOTICE_OFFSET] = (byte)value;
			}
		}
		
		// Gets and sets the message spare space field.
        internal virtual int QData {
			get {
				return Bytes[QDATA_OFFSET];
			}
			set {
				Bytes[QDATA_OFFSET] = (byte)value;
			}
		}
		
		// Gets and sets the message reserved field.
		internal virtual int Reserved {
			get {
				return BytePacker.unpack2ByteNum(Bytes, RESERVED_OFFSET);
			}
			set {
				BytePacker.pack2ByteNum(Bytes, RESERVED_OFFSET, (uint)value);
			}
		}
		
		// Gets and sets the expansion field as a long.
		protected internal virtual int ExpansionLong {
			get{
				// Reads the 4 bytes at offset 13, inside the expansion area, not at its start.
				return BytePacker.unpack4ByteNum(Bytes, EXPANSION_OFFSET + 5);
			}
			set {
				BytePacker.pack4ByteNum(Bytes, EXPANSION_OFFSET + 5, (uint)value);
			}
		}
		
		// Constructs a BaseServerNoticeUnpacking the message.
		internal BaseServerNotice(byte[] msg):base(msg) {}
		
		// Creates a new base notice.
		internal BaseServerNotice(int len):base(len)
		{
			// The first two bytes hold the length excluding themselves, e.g. a 30-byte buffer
			// stores 28.
			BytePacker.pack2ByteNum(Bytes, 0, (uint)(len-2));
			// Every notice built here is given message type 1410.
			this.MsgType = 1410;
		}
		
		internal override bool sendIfNotValidated() {
			return false;
		}
		
		public override string ToString() {
			StringBuilder tmp = new StringBuilder("BaseServerNotice [");
			tmp.Append("NoticeType: "+this.MsgName+", ");
			tmp.Append("QData: 0x"+Convert.ToString(QData,16)+", ");
			tmp.Append("ExpLong: 0x"+Convert.ToString(ExpansionLong, 16)+", ");
			tmp.Append(base.ToString()+"]");
			return tmp.ToString();
		}
    }
}
