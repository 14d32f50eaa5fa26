/*
 * Carries full chart data to the updateData client callback.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class ChartDataResponse : AspenChartResponse
	{
		public ChartData Data;

		public ChartDataResponse()
		{
			RespCallback = "updateData";
		}
	}
}
