/*
 * Carries chart table data to the updateChartTable client callback.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class ChartTableResponse : AspenChartResponse
	{
		public ChartTableData Data;

		public ChartTableResponse()
		{
			RespCallback = "updateChartTable";
		}
	}
}
