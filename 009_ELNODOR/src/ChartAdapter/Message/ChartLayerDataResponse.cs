/*
 * Layer update for the updateLayer callback; Symbols starts null until the sender fills it.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class ChartLayerDataResponse : AspenChartResponse
	{
		public int LayerIndex;

		public string[] Symbols;

		public ChartLayerUpdate Data;

		public ChartLayerDataResponse()
		{
			RespCallback = "updateLayer";
			Symbols = null;
		}
	}
}
