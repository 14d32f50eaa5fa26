/*
 * Returns overlay menu items to the updateOverlayMenu client callback.
 */
using System.Collections.Generic;

using SelreVel.Charts;

namespace ELNODOR.ChartAdapter.Message
{
	public class GetOverlayMenuResponse : AspenChartResponse
	{
		public IEnumerable<MenuItem> Data;

		public GetOverlayMenuResponse()
		{
			RespCallback = "updateOverlayMenu";
		}
	}
}
