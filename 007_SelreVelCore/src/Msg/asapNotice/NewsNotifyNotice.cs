/*
 * Decodes a news story notice: a 4-byte handle, a 2-byte size and a 2-byte character set, followed
 * by the story bytes. Story copies StorySize bytes on first access and caches them, widening each
 * byte to a char. The CharacterSet value is only reported and is not used to decode the text.
 */
using System;

using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapNotice
{
    internal class NewsNotifyNotice : BaseServerNotice
    {
        private const int HANDLE_OFFSET = NOTICE_HEADER_LEN;
        private const int HANDLE_LEN = 4;
        private const int SIZE_OFFSET = HANDLE_OFFSET + HANDLE_LEN;
        private const int SIZE_LEN = 2;
        private const int CHAR_SET_OFFSET = SIZE_OFFSET + SIZE_LEN;
        private const int CHAR_SET_LEN = 2;
        private const int STORY_OFFSET = CHAR_SET_OFFSET + CHAR_SET_LEN;

        private char[] story = null;

        internal NewsNotifyNotice(Byte[] msg)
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

        internal Char[] Story
        {
            get
            {
                if (story == null)
                {
                    // The copy length comes from the size field, not the message length; for
                    // example, a size of 10 reads STORY_OFFSET through STORY_OFFSET + 9.
                    int size = StorySize;
                    story = new char[size];
                    for (int i = 0; i < size; i++)
                    {
                        story[i] = (char)Bytes[STORY_OFFSET + i];
                    }
                }
                return story;
            }
        }

        public override string ToDebugString()
        {
            // Building the text calls Story, which parses and caches the story on first use.
            return base.ToString() + ", StoryID: " + StoryID + ", StorySize: " + StorySize + ", CharacterSet: " + CharacterSet + ", Story: " + new String(Story);
        }
    }
}
