using SelreVel.Core.API.Util;
using SelreVel.Core.Util;




namespace SelreVel.Core.Msg.asapClientRqst {
    
    /// <summary>
    /// This class represents an asap client request: BT_FUND_REQUEST. This
    /// request asks the server for information about the fact type contract
    /// and value. If the end user wants real-time data updates, this request
    /// adds the specified inum to their monitor list of inums to watch.
    /// </summary>
    internal class GetFund : BaseClientSynchRqst {
    
        // Package this class'es member variables within the msg byte array
        private const int BTMODE_OFFSET = full_network_header_len;
        /// <summary>
        /// Body layout: btMode (4), fdmode (4), inum (4), so MSG_LEN is the header plus 12.
        /// </summary>
        private const int BTMODE_LEN    = 4; // in bytes
        private const int FDMODE_OFFSET = BTMODE_OFFSET + BTMODE_LEN;
        private const int FDMODE_LEN    = 4; // in bytes
        private const int INUM_OFFSET   = FDMODE_OFFSET + FDMODE_LEN;
        private const int INUM_LEN      = 4; // in bytes
        private const int MSG_LEN       = INUM_OFFSET + INUM_LEN;


        /// <summary>
        /// When startWatching is true, the server also adds this inum to the real-time watch list.
        /// </summary>
        internal GetFund(int inum, BTSearchType btMode, bool startWatching) : base(MSG_LEN, MT_BT_GET_FUND) {

            Inum = inum;
            BTMode = btMode.SearchVal;
            StartWatching = startWatching;
        }



        internal int BTMode {
            get { return BytePacker.unpack4ByteNum(Bytes, BTMODE_OFFSET); }
            set { BytePacker.pack4ByteNum(Bytes, BTMODE_OFFSET, value); }
        }

        internal int   Inum {
            get { return BytePacker.unpack4ByteNum(Bytes, INUM_OFFSET); }
            set { BytePacker.pack4ByteNum(Bytes, INUM_OFFSET, value); }
        }

        internal bool  StartWatching {
            get {
                    // Any nonzero value reads as true; the setter only ever writes 1 or 0.
                    int fdmode = BytePacker.unpack4ByteNum( Bytes, FDMODE_OFFSET );
                    return fdmode != 0;
                }
            set { 
                BytePacker.pack4ByteNum( Bytes, FDMODE_OFFSET, ( value ? 1 : 0 ) );
            }
        }

        public override string ToString() {
            return "GetFund inum " + Inum.ToString() + ", mode " + BTMode.ToString() +
                    ", startWatching " + StartWatching.ToString() + " " + base.ToString();
        }
    }
}
