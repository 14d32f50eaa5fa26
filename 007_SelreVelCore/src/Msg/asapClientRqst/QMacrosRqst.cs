using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Main;
using SelreVel.Core.Util;
using System;
using System.Text;

namespace SelreVel.Core.Msg.asapClientRqst
{
	/// <summary>
	/// DSMgr Originated Message asapClientRqst/asapServerRqst
	/// 
	/// MsgID = 17
	/// 
	/// This function is used to request for a macro list from the
	/// server. The client can specify macro with, the sort
	/// mode, AllSym, etc. so the server can send the list in a
	/// specific order.
	/// </summary>
	internal class QMacrosRqst : BaseClientSynchRqst
	{
		// the macro should be the last item
		// so that varialbe length of symbol can always be accomodated.
		private const int ALLSYM_OFFSET   = CommMsgBody.START_OFFSET;			// 17	(17 + 0)
		/// <summary>
		/// Each of the three leading fields is 2 bytes. The symbol therefore starts at byte 23.
		/// </summary>
		private const int OPTLIST_OFFSET  = ALLSYM_OFFSET  + QMacro.ALLS_LEN;	// 19	(17 + 2)
		private const int SORTMODE_OFFSET = OPTLIST_OFFSET + QMacro.OPTLIST_LEN;	// 21	(19 + 2)
		private const int MACRO_OFFSET    = SORTMODE_OFFSET + QMacro.SORT_LEN;	// 23	(21 + 2)

		private QMacro qMacro;

		internal QMacrosRqst(byte[] msg) : base (msg)
		{
		}

		/// <summary>
		/// The length is 40 plus the symbol length plus one. This leaves room after the symbol for
		/// a terminating zero byte, which allocation has already cleared.
		/// </summary>
		internal QMacrosRqst(string symbol, QMacro qMacro) : base
				(40 + symbol.Length + 1, 17)
		{
			// The defaults ask for no AllSym, no option list and sort mode 0.
			AllSym = 0;
			OptList = false;
			SortMode = 0;
			MacroSymbol = symbol;
			this.qMacro = qMacro;
		}

		internal QMacro MyQMacro {
			get { return qMacro; }
		}

		internal Int32 AllSym {
			get { return BytePacker.unpack2ByteNum(Bytes, ALLSYM_OFFSET); }
			set { BytePacker.pack2ByteNum(Bytes, ALLSYM_OFFSET, (uint)value); }
		}

		internal Boolean OptList {
			get { return BytePacker.unpack2ByteNum(Bytes, OPTLIST_OFFSET) != 0; }
			// The flag is stored as a 2-byte 0 or 1. Any non-zero value reads back as true.
			set { BytePacker.pack2ByteNum(Bytes, OPTLIST_OFFSET, (uint)(value ? 1 : 0)); }
		}

		internal Int32 SortMode {
			get { return BytePacker.unpack2ByteNum(Bytes, SORTMODE_OFFSET); }
			set { BytePacker.pack2ByteNum(Bytes, SORTMODE_OFFSET, (uint)value); }
		}

		internal String MacroSymbol {
			get { return BytePacker.unpackString(Bytes, MACRO_OFFSET); }
			set {
				byte[] b = Encoding.ASCII.GetBytes(value.ToCharArray());
				Array.Copy(b, 0, Bytes, MACRO_OFFSET, b.Length);
			}
		}


		internal override Boolean ResponseExpected {
			// logout now looks like a macro list response
			// and screws up faux java code
			// when this changes need to make sure your
			// response is cool.
			get { return true; } // logout msg look like macro list response
		}
		
		public override string ToString()
		{
			return ( base.ToString() + "QMacrosRqst Macro:" + MacroSymbol + " AllSym:" + AllSym 
				+ " OptList:" + OptList + " SortMode:" + SortMode);
		}
	}
}
