/*
 * Sends new trend object data for the trend line at TrendIndex in one layer panel, as
 * UpdateTrendLine.
 */
using SelreVel.TrendLines.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class UpdateTrendlineRequest : AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;
		public int TrendIndex;
		public TrendObjectData Data;

		public UpdateTrendlineRequest()
		{
			Command = "UpdateTrendLine";
		}
	}
}
