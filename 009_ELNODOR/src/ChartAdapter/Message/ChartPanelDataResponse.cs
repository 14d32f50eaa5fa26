/*
 * Panel data for one layer and panel, sent to the updatePanel callback; Symbols starts null.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class ChartPanelDataResponse : AspenChartResponse
	{
		public int LayerIndex;

		public int PanelIndex;

		public string[] Symbols;

		public ChartPanelData Data;

		public ChartPanelDataResponse()
		{
			RespCallback = "updatePanel";
			Symbols = null;
		}
	}
}
