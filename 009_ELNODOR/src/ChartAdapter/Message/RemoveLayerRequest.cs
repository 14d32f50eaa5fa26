/*
 * Removes the layer at LayerIndex, sent as RemoveLayer.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class RemoveLayerRequest: AspenChartRequest
	{
		public int LayerIndex;

		public RemoveLayerRequest()
		{
			Command = "RemoveLayer";
		}
	}
}
