/*
 * Returns indicator menu items to the updateIndicatorMenu client callback.
 */
using System.Collections.Generic;

using SelreVel.Charts;

namespace ELNODOR.ChartAdapter.Message
{
	public class GetIndicatorMenuResponse : AspenChartResponse
	{
		public IEnumerable<MenuItem> Data;

		public GetIndicatorMenuResponse()
		{
			RespCallback = "updateIndicatorMenu";
		}
	}
}
