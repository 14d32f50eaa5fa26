/*
 * Returns study menu items to the updateAllStudyMenu client callback.
 */
using System.Collections.Generic;

using SelreVel.Charts;

namespace ELNODOR.ChartAdapter.Message
{
	public class GetAllStudyMenuResponse : AspenChartResponse
	{
		public IEnumerable<MenuItem> Data;

		public GetAllStudyMenuResponse()
		{
			RespCallback = "updateAllStudyMenu";
		}
	}
}
