/*
 * Request with no fields of its own, sent as the Compress command.
 */
namespace ELNODOR.ChartAdapter.Message
{
    public class SetChartCompressRequest : AspenChartRequest
    {
        public SetChartCompressRequest()
        {
            Command = "Compress";
        }
    }
}
