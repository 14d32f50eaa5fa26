/*
 * Sends a chart title string to the updateTitle callback.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class ChartTitleResponse: AspenChartResponse
	{
		public string Title;

		public ChartTitleResponse()
		{
			RespCallback = "updateTitle";
		}
	}
}
