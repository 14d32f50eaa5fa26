/*
 * Internal response telling the removeLayer callback which layer was removed.
 */
namespace ELNODOR.ChartAdapter.Message
{
	internal class RemoveLayerResponse : AspenChartResponse
	{
		public int LayerIndex;

		public RemoveLayerResponse()
		{
			RespCallback = "removeLayer";
		}
	}
}
