using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// Description of GetXTickerResp.
    /// </summary>
	// pack a RT_GET_XTICKER response message Aspen format.
    internal class GetXTickerResp : BaseServerSynchResp
    {
        /// <summary>
        /// Two-byte ID directly after the 17-byte header.
        /// </summary>
        private const int ID_OFFSET = 17;
        private const int ID_LEN = 2;
        
        internal GetXTickerResp(byte[] msg) : base(msg) {}
        
        // Gets the XTicker ID from the response packet.
		internal int XTickerID {
		    get {
	            return BytePacker.unpack2ByteNum(this.Bytes, ID_OFFSET);
		    }
		}
    }
}
