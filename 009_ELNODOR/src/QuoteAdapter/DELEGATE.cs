namespace ELNODOR.QuoteAdapter
{
    /// <summary>
    /// 定义响应用户请求后返回的消息代理
    /// </summary>
    /// <param name="resp">响应用户请求的消息对象</param>
    public delegate void QuoteResponseDelegate(object sender, BaseQuoteMessage resp);
}
