/*
 * Applies a price axis model to one layer and panel, sent as SetPriceScale.
 */
using SelreVel.Charts.Models;

namespace ELNODOR.ChartAdapter.Message
{
	public class SetPriceScaleRequest : AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;
		public PriceAxisDataModel Data;

		public SetPriceScaleRequest()
		{
			Command = "SetPriceScale";
		}
	}
}
