/*
 * Request with no fields of its own for the full study menu, sent as GetAllStudyMenu.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class GetAllStudyMenuRequest : AspenChartRequest
	{
		public GetAllStudyMenuRequest()
		{
			Command = "GetAllStudyMenu";
		}
	}
}
