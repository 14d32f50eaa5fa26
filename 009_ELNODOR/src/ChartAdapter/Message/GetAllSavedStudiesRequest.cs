/*
 * Request with no fields of its own for saved studies, sent as GetAllSavedStudies.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class GetAllSavedStudiesRequest: AspenChartRequest
	{
		public GetAllSavedStudiesRequest()
		{
			Command = "GetAllSavedStudies";
		}
	}
}
