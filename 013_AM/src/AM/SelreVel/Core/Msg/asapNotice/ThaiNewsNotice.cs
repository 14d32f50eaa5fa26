/*
 * Exposes the payload of a Thai news notice as a raw byte copy of everything that follows the
 * common notice header.
 */
namespace AM.SelreVel.Core.Msg.asapNotice
{
    internal class ThaiNewsNotice : BaseServerNotice
    {
        byte[] noticeData;
        # region Constants
        private const int DATA_OFFSET = BaseServerNotice.NOTICE_DATA_OFFSET;
        #endregion
        #region Constructors
        internal ThaiNewsNotice(byte[] msg) : base(msg)
        { }
        #endregion

        #region Methods
        internal byte[] getNoticeData()
        {
            // Cached after the first successful copy. When nothing follows the header, the result
            // is null and the length check repeats on every call.
            if (noticeData == null)
            {
                int len = Bytes.Length - DATA_OFFSET;
                if (len > 0)
                {
                    noticeData = new byte[len];
                    for (int i = 0; i < len; i++)
                    {
                        noticeData[i] = Bytes[DATA_OFFSET + i];
                    }
                }
            }
            return noticeData;
        }
        #endregion
    }
}
