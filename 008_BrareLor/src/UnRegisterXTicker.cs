using System;

namespace BrareLor
{
    /// <summary>
    /// Ends a ticker subscription; XTickerID must match the one used at registration.
    /// </summary>
    public class UnRegisterXTicker : BaseAspenMessage                    //CSAMsgUnRegisterXTicker
    {
        public Int32 XTickerID;                //CSAMsgUnRegisterXTicker.CSAMsgXTickerID Int32
        public Int32 RefreshTimer;         //CSAMsgUnRegisterXTicker.RefreshTimer Int32
        public Int32 InstConflactionTimer;     //CSAMsgUnRegisterXTicker.InstForflation Int32
        public Int32 CoalesceTimer;            //CSAMsgUnRegisterXTicker.CoalesceTimer Int32
        public Int32 Type;                //CSAMsgUnRegisterXTicker.Type Int32
        public String InstList;       //CSAMsgUnRegisterXTicker.CSAMsgXTickerRequest
        /// <summary>
        /// One-byte length prefix, so at most 255 characters; the reply echoes it.
        /// </summary>
        public String RequestID;                //1byte = (char) len + String
    }
}
