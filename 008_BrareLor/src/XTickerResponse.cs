using System;

namespace BrareLor
{
    /// <summary>
    /// Answer to a ticker register or unregister request, matched by XTickerID and RequestID.
    /// </summary>
    public class XTickerResponse : BaseAspenMessage //CSAMsgXTickerResponse
    {
        public Int32 ErrorCode;             //4bytes
        /// <summary>
        /// Bits can be set together, for example 0x0018 is NEW_RE_WRITE with TICKER_UPDATE.
        /// </summary>
        public Int32 Flags; //NEW_RE_WRITE = 0x0008,TICKER_UPDATE = 0x0010,TICKER_REMOVE = 0x0020,VALUE_UPDATE = 0x0040
        public Int32 XTickerID;             //CSAMsgXTickerResponse.CSAMsgXTickerID 4bytes
        public String RequestID;            //1byte = (char) len + String

    }
}
