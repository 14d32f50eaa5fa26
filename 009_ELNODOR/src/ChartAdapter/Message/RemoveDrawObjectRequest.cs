/*
 * Removes the drawing object at ObjectIndex from one layer and panel.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class RemoveDrawObjectRequest: AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;
		public int ObjectIndex;

		public RemoveDrawObjectRequest()
		{
			Command = "RemoveDrawObject";
		}
	}
}
