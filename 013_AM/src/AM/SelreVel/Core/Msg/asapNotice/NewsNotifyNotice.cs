/*
 * Decodes a news notify notice, which carries a story ID, a size and a character set in fixed
 * fields from offset 17, and the story bytes themselves from offset 25. The story is copied out
 * once and cached.
 */
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapNotice
{
    /// <summary>
    /// Description of NewsNotifyNotice.
    /// </summary>
    /// 
    //A RT_NOTICE/NL_NEWS_NOTIFY.
    internal class NewsNotifyNotice:BaseServerNotice
    {
        // Expansion fields.
        private const int HANDLE_OFFSET = 17;
        private const int HANDLE_LEN = 4;
        private const int SIZE_OFFSET = 21;
        private const int SIZE_LEN = 2;
        private const int CHAR_SET_OFFSET = 23;
        private const int CHAR_SET_LEN = 2;

        /// <summary>
        /// Story bytes begin here and run for StorySize bytes.
        /// </summary>
        private const int STORY_OFFSET = 25;

        // Unpacked fields.
        private char[] story;
        
        // Constructs a NewsNotifyNotice.
        internal NewsNotifyNotice(byte[] msg):base(msg) {}
        
        // Return the story id fields.
        internal int StoryID {
            get {
                return BytePacker.unpack4ByteNum(this.Bytes, HANDLE_OFFSET);
            }
        }
        
        // Returns the story size fields.      
        internal int StorySize {
            get {
                return BytePacker.unpack2ByteNum(this.Bytes, SIZE_OFFSET);
            }
        }
        
        // Returns the character set fields.
        internal int CharacterSet {
            get {
                return BytePacker.unpack2ByteNum(this.Bytes, CHAR_SET_OFFSET);
            }
        }

        // Returns the story. 
        internal char[] Story {
            get {
                if(this.story == null) {
                    // StorySize is limited to the bytes present after offset 25, so a size of 100
                    // in a 75-byte message yields 50 characters. Each byte becomes one char, with
                    // no character-set decoding.
                    int sSize = System.Math.Max(0, System.Math.Min(StorySize, this.Bytes.Length - STORY_OFFSET));
                    this.story = new char[sSize];
                    for(int i = 0; i < sSize; i++) {
                        this.story[i] = (char)this.Bytes[STORY_OFFSET + i];
                    }
                }
                return this.story;
            }
        }
        
        /// <summary>
        /// The story is turned into a string so the whole text shows in the debug output.
        /// </summary>
        public override string ToDebugString() {
            return base.ToString() + ", StoryID: " + StoryID.ToString() 
                + ", StorySize: " + StorySize.ToString() + ", CharacterSet: " 
                + CharacterSet.ToString() + ", Story: " + new string(Story);
        }
    }
}
