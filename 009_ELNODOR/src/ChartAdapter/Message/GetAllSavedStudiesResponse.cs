/*
 * Returns saved study group data through the saveStudyParam client callback.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class GetAllSavedStudiesResponse : AspenChartResponse
	{
		public StudyGroupData Data;

		public GetAllSavedStudiesResponse()
		{
			RespCallback = "saveStudyParam";
		}
	}
}
