/*
 * Builds a numbered-story request that asks by either a 4-byte feed ID or a story name, with bit
 * 0x1 of Bytes[8] recording which. The feed-ID form is sized to end at NAME_OFFSET. The name form
 * adds the name's length plus one byte and writes the name after the 4-byte number slot, which it
 * leaves unset.
 */
using SelreVel.Core.Util;




namespace SelreVel.Core.Msg.asapClientRqst {

    /// <summary>
    /// This class represents the client request:
    /// MT_NEWS_GET_NUMBERED_STORY_BY_ID
    /// </summary>
    internal class GetNumberedStoryRqst : BaseNewsRqst {

        // Package this class'es member variables within the msg byte array
        private const int NUMBER_OFFSET    = full_network_header_len;
        private const int NUMBER_LEN       = ( 32 / 8 );
        private const int NAME_OFFSET      = NUMBER_OFFSET + NUMBER_LEN;



        internal GetNumberedStoryRqst( byte[] msg ) : base( msg ) {
        }

        internal GetNumberedStoryRqst( int feedID, API.News.NewsMessageHandler newsMessageHandler ) : base( NAME_OFFSET, MT_NEWS_GET_NUMBERED_STORY_BY_ID, newsMessageHandler ) {

            StoryByName = false;
            FeedID = feedID;
        }

        internal GetNumberedStoryRqst(string story_name, API.News.NewsMessageHandler newsMessageHandler)
            : base(NAME_OFFSET + story_name.Length + 1,
                    MT_NEWS_GET_NUMBERED_STORY_BY_ID, newsMessageHandler) {

			StoryByName = true;
			StoryName = story_name;
		}



        internal bool StoryByName {
            get { return ( ( Bytes[8] & 0x1 ) != 0 ); }
            // Clearing ANDs with 0xfe, so the other seven bits of Bytes[8] are kept.
            set {
                    if (value)
                         Bytes[8] |= 0x1;
                    else
                         Bytes[8] &= 0xfe;
                }
        }

        internal int   FeedID {
            get { return BytePacker.unpack4ByteNum(Bytes, NUMBER_OFFSET); }
            set { BytePacker.pack4ByteNum(Bytes, NUMBER_OFFSET, value); }
        }

        internal string StoryName {
            get { 
                    // Returns null rather than reading bytes when the request was built by feed
                    // ID.
                    if ( StoryByName )
                       return BytePacker.unpackString( Bytes, NAME_OFFSET );
                    else
                        return null;
                }
            set {
                    BytePacker.writeString(Bytes, value,
                                           NAME_OFFSET, value.Length+1);
                }
        }


        /// <summary>
        /// The flag picks which field to print, so a feed-ID request never prints a name and a name
        /// request never prints a feed ID.
        /// </summary>
        public override string ToDebugString() {
            if(StoryByName)
                return base.ToString() + ", StoryName: " + StoryName;
            else
                return base.ToString() + ", FeedID: " + FeedID.ToString();
        }
    }
}
