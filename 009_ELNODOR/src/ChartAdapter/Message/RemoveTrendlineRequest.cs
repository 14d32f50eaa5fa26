/*
 * Internal request to remove a trend line from a layer and panel; TrendID defaults to -1.
 */
namespace ELNODOR.ChartAdapter.Message
{
	internal class RemoveTrendlineRequest : AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;
		public int TrendID = -1;

		public RemoveTrendlineRequest()
		{
			Command = "RemoveTrendLine";
		}
	}
}
