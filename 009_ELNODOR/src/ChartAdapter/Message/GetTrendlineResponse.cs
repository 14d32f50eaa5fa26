/*
 * Trend data for one layer and panel, sent to the updateTrendLine callback; Symbols starts null.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class GetTrendlineResponse : AspenChartResponse
	{
		public int LayerIndex;

		public int PanelIndex;

		public string[] Symbols;

		public SelreVel.TrendLines.DataModels.TrendData Data;

		public GetTrendlineResponse()
		{
			RespCallback = "updateTrendLine";
			Symbols = null;
		}
	}
}
