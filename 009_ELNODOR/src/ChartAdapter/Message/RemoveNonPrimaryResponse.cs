/*
 * A chart response that differs from its base only in its callback name.
 */
namespace ELNODOR.ChartAdapter.Message
{
    /// <summary>
    /// 移除主图表之外的其它图表与次窗口
    /// </summary>
    public class RemoveNonPrimaryResponse : AspenChartResponse
    {
        public RemoveNonPrimaryResponse()
            : base()
        {
            // This is assigned after base() runs, so it replaces any callback the base constructor
            // sets.
            RespCallback = "removeNonPrimary";
        }
    }
}
