/*
 * Request to add string drawing data to one layer and panel.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class AddDrawObjectRequest: AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;
		public string Data;

		public AddDrawObjectRequest()
		{
			Command = "AddDrawObject";
		}
	}
}
