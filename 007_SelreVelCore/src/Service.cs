namespace SelreVel.Core
{
    /// <summary>The news services, by the service code of the request a reply answers.</summary>
    internal static class Service
    {
        internal const int NEWS_INDEX_SERVICE = Msg.Services.GET_NEWS_INDEX;
        internal const int NEWS_STORY_INFO_SERVICE = Msg.Services.GET_STORY_INFO;
        internal const int NEWS_MULTI_STORY_INFO_SERVICE = Msg.Services.GET_STORY_INFO_BATCH;
        internal const int NEWS_STORY_SERVICE = Msg.Services.GET_NEWS_STORY;
        internal const int NEWS_NUMBERED_STORY_SERVICE = Msg.Services.GET_NUMBERED_STORY;
    }
}
