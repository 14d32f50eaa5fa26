namespace AM.SelreVel.Core.Msg.asapClientRqst {
	using System.Collections.Generic;
	using AM.SelreVel.Core.Util;

	/// <summary>
	/// To create a request to be sent over the SendResyncChannel use<br />
	/// ClientDataWriteFileRqst.factory(...) 
	/// </summary>
	internal class ClientDataWriteFileRqst: BaseClientDataRqst {
		private const int PATH_DATA_OFFSET = 19;
		private const int MAX_DATA_LEN = 20480;		// 20KB
		private ClientDataWriteFileRqst initRqst;
		/// <summary>
		/// This factory should be called instead of the regular constructor since writeFile request
		/// may need to be broken up into chunks due to git to git size restrictions (25KB).
		/// </summary>
		/// <param name="branch">ClientService branch index from which this request was received</param>
		/// <param name="path">full path to file that this data will write to</param>
		/// <param name="data">Contents of what will be written. Should be broken up into
		/// appropriate chunks (<25KB) to fit in gits</param>
		public static List<ClientDataWriteFileRqst> factory(int branch, string path, byte[] data) {
			// The path request is always first in the list; an empty data array returns it alone,
			// with no chunk flagged last.
			List<ClientDataWriteFileRqst> retList = new List<ClientDataWriteFileRqst>();
			ClientDataWriteFileRqst rqst = new ClientDataWriteFileRqst(branch, path);
			ClientDataWriteFileRqst origRqst = rqst;
			retList.Add(rqst);
			int dataOffset = 0;
			int dataLen;
			// Example: 50000 bytes gives chunks of 20480, 20480 and 9040, only the last flagged.
			while (dataOffset < data.Length) {
				dataLen = ClientDataWriteFileRqst.MAX_DATA_LEN;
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
				rqst = new ClientDataWriteFileRqst(branch, bits, isLast);
				rqst.initRqst = origRqst;
				retList.Add(rqst);
			}
			return retList;
		}
		// build a ClientDataWriteFileRqst for the specified path to create the writeFile request.
		private ClientDataWriteFileRqst(int branch, string path)
			: base(branch, ClientDataWriteFileRqst.PATH_DATA_OFFSET + path.Length + 1, ClientDataMsgType.WRITE_FILE) {
			BytePacker.writeString(this.Bytes, path, ClientDataWriteFileRqst.PATH_DATA_OFFSET, this.Bytes.Length - ClientDataWriteFileRqst.PATH_DATA_OFFSET);
			this.QData = FIRST_RQST_OF_GROUP_BYTE;
		}

		// build a ClientDataWriteFileRqst for the specified path and data to be written...
		private ClientDataWriteFileRqst(int branch, byte[] data, bool isLast)
			: base(branch, ClientDataWriteFileRqst.PATH_DATA_OFFSET + data.Length, ClientDataMsgType.WRITE_FILE) {
			for (int i = 0; i < data.Length; ++i) {
				this.Bytes[ClientDataWriteFileRqst.PATH_DATA_OFFSET + i] = data[i];
			}
			if (isLast) {
				// Middle chunks carry neither first nor last flag; a receiver tells them apart
				// only by position.
				this.QData = LAST_RQST_OF_GROUP_BYTE;
			}
		}
		/// Used to determine if this request was the last of as series of rqsts to be sent to write a file
		public bool isFinal() {
			return (QData & LAST_RQST_OF_GROUP_BYTE) == LAST_RQST_OF_GROUP_BYTE;
		}
		/// Used to determine if this was the first request in a series of rqsts sent to write a file
		public bool isFirst() {
			return (QData & FIRST_RQST_OF_GROUP_BYTE) == FIRST_RQST_OF_GROUP_BYTE;
		}
		/// Return number of bytes (sequence) in the data within this packet
		public int getDataLen() {
			// For the path request this is the path length plus its null.
			return this.Bytes.Length - ClientDataWriteFileRqst.PATH_DATA_OFFSET;
		}
		/// Returns first request in write group of multiple writeFileRqst 
		internal ClientDataWriteFileRqst InitRqst {
			get { return this.initRqst; }
			set { this.initRqst = value; }
		}
		/// generate string for debugging
		public string toString() {
			return "ClientDataWriteFileRqst  first " + this.isFirst() + ", final " + this.isFinal() + ", dataLen " + this.getDataLen() + " " + base.ToString();
		}
	}
}
