/*
 * Sets one layer panel's price axis position, sent as the SetPriceAxisPosition command.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class SetPriceAxisPositionRequest : AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;
		public PriceAxisPositionFlags PriceAxisPosition;

		public SetPriceAxisPositionRequest()
		{
			Command = "SetPriceAxisPosition";
		}
	}
}
