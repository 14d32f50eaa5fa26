using SelreVel.Core.Util;




namespace SelreVel.Core.Msg.asapClientRqst {

    /// <summary>
    /// This class represents the client request: GET_NEWS_STORY_RQST.  The
    /// server will respond with a news story based upon the specified handle.
    /// </summary>
    internal class GetNewsStoryRqst : BaseNewsRqst {

        /// <summary>
        /// The body is a single four-byte story handle.
        /// </summary>
        private const int HANDLE_OFFSET = full_network_header_len;
        private const int HANDLE_LEN = 4; // in bytes
        private const int MSG_LEN = HANDLE_OFFSET + HANDLE_LEN;


        /// <summary>
        /// Wraps an existing buffer.
        /// </summary>
        internal GetNewsStoryRqst( byte[] msg ) : base( msg ) {
        }

        internal GetNewsStoryRqst( int storyID, API.News.NewsMessageHandler newsMessageHandler )
            : base( MSG_LEN, MT_GET_NEWS_STORY_RQST, newsMessageHandler ) {
            // The story handle is the only field; the reply is delivered through the news handler.
            StoryID = storyID;
        }



        internal int   StoryID {
            get { return BytePacker.unpack4ByteNum(Bytes, HANDLE_OFFSET); }
            set { BytePacker.pack4ByteNum(Bytes, HANDLE_OFFSET, value); }
        }

        public override string ToDebugString() {
            return base.ToString() + ", StoryID: " + StoryID.ToString();
        }
    }
}
