/*
 * Carries study parameters to the updateStudyParam client callback.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class ChartStudyParamResponse : AspenChartResponse
	{
		public SelreVel.Studies.StudyParameters Data;

		public ChartStudyParamResponse()
		{
			RespCallback = "updateStudyParam";
		}
	}
}
