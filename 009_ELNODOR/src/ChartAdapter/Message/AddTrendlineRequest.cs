/*
 * Request to add trend line data to one layer and panel, sent as AddTrendLine.
 */
using SelreVel.TrendLines.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class AddTrendlineRequest : AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;
		public TrendObjectData Data;

		public AddTrendlineRequest()
		{
			Command = "AddTrendLine";
		}
	}
}
