/*
 * Price data for one layer and panel, sent to the updatePrice callback; Symbols starts null.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class PriceDataResponse : AspenChartResponse
	{
		public int LayerIndex;

		public int PanelIndex;

		public string[] Symbols;

		public PriceData Data;

		public PriceDataResponse()
		{
			RespCallback = "updatePrice";
			Symbols = null;
		}
	}
}
