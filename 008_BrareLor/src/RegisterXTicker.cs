using System;

namespace BrareLor
{
    /// <summary>
    /// Subscribes to a ticker; later updates and replies carry the same XTickerID.
    /// </summary>
    public class RegisterXTicker : BaseAspenMessage                  //CSAMsgRegisterXTicker
    {
        public Int32 XTickerID;         //CSAMsgRegisterXTicker.CSAMsgXTickerID	 4bytes
        /// <summary>
        /// Flags are bit values combined with OR.
        /// </summary>
        public Int32 Flags;         //CSAMsgRegisterXTicker.Flag
        public Int32 RefreshTimer;      //CSAMsgRegisterXTicker.RefreshTimer	 4bytes
        public Int32 InstConflactionTimer;  //CSAMsgRegisterXTicker.InstForflation   4bytes
        public Int32 CoalesceTimer;     //CSAMsgRegisterXTicker.CoalesceTimer	 4bytes
        public Int32 Type;          //CSAMsgRegisterXTicker.Type		 4bytes
        /// <summary>
        /// Instrument list; its length is variable and is not limited by the one-byte prefix.
        /// </summary>
        public String InstList;         //CSAMsgRegisterXTicker.CSAMsgXTickerRequest   +bytes

        /// <summary>
        /// One-byte length prefix, so at most 255 characters.
        /// </summary>
        public String RequestID;        //1byte = (char) len + String
    }
}
