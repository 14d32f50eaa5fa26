/*
 * Request with no fields of its own, sent as the AutoScaleTime command.
 */
namespace ELNODOR.ChartAdapter.Message
{
    public class SetAutoScaleTimeRequest : AspenChartRequest
    {
        public SetAutoScaleTimeRequest()
        {
            Command = "AutoScaleTime";
        }
    }
}
