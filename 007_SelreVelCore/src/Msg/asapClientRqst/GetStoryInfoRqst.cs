/*
 * Builds a news story status request for one story ID or for several, each ID packed as 4 bytes
 * after the network header. The single-ID constructor uses the STORY_STAT message type. The array
 * constructor uses STORIES_STAT, sizes the message to 4 bytes per ID and puts the count in QData.
 * ToDebugString picks its output by that message type.
 */
using System.Text;
using SelreVel.Core.Util;




namespace SelreVel.Core.Msg.asapClientRqst {

    /// <summary>
    /// This class represents the client requests:
    /// MT_NEWS_GET_STORY_STAT_REQUEST and
    /// MT_NEWS_GET_STORIES_STAT_REQUEST.
    /// </summary>
    internal class GetStoryInfoRqst : BaseNewsRqst {

        private const int HANDLE_OFFSET = full_network_header_len;
        private const int HANDLE_LEN = 4; // in bytes
        private const int MSG_LEN = HANDLE_OFFSET + HANDLE_LEN;
        /// <summary>
        /// Filled on the first StoryIDs read and cleared by every StoryIDs assignment.
        /// </summary>
        private int[] cachedHandles; // faster than converting each time



        internal GetStoryInfoRqst( byte[] msg ) : base( msg ) {
        }

        internal GetStoryInfoRqst( int storyID, API.News.NewsMessageHandler newsMessageHandler )
            : base( MSG_LEN, MT_NEWS_GET_STORY_STAT_REQUEST, newsMessageHandler ) {
            StoryID = storyID;
        }

        internal GetStoryInfoRqst(int[] storyIDs, API.News.NewsMessageHandler newsMessageHandler) :
                base(HANDLE_OFFSET + storyIDs.Length*4,
                    MT_NEWS_GET_STORIES_STAT_REQUEST, newsMessageHandler) {

            // For three IDs, QData is 3 and the message is HANDLE_OFFSET + 12 bytes; an empty
            // array gives QData 0 and no ID bytes.
            QData = storyIDs.Length;
            StoryIDs = storyIDs;
        }



        internal int   StoryID {
            get { return BytePacker.unpack4ByteNum(Bytes, HANDLE_OFFSET); }
            set { BytePacker.pack4ByteNum(Bytes, HANDLE_OFFSET, value); }
        }

        internal int[] StoryIDs {
            get {
                    if (cachedHandles == null) {
                        // The count comes from the message length, not from QData: 12 body bytes
                        // give 3 entries, and any leftover 1 to 3 bytes are dropped by integer
                        // division.
                        int arraySize = (Bytes.Length - HANDLE_OFFSET)/4;
                        cachedHandles = new int[arraySize];

                        for (int i = 0; i < arraySize; i++)
                            cachedHandles[i] = BytePacker.unpack4ByteNum(Bytes, HANDLE_OFFSET + (i * 4));
                    }

                    return cachedHandles;
                }
            set {
                    cachedHandles = null;
                    // Writes value.Length entries, so the message must already have 4 bytes of
                    // room per entry.
                    for (int i = 0; i < value.Length; i++)
                        BytePacker.pack4ByteNum(Bytes, HANDLE_OFFSET + (i * 4), value[i]);
                }
        }


        public override string ToDebugString() {
            if (MsgType == MT_NEWS_GET_STORY_STAT_REQUEST)
                return base.ToString() + ", StoryID: " + StoryID.ToString();
            else {
                StringBuilder storyIdsStr = new StringBuilder();

                foreach (int storyID in StoryIDs)
                    storyIdsStr.Append(" " + storyID.ToString());

                return base.ToString() + ", StoryIDs: " + storyIdsStr.ToString();
            }
        }
    }
}
