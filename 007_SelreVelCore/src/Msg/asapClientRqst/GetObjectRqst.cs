using SelreVel.Core.API.Util;
using SelreVel.Core.API.FFPage;
using SelreVel.Core.Util;




namespace SelreVel.Core.Msg.asapClientRqst {
    
    /// <summary>
    /// This class represents an asap client request: BT_GET_OBJECT. This
    /// request asks the server for a set of asap11 facts, based upon an object's
    /// ID string.
    /// </summary>
    internal class GetObjectRqst : BaseFFRqst {
        
        /// <summary>
        /// The object ID has a fixed 32-byte field; the writeString call is given that field
        /// length.
        /// </summary>
        private const int OBJECT_ID_OFFSET = full_network_header_len;
        private const int OBJECT_ID_LEN = 32; // in bytes
        private const int MSG_LEN = OBJECT_ID_OFFSET + OBJECT_ID_LEN;


        /// <summary>
        /// This constructor constructs a new GetObjectRqst class.
        /// </summary>
        internal GetObjectRqst( bool realTime, string objectID, FFHandler ffHandler )
            : base( MSG_LEN, MT_BT_GET_OBJECT, ffHandler )
        {
            RealTime = realTime;
            ObjectID = objectID;
        }




        internal bool  RealTime {
            // Compares the masked value with 1, which holds only if Q_GET_OBJECT_REQUEST_RT is bit
            // 0.
            get { return ( ( QData & Q_GET_OBJECT_REQUEST_RT ) == 1 ); }
            set {
                    if ( value )
                        QData |= Q_GET_OBJECT_REQUEST_RT;
                    else
                        QData &= ~Q_GET_OBJECT_REQUEST_RT;
                }
        }

        internal string ObjectID {
            get { return BytePacker.unpackString(Bytes, OBJECT_ID_OFFSET); }
            set { BytePacker.writeString(Bytes, value, OBJECT_ID_OFFSET,
                                         OBJECT_ID_LEN); }
        }

        public override string ToString() {
            return "GetObjectRqst RealTime " + RealTime.ToString() + ", ObjectID " + ObjectID + base.ToString();
        }
    }
}
