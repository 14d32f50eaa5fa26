namespace AM.SelreVel.Core.API.ThaiNews
{
    /// <summary>
    /// Base of the copy's Thai news messages: the core's message base (SelreVel.Core), with the factory
    /// that builds this copy's own message classes, which take the symbol-in-headline flag.
    /// </summary>
    public abstract class TQNewsMessageBase : global::SelreVel.Core.API.ThaiNews.TQNewsMessageBase
    {
        protected TQNewsMessageBase() { }

        protected TQNewsMessageBase(byte type, int len) : base(type, len) { }

        protected TQNewsMessageBase(byte[] data) : base(data) { }

        public static TQNewsMessageBase factory(byte[] data, bool isSupportSymbolInHeadline = false)
        {
            switch (data[MSG_TYPE_OFFSET])
            {
                case MSG_OPENSERVICE_REQUEST: return new TQOpenServiceRqst(data);
                case MSG_OPENSERVICE_RESPONSE: return new TQOpenServiceResp(data);
                case MSG_CLOSESERVICE_REQUEST: return new TQCloseServiceRqst(data);
                case MSG_CLOSESERVICE_RESPONSE: return new TQCloseServiceResp(data);
                case MSG_QUERY_CANCEL: return new TQQueryCancelRqst(data);
                case MSG_QUERY_REQUEST: return new TQQueryRqst(data, isSupportSymbolInHeadline);
                case MSG_HEADLINE_RETURN: return new TQHeadlineReturn(data, isSupportSymbolInHeadline);
                case MSG_HEADLINE_NOTICE: return new TQHeadlineNotice(data, isSupportSymbolInHeadline);
                case MSG_STORY_REQUEST: return new TQStoryRqst(data, isSupportSymbolInHeadline);
                case MSG_STORY_RESPONSE: return new TQStoryResp(data, isSupportSymbolInHeadline);
            }
            return null;
        }
    }
}
