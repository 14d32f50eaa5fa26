namespace AM.SelreVel.Core.Msg.asapClientRqst {
	using System;
	using System.Collections.Generic;
	using AM.SelreVel.Core.API.Util;
	using AM.SelreVel.Core.BaseCache.Instruments;
	using AM.SelreVel.Core.BaseCache;
	using AM.SelreVel.Core.Msg;
	
	
	using AM.SelreVel.Core.Util;

	/// <summary>
	/// To create a request to be sent over the SendSyncChannel use<br />
	/// one of
	/// FindMultipleRqst.symbolFactory(...)
	/// FindMultipleRqst.inumFactory(...)
	/// </summary>
	internal class FindMultipleRqst: BaseClientSynchRqst {
		private const byte QDATA_RT_ORIG			= 0x01;
		private const byte QDATA_RT_FLEX			= 0x02;
		private const byte QDATA_FIND_INUM		= 0x04;
		private const byte QDATA_GET_CONTRACT	= 0x08; // else getSymbol
		private const byte QDATA_FUND_DATA		= 0x10;

		private const int IBTMODE_OFFSET			= 17;
		private const int IBTMODE_LEN			= 4;
		private const int IFDMODE_OFFSET			= 21;
		private const int IFDMODE_LEN			= 4;	// 0 = existing only, 1 = forever in the future
		private const int SYMBOL_INUM_OFFSET		= 25;
		
		// self imposed limit to ensure not to much data for the static buffer...
		private const int THRESHOLD_LEN			= 1024;
		int findID;

		private FindMultipleRqst (int len, int findID) 
			: base (len, (byte) ClientServerMessageType.FIND_MULTIPLE){
			this.findID = findID;
		}

		/// <summary>
		/// Indicates whether or not the limit of how many symbols a FindMultiple request can hold - ie is the buffer beginning to close
		/// to capacity?
		/// </summary>
		/// <param name="instList">ICollection of instruments to be checked.</param>
		internal static bool maxSymbolsReached(ICollection<Instrument> instList) {
			// Under 100 entries the size is not summed at all, so short lists with very long
			// symbols still return false.
			if ((instList == null) || (instList.Count < 100)) {
				return false;
			}
			// instList.Count now known to be 100 or greater - time to count how large this buffer will be
			int retLen = SYMBOL_INUM_OFFSET;
			foreach (Instrument inst in instList) {
				// 1 = null byte after each symbol
				retLen += (inst.LookupSymbol.Length + 1);
			}
			// Example: 100 symbols of 9 chars give 25 + 100*10 = 1025, which reaches the 1024
			// limit.
			return retLen >= THRESHOLD_LEN;
		}
			
		/// <summary>
		/// Use to construct a Find Multiple Request from a collection of AspenSymbols. 
		/// </summary>
		internal static FindMultipleRqst symbolFactory(int findID, ICollection<String> symbols,
			bool rtUpdateOriginal, bool rtUpdateFlex, bool getFund) {
			int len = SYMBOL_INUM_OFFSET;
			foreach (String s in symbols) {
				// Each symbol takes its length plus a null; an empty collection leaves only the
				// fixed 25-byte header area.
				len += (s.Length + 1);
			}
			FindMultipleRqst retInstance = new FindMultipleRqst (len, findID);
			// Flags must be packed before the payload; both write into the same buffer at separate
			// offsets.
			retInstance.packRqstType(true, rtUpdateOriginal, rtUpdateFlex, getFund);
			retInstance.packSymbols(symbols);
			return retInstance;
		}

		/// <summary>
		/// Use to construct a Find Multiple Request from a collection of inums. 
		/// </summary>
		internal static FindMultipleRqst inumFactory(int findID, ICollection<int> inums,
			bool rtUpdateOriginal, bool rtUpdateFlex, bool getFund) {
			// Each inum is packed as a 4-byte number right after the header.
			int len = SYMBOL_INUM_OFFSET + inums.Count * 4;
			FindMultipleRqst retInstance = new FindMultipleRqst (len, findID);
			retInstance.packRqstType(false, rtUpdateOriginal, rtUpdateFlex, getFund);
			retInstance.packInums(inums);
			return retInstance;
		}

		internal int FindID {
			get { return this.findID; }
		}

		private void packRqstType(bool find, bool rtUpdateOriginal, bool rtUpdateFlex, bool getFund) {
			if (find) {
				// The find flag is set when packing symbols, not inums, despite its name.
				this.Bytes[QDATA_OFFSET]  |= QDATA_FIND_INUM;
			}
			// The contract flag is set on every request, so the symbol alternative in its comment
			// is never chosen here.
			this.Bytes[QDATA_OFFSET] |= QDATA_GET_CONTRACT;
			if (rtUpdateFlex) {
				this.Bytes[QDATA_OFFSET] |= QDATA_RT_FLEX;
			}
			if (rtUpdateOriginal) {
				this.Bytes[QDATA_OFFSET] |= QDATA_RT_ORIG;
			}
			if (getFund) {
				this.Bytes[QDATA_OFFSET] |= QDATA_FUND_DATA;
				// The search mode is written only with fundamentals; otherwise that field stays as
				// the base left it.
				BytePacker.pack4ByteNum(this.Bytes, IBTMODE_OFFSET, BTSearchType.Equal.SearchVal);
			}
		}
		private void packSymbols(ICollection<string> symbols) {
			int curOffset = SYMBOL_INUM_OFFSET;
			foreach (String s in symbols) {
				String qS = s;
				// Symbols that are neither quoted nor mixed case are sent in upper case; the
				// others keep their case.
				if (!AspenSymbol.IsQuoted(qS) && !AspenSymbol.IsMixedCase(qS)) {
					qS = qS.ToUpper();
				}
				// The sizes in symbolFactory assume upper-casing never changes a string's length.
				BytePacker.writeString(this.Bytes, qS, curOffset, qS.Length+1);
				curOffset += qS.Length+1;
			}
		}
		/// converts inums from int to byte string
		private void packInums(ICollection<int> inums) {
			int curOffset = SYMBOL_INUM_OFFSET;
			foreach (int i in inums) {
				BytePacker.pack4ByteNum(this.Bytes, curOffset, i);
				curOffset = curOffset + 4;
			}
		}
	}
}
