/*
 * Requests the news category list. One constructor wraps an existing byte array; the other builds
 * a fixed 17-byte message with the caller's sequence number and QData zero.
 */
namespace SelreVel.Core.Msg.asapClientRqst {
    
    internal class GetDTNNewsCategoriesRqst : BaseClientSynchRqst {
        
        internal GetDTNNewsCategoriesRqst( byte[] msg ) : base(msg) {}


        internal GetDTNNewsCategoriesRqst(int mySeqNum) :

            // 17 is message length
            // 57 is message type
            // 0 is QData
            base(17, MT_GET_DTN_NEWS_CATEGORIES_RQST, 0, mySeqNum)
        {}



        internal override bool sendIfNotValidated() { return true; }

        public override string ToString() {
			return "GetDTNNewsCategoriesRqst [" + base.ToString() + "]";
        }
    }
}
