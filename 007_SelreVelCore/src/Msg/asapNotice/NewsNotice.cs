/*
 * Decodes a news notice. Fixed fields follow the notice header: story handle, number, time, size,
 * character set, and three 2-byte counts. A packed area follows with one byte per category, the
 * title string, and the keyword strings, while deleted story IDs sit in the last 4 * count bytes
 * of the message. Each variable part is parsed on first access and cached. Title's offset depends
 * on Categories, and Keywords' offset on both, so each getter calls the earlier ones to find where
 * its data starts.
 */
using System;
using System.Text;

using SelreVel.Core.API.TimeServices;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapNotice
{
    internal class NewsNotice : BaseServerNotice
    {
        private const int HANDLE_OFFSET = NOTICE_HEADER_LEN;
        private const int HANDLE_LEN = 4;
        private const int NUMBER_OFFSET = HANDLE_OFFSET + HANDLE_LEN;
        private const int NUMBER_LEN = 4;
        private const int TIME_OFFSET = NUMBER_OFFSET + NUMBER_LEN;
        private const int TIME_LEN = 4;
        private const int SIZE_OFFSET = TIME_OFFSET + TIME_LEN;
        private const int SIZE_LEN = 2;
        private const int CHAR_SET_OFFSET = SIZE_OFFSET + SIZE_LEN;
        private const int CHAR_SET_LEN = 2;
        private const int CATEGORY_COUNT_OFFSET = CHAR_SET_OFFSET + CHAR_SET_LEN;
        private const int CATEGORY_COUNT_LEN = 2;
        private const int DELETION_COUNT_OFFSET = CATEGORY_COUNT_OFFSET + CATEGORY_COUNT_LEN;
        private const int DELETION_COUNT_LEN = 2;
        private const int KEYWORD_COUNT_OFFSET = DELETION_COUNT_OFFSET + DELETION_COUNT_LEN;
        private const int KEYWORD_COUNT_LEN = 2;
        /// <summary>
        /// Start of the variable part: category bytes, then the title and keyword strings, each
        /// followed by one terminator byte.
        /// </summary>
        private const int PACKED_OFFSET = KEYWORD_COUNT_OFFSET + KEYWORD_COUNT_LEN;

        private char[] categories = null;
        private string title = null;
        private string[] keywords = null;
        private int[] deletedHandles = null;

        internal NewsNotice(Byte[] msg)
            : base(msg)
        {
        }

        internal int StoryID
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, HANDLE_OFFSET);
            }
        }

        internal int FeedID
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, NUMBER_OFFSET);
            }
        }

        internal DateTime StoryTime
        {
            get
            {
                int time = BytePacker.unpack4ByteNum(Bytes, TIME_OFFSET);
                // A zero time means no time and maps to DateTime.MinValue instead of being
                // converted.
                if (time == 0)
                    return DateTime.MinValue;
                return AspenDate.minsSince1900Factory(time);
            }
        }

        internal int StorySize
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, SIZE_OFFSET);
            }
        }

        internal int CharacterSet
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, CHAR_SET_OFFSET);
            }
        }

        internal char[] Categories
        {
            get
            {
                if (categories == null)
                {
                    // The category count is read from its 2-byte field; each category is one byte
                    // widened to a char.
                    int count = BytePacker.unpack2ByteNum(Bytes, CATEGORY_COUNT_OFFSET);
                    categories = new char[count];
                    for (int i = 0; i < count; i++)
                    {
                        categories[i] = (char)Bytes[PACKED_OFFSET + i];
                    }
                }
                return categories;
            }
        }

        internal string Title
        {
            get
            {
                if (title == null)
                {
                    // The title starts right after the category bytes, so Categories must be
                    // parsed first.
                    int offset = PACKED_OFFSET + Categories.Length;
                    title = BytePacker.unpackString(Bytes, offset);
                }
                return title;
            }
        }

        internal string[] Keywords
        {
            get
            {
                if (keywords == null)
                {
                    int count = BytePacker.unpack2ByteNum(Bytes, KEYWORD_COUNT_OFFSET);
                    keywords = new string[count];
                    // The + 1 skips the title's terminator. Example: 3 categories and title "Abc"
                    // put the first keyword at PACKED_OFFSET + 3 + 4, and each keyword then
                    // advances by its length plus one.
                    int offset = PACKED_OFFSET + Categories.Length + Title.Length + 1;
                    for (int i = 0; i < count; i++)
                    {
                        keywords[i] = BytePacker.unpackString(Bytes, offset);
                        offset += keywords[i].Length + 1;
                    }
                }
                return keywords;
            }
        }

        internal int[] DeletedStoryIDs
        {
            get
            {
                if (deletedHandles == null)
                {
                    int count = BytePacker.unpack2ByteNum(Bytes, DELETION_COUNT_OFFSET);
                    // A zero count returns null and leaves the cache empty, so callers must test
                    // for null, as ToDebugString does.
                    if (count == 0)
                        return null;
                    deletedHandles = new int[count];
                    // Deleted IDs are read from the message tail: with count 2, they are the last
                    // 8 bytes, one 4-byte ID after another.
                    int offset = Bytes.Length - 4 * count;
                    for (int i = 0; i < count; i++)
                    {
                        deletedHandles[i] = BytePacker.unpack4ByteNum(Bytes, offset);
                        offset += 4;
                    }
                }
                return deletedHandles;
            }
        }

        public override string ToDebugString()
        {
            StringBuilder categorybuf = new StringBuilder();
            categorybuf.Append(", Categories:");
            foreach (char cat in Categories)
            {
                categorybuf.Append(" " + cat);
            }

            StringBuilder keywordbuf = new StringBuilder();
            keywordbuf.Append(", Keywords:");
            foreach (String keyword in Keywords)
            {
                keywordbuf.Append(" " + keyword);
            }

            StringBuilder deletedbuf = new StringBuilder();
            // The deleted section is left out entirely when there are none.
            if (DeletedStoryIDs != null)
            {
                deletedbuf.Append(", DeleteStoryIDs:");
                foreach (int deleted in DeletedStoryIDs)
                {
                    deletedbuf.Append(" " + deleted.ToString());
                }
            }

            return base.ToString() + ", StoryID: " + StoryID + ", FeedID: " + FeedID
                   + ", StoryTime: " + StoryTime.ToString() + ", StorySize: " + StorySize + ", Title: " + Title
                   + ", CharSet: " + CharacterSet + categorybuf.ToString() + keywordbuf.ToString()
                   + deletedbuf.ToString();
        }
    }
}
