namespace SelreVel.Core.Msg
{
    /// <summary>
    /// Message types of the asap frame ([u16 len][u16 type]...). A frame whose first two bytes are
    /// 0xFFFE or 0xFFFF is a two-byte keep-alive or socket close.
    /// </summary>
    internal static class VSPConstants
    {
        internal const int KeepAliveMsgType = 0xFFFE;
        internal const int SocketCloseMsgType = 0xFFFF;

        internal const int ASAPC_CLIENT_REQUEST = 1412;          // 0x584
        internal const int ASAPC_SERVER_SYNC_RESPONSE = 1409;    // 0x581
        internal const int ASAPC_SERVER_NOTICE = 1410;           // 0x582
        // The two pseudo-SSL types are given nowhere in the code; these take the free slots of the
        // 0x58x family: the client's open (and close) 0x583, the server's confirm 0x580.
        internal const int ASAPC_OPEN_SSL_SESSION = 0x583;
        internal const int ASAPC_CONFIRM_SSL_SESSION = 0x580;

        // TQExt (JSON) frames have type >> 13 == 3: reply 0x6581, notice 0x6582 (TQExtMsgFactory);
        // the request type is given nowhere and takes 0x6584, after the asap client request 0x584.
        internal const int TQEXTRQST_MSG_TYPE = 0x6584;

        internal const int BIT_TO_HEX_RADIX = 16;
    }
}
