namespace AM.SelreVel.Core.API.ThaiNews
{
    /// <summary>Thai news message types (the first byte of a message; TQNewsMessageBase MSG_*).</summary>
    internal static class TQNewsMsgType
    {
        internal const byte TQ_OPEN_SERVICE_REQUEST = TQNewsMessageBase.MSG_OPENSERVICE_REQUEST;
        internal const byte TQ_OPEN_SERVICE_RETURN = TQNewsMessageBase.MSG_OPENSERVICE_RESPONSE;
        internal const byte TQ_CLOSE_SERVICE_REQUEST = TQNewsMessageBase.MSG_CLOSESERVICE_REQUEST;
        internal const byte TQ_CLOSE_SERVICE_RETURN = TQNewsMessageBase.MSG_CLOSESERVICE_RESPONSE;
        internal const byte TQ_QUERY_CANCEL_REQUEST = TQNewsMessageBase.MSG_QUERY_CANCEL;
        internal const byte TQ_QUERY_REQUEST = TQNewsMessageBase.MSG_QUERY_REQUEST;
        internal const byte TQ_HEADLINE_RETURN = TQNewsMessageBase.MSG_HEADLINE_RETURN;
        internal const byte TQ_HEADLINE_NOTICE = TQNewsMessageBase.MSG_HEADLINE_NOTICE;
        internal const byte TQ_STORY_REQUEST = TQNewsMessageBase.MSG_STORY_REQUEST;
        internal const byte TQ_STORY_RETURN = TQNewsMessageBase.MSG_STORY_RESPONSE;
    }

    /// <summary>Where a query or story request looks for its words (one flag byte); given nowhere, one bit each.</summary>
    [System.Flags]
    internal enum SearchFlags
    {
        Symbol = 0x01,
        Categories = 0x02,
        Keyword = 0x04
    }
}
