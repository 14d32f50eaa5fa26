/*
 * Request with no fields of its own, sent as the Expand command.
 */
namespace ELNODOR.ChartAdapter.Message
{
    public class SetChartExpandRequest : AspenChartRequest
    {
        public SetChartExpandRequest()
        {
            Command = "Expand";
        }
    }
}
