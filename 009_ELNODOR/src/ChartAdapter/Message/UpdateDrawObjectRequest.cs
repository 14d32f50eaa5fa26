/*
 * Sends new string Data for the drawing object at ObjectIndex of one layer panel.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class UpdateDrawObjectRequest: AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;
		public int ObjectIndex;
		public string Data;

		public UpdateDrawObjectRequest()
		{
			Command = "UpdateDrawObject";
		}
	}
}
