/*
 * Symbol descriptions for one layer, sent to the updateSymbol callback; IsPrimaryLayer defaults to
 * false.
 */
using System.Collections.Generic;

using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class ChartSymbolDescResponse : AspenChartResponse
	{
		public int LayerIndex;

		public List<SymbolData> Symbols;

        public bool IsPrimaryLayer = false;  

        public ChartSymbolDescResponse()
		{
			RespCallback = "updateSymbol";
		}
	}
}
