namespace AM.SelreVel.Core.Msg.asapNotice
{
	/// <summary>
	/// Description of FundNotice.
	/// </summary>
	/// 
	// A RT_NOTICE/NLFUND_UPDATE.
	internal class FundNotice:BaseServerNotice
	{
		// Offset at which the fund data starts.
		internal const int DATA_OFFSET = 17;
		private byte[] cachedBytes;

		// Constructs a FundNotice before unpacking the message
		internal FundNotice(byte[] msg):base(msg) {}




		// Extracts the fund data bytes of the message.

		internal byte[] DataBytes {
			get {
				// Copied once on first use and cached; later reads return the same array.
				if(cachedBytes==null){
					int dataLen = this.Bytes.Length - DATA_OFFSET;
					cachedBytes = new byte[dataLen];
					for (int i=0; i<dataLen; i++){	
						cachedBytes[i] = this.Bytes[i+DATA_OFFSET];
					}
				}
				return cachedBytes;
			}
		}
		
		public override string ToString() {
			return "FundNotice dataLen " + this.DataBytes.Length.ToString() + "]";
		}
	}
}
