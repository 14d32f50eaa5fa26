/*
 * Request to add a symbol layer, optionally with bar width and window settings; it defaults to a
 * line chart with the price axis on the right.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class AddLayerRequest : AspenChartRequest
	{
		public string Symbol;
		public SetBarWidthRequest BarWidthRequest;
		public SetBarWindowRequest BarWindowRequest;
		public PriceAxisPositionFlags PriceAxisPosition = PriceAxisPositionFlags.RIGHT;
		public string ChartType = "line";
		public int GroupIndex;

		public AddLayerRequest()
		{
			Command = "AddLayer";
		}
	}
}
