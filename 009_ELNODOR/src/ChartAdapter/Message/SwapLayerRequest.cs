/*
 * Swaps the layers at FromIndex and ToIndex, sent as SwapLayerRequest.
 */
namespace ELNODOR.ChartAdapter.Message
{
    public class SwapLayerRequest : AspenChartRequest
    {
        public int FromIndex;
        public int ToIndex;

        public SwapLayerRequest()
        {
            Command = "SwapLayerRequest";
        }
    }
}
