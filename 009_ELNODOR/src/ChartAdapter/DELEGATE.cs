/*
 * Declares the callback signatures through which chart requests and responses travel, as raw
 * bytes, JSON text or parsed message objects.
 */
namespace ELNODOR.ChartAdapter
{
    using Message;

    public delegate void ChartRequestDelegate(object sender, byte[] msg);

    public delegate void ChartRequestTimeSeriesData(object sender, string jsonMsg);

    /// <summary>
    /// 定义响应用户请求后返回的消息代理
    /// </summary>
    public delegate void ChartResponseDelegate(object sender, BaseChartMessage msg);
    /// <summary>
    /// Unlike the other delegates here, this one takes no sender and returns a bool.
    /// </summary>
    public delegate bool CheckConStatusDelegate();
}
