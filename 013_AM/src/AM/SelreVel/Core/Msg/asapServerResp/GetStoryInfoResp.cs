/*
 * Decodes a story information reply with fixed offsets: a 4-byte number, a minute-based timestamp,
 * the story size, the character set and a title string. ToDebugString lists all of them after the
 * base description.
 */
using
    System;
using
    System.Text;
using
    AM.SelreVel.Core.API.TimeServices;
using
    AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// return code for get news story
    /// </summary>
    internal class GetStoryInfoResp : BaseServerSynchResp
    {
        private const int NUMBER_OFFSET = ASAP_ASSIGNED_LEN;

        private const int NUMBER_LEN = 4;

        private const int TIME_OFFSET = ASAP_ASSIGNED_LEN + 4;

        private const int TIME_LEN = 4;

        private const int SIZE_OFFSET = ASAP_ASSIGNED_LEN + 8;

        private const int SIZE_LEN = 2;

        private const int CHAR_SET_OFFSET = ASAP_ASSIGNED_LEN + 10;

        private const int CHAR_SET_LEN = 2;

        private const int TITLE_OFFSET = ASAP_ASSIGNED_LEN + 12;

        internal GetStoryInfoResp(byte[] msg) : base(msg)
        {
        }

        //---------------------------------------------------------------

        internal int FeedID => BytePacker.unpack4ByteNum(Bytes, NUMBER_OFFSET);

        internal DateTime StoryTime
        {
            get
            {
                var minutes = BytePacker.unpack4ByteNum(Bytes, TIME_OFFSET);
                // A zero timestamp means no time was given and becomes DateTime.MinValue rather
                // than the AspenDate base moment.
                if (minutes == 0)
                {
                    return DateTime.MinValue;
                }

                return AspenDate.minsSince1900Factory(minutes);
            }
        }

        internal int StorySize => BytePacker.unpack2ByteNum(Bytes, SIZE_OFFSET);

        internal int CharacterSet => BytePacker.unpack2ByteNum(Bytes, CHAR_SET_OFFSET);

        /// <summary>
        /// Title runs from +12 to an end point decided by BytePacker.unpackString.
        /// </summary>
        internal string Title => BytePacker.unpackString(Bytes, TITLE_OFFSET);

        public override string ToDebugString()
        {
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
