/*
 * Returns a copy of the Thai news notice body, everything after the 17-byte header, made on first
 * call and cached.
 */
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapNotice
{
    internal class ThaiNewsNotice : BaseServerNotice
    {
        internal ThaiNewsNotice(byte[] msg)
            : base(msg) { }

        private byte[] noticeData = null;
        private const int DATA_OFFSET = 17;

        internal byte[] getNoticeData()
        {
            if (noticeData == null)
            {
                int dataLen = Bytes.Length - DATA_OFFSET;
                // When the message has no body, null is returned. Because null is not cached, the
                // check repeats on every call.
                if (dataLen > 0)
                {
                    noticeData = new byte[dataLen];
                    for (int inx = 0; inx < dataLen; inx++)
                        noticeData[inx] = Bytes[DATA_OFFSET + inx];
                }
            }

            return noticeData;
        }
    }
}
