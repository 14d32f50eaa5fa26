/*
 * Request carrying a study ID under the ChangeChartTypAllRequest command.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class ChangeChartTypAllRequest : AspenChartRequest
	{
		public string StudyID;

		public ChangeChartTypAllRequest()
		{
			Command = "ChangeChartTypAllRequest";
		}
	}
}
