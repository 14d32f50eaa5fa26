/*
 * Response with no fields of its own, routed to the client's clearChart callback.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class ClearChartResponse: AspenChartResponse
	{
		public ClearChartResponse()
		{
			RespCallback = "clearChart";
		}
	}
}
