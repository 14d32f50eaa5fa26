/*
 * Internal request for the trend lines of one layer and panel.
 */
namespace ELNODOR.ChartAdapter.Message
{
	internal class GetTrendlineRequest : AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;

		public GetTrendlineRequest()
		{
			Command = "GetTrendLine";
		}
	}
}
