/*
 * Price axis placement for one layer and panel, sent as PriceAxisPositionRequest;
 * SetPriceAxisPositionRequest carries the same fields under another command.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class PriceAxisPositionRequest : AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;
		public PriceAxisPositionFlags PriceAxisPosition;

		public PriceAxisPositionRequest()
		{
			Command = "PriceAxisPositionRequest";
		}
	}
}
