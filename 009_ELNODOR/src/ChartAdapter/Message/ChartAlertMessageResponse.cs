/*
 * Sends alert text for a layer to the client's alertMessage callback.
 */
namespace ELNODOR.ChartAdapter.Message
{
    public class ChartAlertMessageResponse : AspenChartResponse
    {
        public int LayerIndex;
        public string Message;

        public ChartAlertMessageResponse()
        {
            RespCallback = "alertMessage";
        }
    }
}
