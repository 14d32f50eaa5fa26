namespace AM.SelreVel.Core.API.ThaiNews
{
    /// <summary>
    /// The program's news messages from their bytes (the type is the first byte). Headlines and stories read
    /// symbol, categories and keywords when the server announced them at open (IsSymbolInHeadlineReturn).
    /// </summary>
    public static class TQNewsFactory
    {
        public static TQNewsMessageBase factory(byte[] data, bool isSupportSymbolInHeadline)
        {
            switch (data[0])
            {
                case TQNewsMsgType.TQ_OPEN_SERVICE_RETURN: return new TQOpenServiceResp(data);
                case TQNewsMsgType.TQ_CLOSE_SERVICE_RETURN: return new TQCloseServiceResp(data);
                case TQNewsMsgType.TQ_HEADLINE_RETURN: return new TQHeadlineReturn(data, isSupportSymbolInHeadline);
                case TQNewsMsgType.TQ_HEADLINE_NOTICE: return new TQHeadlineNotice(data, isSupportSymbolInHeadline);
                case TQNewsMsgType.TQ_STORY_RETURN: return new TQStoryResp(data, isSupportSymbolInHeadline);
            }
            return null;
        }
    }
}
