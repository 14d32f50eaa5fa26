namespace SelreVel.Core.API.News
{
    // The handlers BatchNewsHandler raises through the caller's Dispatcher, with itself as sender.
    public delegate void NewsInformationEventHandler(object sender, NewsInformationEventArgs e);
    public delegate void NewsBatchEventHandler(object sender, NewsBatchArgs e);
    public delegate void NewsStoryEventHandler(object sender, NewsStoryEventArgs e);
    public delegate void NewsDeletionEventHandler(object sender, NewsDeletionEventArgs e);
}
