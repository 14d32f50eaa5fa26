/*
 * Reads a story info reply: a 4-byte number, a 4-byte minute count turned into a DateTime by
 * AspenDate, a 2-byte size, a 2-byte character set, and a title string from offset 29.
 * ToDebugString appends each field after the base's ToString output.
 */
using System;

using SelreVel.Core.API.TimeServices;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// Interpreted server response
    /// </summary>
    internal class GetStoryInfoResp : BaseServerSynchResp
    {
        private const int NUMBER_OFFSET = 17;
        private const int NUMBER_LEN = 4;
        private const int TIME_OFFSET = 21;
        private const int TIME_LEN = 4;
        private const int SIZE_OFFSET = 25;
        private const int SIZE_LEN = 2;
        private const int CHAR_SET_OFFSET = 27;
        private const int CHAR_SET_LEN = 2;
        private const int TITLE_OFFSET = 29;

        internal GetStoryInfoResp(byte[] msg)
            : base(msg)
        {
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
                int minutes = BytePacker.unpack4ByteNum(Bytes, TIME_OFFSET);
                // A zero minute count is treated as no time and returned as DateTime.MinValue
                // rather than passed to AspenDate.
                if (minutes == 0)
                {
                    return DateTime.MinValue;
                }
                else
                {
                    return AspenDate.minsSince1900Factory(minutes);
                }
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

        internal string Title
        {
            get
            {
                // The title runs from offset 29, right after the character set field.
                return BytePacker.unpackString(Bytes, TITLE_OFFSET);
            }
        }

        public override string ToDebugString()
        {
            // Starts from base.ToString(), not the base debug string, then reads every property,
            // so StoryTime shows DateTime.MinValue for a zero time.
            return
                base.ToString() +
                ", FeedID: " + FeedID +
                ", StoryTime: " + StoryTime +
                ", StorySize: " + StorySize +
                ", CharacterSet: " + CharacterSet +
                ", Title: " + Title;
        }
    }
}
