/*
 * Response routed to the client's ackCommand callback; AckReqCmd defaults to empty.
 */
namespace ELNODOR.ChartAdapter.Message
{
    public class AcknowledgeResponse : AspenChartResponse
    {
        public string AckReqCmd = "";

        public AcknowledgeResponse()
        {
            RespCallback = "ackCommand";
        }
    }
}
