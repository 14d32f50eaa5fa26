/*
 * Study data for a study ID and its reference text, sent to updateStudyData.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class ChartStudyDataResponse : AspenChartResponse
	{
		public string StudyID;

		public string RefText;

		public SelreVel.Charts.DataModels.StudyData Data;

		public ChartStudyDataResponse()
		{
			RespCallback = "updateStudyData";
		}
	}
}
