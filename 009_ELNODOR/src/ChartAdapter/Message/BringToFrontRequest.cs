/*
 * Request to bring one layer's panel to the front, sent as BringToFrontRequest.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class BringToFrontRequest: AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;

		public BringToFrontRequest()
		{
			Command = "BringToFrontRequest";
		}
	}
}
