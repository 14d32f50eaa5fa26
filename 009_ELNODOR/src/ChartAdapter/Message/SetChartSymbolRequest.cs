/*
 * Sets a layer's symbol, sent as the SetSymbol command.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class SetChartSymbolRequest : AspenChartRequest
	{
		public int LayerIndex;
		public string Symbol;
		public SetChartSymbolRequest()
		{
			Command = "SetSymbol";
		}
	}
}
