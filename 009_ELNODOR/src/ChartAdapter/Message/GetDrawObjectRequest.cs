/*
 * Asks for the drawing objects of one layer and panel.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class GetDrawObjectRequest: AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;

		public GetDrawObjectRequest()
		{
			Command = "GetDrawObject";
		}
	}
}
