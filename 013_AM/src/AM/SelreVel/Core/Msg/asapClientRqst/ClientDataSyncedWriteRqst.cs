namespace AM.SelreVel.Core.Msg.asapClientRqst {
	using System;
	using System.Collections.Generic;
	using AM.SelreVel.Core.Util;

	/// <summary>
	/// To create a request to be sent over the SendResyncChannel use<br />
	/// ClientDataSyncedWriteRqst.factory(...) 
	/// </summary>
	internal class ClientDataSyncedWriteRqst: BaseClientDataRqst {
		private const int PATH_DATA_OFFSET = 19;
		private const int MAX_DATA_LEN = 8192;		// 8KB
		private ClientDataSyncedWriteRqst initRqst;
		private int writeIndex;
		/// <summary>
		/// This factory should be called instead of the regular constructor since writeFile request
		/// may need to be broken up into chunks due to git to git size restrictions (25KB).
		/// </summary>
		/// <param name="branch">ClientService branch index from which this request was received</param>
		/// <param name="path">full path to file that this data will write to</param>
		/// <param name="data">Contents of what will be written. Should be broken up into
		/// appropriate chunks (<25KB) to fit in gits</param>
		/// <param name="index">Index in temp file in which to store this write request that will overwrite this file once all its request chunks have been received.</param>
		public static List<ClientDataSyncedWriteRqst> factory(int branch, string path, byte[] data, int index) {
			// The returned list always starts with the path-only request, followed by zero or more
			// data chunks in order; an empty data array yields just the path request, so no chunk
			// is ever flagged last.
			List<ClientDataSyncedWriteRqst> retList = new List<ClientDataSyncedWriteRqst>();
			ClientDataSyncedWriteRqst rqst = new ClientDataSyncedWriteRqst(branch, path, index);
			ClientDataSyncedWriteRqst origRqst = rqst;
			retList.Add(rqst);
			int dataOffset = 0;
			int dataLen;
			int counter = 0;
			// Example: 20000 bytes gives chunks of 8192, 8192 and 3616, with counters 0, 1 and 2
			// and only the third flagged last.
			while (dataOffset < data.Length) {
				dataLen = MAX_DATA_LEN;
				bool isLast = false;
				if (data.Length - dataOffset <= MAX_DATA_LEN) {
					// this is the last piece of data
					dataLen = data.Length - dataOffset;
					isLast = true;
				}
				byte[] bits = new byte[dataLen];
				for (int dataCntr = 0; dataCntr < dataLen; ++dataCntr) {
					bits[dataCntr] = data[dataCntr+dataOffset];
				}
					
				dataOffset += dataLen;
				// The counter is carried in ExpansionLong so chunks can be ordered per write; it
				// starts at 0 with the first data chunk, not with the path request.
				rqst = new ClientDataSyncedWriteRqst(branch, bits, isLast, counter++, index);
				// Every data chunk points back to the same path request, which InitRqst then
				// returns.
				rqst.initRqst = origRqst;
				retList.Add(rqst);
			}
			return retList;
		}
		// build a ClientDataSyncedWriteRqst for the specified path to create the writeFile request.
		private ClientDataSyncedWriteRqst(int branch, string path, int index)
			: base(branch, PATH_DATA_OFFSET + path.Length + 1, ClientDataMsgType.SYNCED_WRITE_FILE) {
			BytePacker.writeString(this.Bytes, path, ClientDataSyncedWriteRqst.PATH_DATA_OFFSET, this.Bytes.Length - ClientDataSyncedWriteRqst.PATH_DATA_OFFSET);
			// Only the path request carries the first flag; data chunks never do.
			this.QData = FIRST_RQST_OF_GROUP_BYTE;
			this.writeIndex = index;
		}

		// build a ClientDataSyncedWriteRqst for the specified path and data to be written...
		private ClientDataSyncedWriteRqst(int branch, byte[] data, bool isLast, int counter, int index)
			: base(branch, PATH_DATA_OFFSET + data.Length, ClientDataMsgType.SYNCED_WRITE_FILE) {
			for (int i = 0; i < data.Length; ++i) {
				this.Bytes[ClientDataSyncedWriteRqst.PATH_DATA_OFFSET + i] = data[i];
			}
			if (isLast) {
				// A chunk that is not last keeps whatever QData the base gave it, so neither flag
				// is set on middle chunks.
				this.QData = LAST_RQST_OF_GROUP_BYTE;
			}
			this.ExpansionLong = counter;
			this.writeIndex = index;
		}
		/// Used to determine if this request was the last of as series of rqsts to be sent to write a file
		public bool isFinal() {
			return (QData & LAST_RQST_OF_GROUP_BYTE) == LAST_RQST_OF_GROUP_BYTE;
		}
		/// Used to determine if this was the first request in a series of rqsts sent to write a file
		/// First rqst = first and only to specify path to write to
		public bool isFirst() {
			return (QData & FIRST_RQST_OF_GROUP_BYTE) == FIRST_RQST_OF_GROUP_BYTE;
		}
		/// Return number of bytes (sequence) in the data within this packet
		public int getDataLen() {
			// On the path request this counts the path bytes plus its null, not file data.
			return this.Bytes.Length - ClientDataSyncedWriteRqst.PATH_DATA_OFFSET;
		}
		public int getWriteIndex() {
			return writeIndex;
		}
		/// Returns first request in write group of multiple writeFileRqst 
		internal ClientDataSyncedWriteRqst InitRqst {
			get { return this.initRqst; }
			set { this.initRqst = value; }
		}
		/// generate string for debugging
		public string toString() {
			return "ClientDataSyncedWriteRqst  first " + this.isFirst() + ", final " + this.isFinal() + ", dataLen " + this.getDataLen() + " " + base.ToString();
		}
	}
}
