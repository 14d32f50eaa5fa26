namespace SelreVel.Core.API.ThaiNews
{
    // ThaiNewsHandler hands the raw notice or response body to these, with itself as sender.
    public delegate void ThaiNewsNoticeEventHandler(object sender, byte[] data);
    public delegate void ThaiNewsResponseEventHandler(object sender, byte[] data);
}
