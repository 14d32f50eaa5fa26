/*
 * Request with no fields of its own, sent as the RemoveChart command.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class RemoveChartRequest: AspenChartRequest
	{
		public RemoveChartRequest()
		{
			Command = "RemoveChart";
		}
	}
}
