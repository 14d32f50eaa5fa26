/*
 * Decodes a news notice. Fixed fields sit at offsets 17 to 38, and from offset 39 a packed area
 * holds one byte per category, then a terminated title, then terminated keywords, while deleted
 * story handles occupy the last bytes of the message. Categories, Title and Keywords each start
 * where the one before ends, so reading Keywords first decodes and caches the other two. Counts
 * read from the header are clamped to the bytes actually present.
 */
using System;
using System.Text;
using AM.SelreVel.Core.API.TimeServices;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapNotice
{
    /// <summary>
    /// Description of NewsNotice.
    /// </summary>
    //A RT_NOTICE/NL_DJ_NEWS.
    internal class NewsNotice:BaseServerNotice
    {
        // Expansion fields.
        private const int HANDLE_OFFSET = 17;
        private const int HANDLE_LEN = 4;
        private const int NUMBER_OFFSET = 21;
        private const int NUMBER_LEN = 4;
        private const int TIME_OFFSET = 25;
        private const int TIME_LEN = 4;
        private const int SIZE_OFFSET = 29;
        private const int SIZE_LEN = 2;
        private const int CHAR_SET_OFFSET = 31;
        private const int CHAR_SET_LEN = 2;
        private const int CATEGORY_COUNT_OFFSET = 33;
        private const int CATEGORY_COUNT_LEN = 2;
        private const int DELETION_COUNT_OFFSET = 35;
        private const int DELETION_COUNT_LEN = 2;
        private const int KEYWORD_COUNT_OFFSET = 37;
        private const int KEYWORD_COUNT_LEN = 2;

        /// <summary>
        /// Start of the variable part; every offset above this one is fixed.
        /// </summary>
        private const int PACKED_OFFSET = 39;

        // Unpacked fields.
        private char[] categories;
        private string title;
        private string[] keywords;
        private int[] deletedHandles;
        
        //Constructs a NewsNotice.
        internal NewsNotice(byte[] msg):base(msg) {}
        
        //Returns the story id fields.
        internal int StoryID {
            get {
                return BytePacker.unpack4ByteNum(this.Bytes, HANDLE_OFFSET);
            }
        }
        //Returns the feed id fields.
        internal int FeedID {
            get {
                return BytePacker.unpack4ByteNum(this.Bytes, NUMBER_OFFSET);
            }
        }

        // Returns .net DateTime object for the story time fields.
        
        
        
        internal DateTime StoryTime 
        { 
            get 
            {
                // A raw value of zero means no time was sent, so it maps to DateTime.MinValue
                // instead of going through the minutes-since-1900 conversion.
                int temp = BytePacker.unpack4ByteNum(this.Bytes, TIME_OFFSET);
                if (temp == 0) 
                {
                    return System.DateTime.MinValue;
                }
                return AspenDate.minsSince1900Factory(temp);
            }
        }
        
        //Returns the story size fields.	
        internal int StorySize {
            get{
                return BytePacker.unpack2ByteNum(this.Bytes, SIZE_OFFSET);
            }
        }
        //Returns the character set fields.	
        internal int CharacterSet {
            get {
                return BytePacker.unpack2ByteNum(this.Bytes, CHAR_SET_OFFSET);
            }
        }

        // Returns the categories.
        internal char[] Categories {
            get {
                if(this.categories == null) {
                    // The category count from offset 33 is limited to the bytes after offset 39. A
                    // count of 3 in a 45-byte message takes bytes 39, 40 and 41, each byte widened
                    // to a char.
                    int numCats = Math.Max(0, Math.Min(BytePacker.unpack2ByteNum(this.Bytes, CATEGORY_COUNT_OFFSET),
                                                       this.Bytes.Length - PACKED_OFFSET));
                    this.categories = new char[numCats];
                    for(int i = 0; i < numCats; i++) {
                        this.categories[i] = (char)this.Bytes[PACKED_OFFSET + i];
                    }
                }
                return this.categories;		
            }
        }
        
        //Returns the title field for this notice.
        internal string Title {
            get {
                if(this.title == null) {
                    // The title begins right after the categories. If that point is already past
                    // the end, an empty title is cached instead of reading out of range.
                    int titleOffset = PACKED_OFFSET + Categories.Length;
                    this.title = (titleOffset < this.Bytes.Length)
                        ? BytePacker.unpackString(this.Bytes, titleOffset)
                        : "";
                }
                return this.title;
            }
        }
        
        //Returns the keywords field for this notice.
        internal string[] Keywords {
            get {
                if(this.keywords == null) {
                    int numKeys = BytePacker.unpack2ByteNum(this.Bytes, KEYWORD_COUNT_OFFSET);
                    System.Collections.Generic.List<string> keyList = new System.Collections.Generic.List<string>();
                    // The extra 1 skips the byte that ends the title, so this offset depends on
                    // Title holding exactly the title's characters.
                    int keyOffset = PACKED_OFFSET + Categories.Length + Title.Length + 1;
                    // Stops at the advertised count or at the end of the message, whichever comes
                    // first, so a short message gives fewer keywords.
                    for(int i = 0; i < numKeys && keyOffset < this.Bytes.Length; i++) {
                        string key = BytePacker.unpackString(this.Bytes, keyOffset);
                        keyList.Add(key);
                        // Each keyword is followed by one terminating byte, skipped the same way.
                        keyOffset += key.Length + 1;
                    }
                    this.keywords = keyList.ToArray();
                }
                return this.keywords;
            }
        }
        
        //Returns the story id fields.
        internal int[] DeletedStoryIDs {
            get {
                // The deletion count at offset 35 is capped at the number of whole 4-byte slots
                // after offset 39.
                if(this.deletedHandles == null) {
                    // Get length of list.
                    int numHandles = Math.Max(0, Math.Min(
						BytePacker.unpack2ByteNum(this.Bytes, DELETION_COUNT_OFFSET),
						(this.Bytes.Length - PACKED_OFFSET) / 4));
                    //If empty return null
                    if(numHandles == 0) {
                        // An empty list returns null, not an empty array, and nothing is cached,
                        // so callers must check for null and the count is re-read on each access.
                        return null;
                    }
                    this.deletedHandles = new int[numHandles];
                    // Create handles.
                    int delOffset = this.Bytes.Length - (numHandles * 4);
                    // Handles are read from the tail of the message: in a 60-byte message with 2
                    // handles they come from offsets 52 and 56, wherever the keywords end.
                    for (int i = 0; i < numHandles; i++) {
                        this.deletedHandles[i] = BytePacker.unpack4ByteNum(this.Bytes, delOffset);
                        delOffset += 4;
                    }
                }
                return this.deletedHandles;
            }
        }
        
        /// <summary>
        /// Builds the debug text from every decoded field. DeletedStoryIDs is checked for null
        /// because an empty deletion list yields null.
        /// </summary>
        public override string ToDebugString() {
            StringBuilder tmp1 = new StringBuilder();
            tmp1.Append(", Categories:");
            foreach(char cat in Categories) {
                tmp1.Append(" " + cat);
            }
            tmp1.Append(", Keywords:");
            foreach(string keyword in Keywords) {
                tmp1.Append(" " + keyword);
            }
            if(DeletedStoryIDs != null) {
                tmp1.Append(", DeleteStoryIDs:");
                foreach(int sid in DeletedStoryIDs) {
                    tmp1.Append(" " + sid.ToString());
                }
            }
            return base.ToString() + ", StoryID: " + StoryID.ToString()
                   + ", FeedID: " + FeedID.ToString() + ", StoryTime: "
                   + StoryTime.ToString() + ", StorySize: " + StorySize.ToString()
                   + ", Title: " + Title + ", CharSet: " + CharacterSet.ToString()
                   + tmp1.ToString();
        }
    }
}
