/*
 * Drawing objects of one layer and panel, one string each, sent to updateDrawObject; Symbols
 * starts null.
 */
using System.Collections.Generic;

namespace ELNODOR.ChartAdapter.Message
{
	public class GetDrawObjectResponse : AspenChartResponse
	{
		public int LayerIndex;

		public int PanelIndex;

		public string[] Symbols;

		public List<string> Data;

		public GetDrawObjectResponse()
		{
			RespCallback = "updateDrawObject";
			Symbols = null;
		}
	}
}
