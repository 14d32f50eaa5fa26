/*
 * Asks for a study's data; the constructor sets LayerIndex to 0 and PanelIndex to -1 by default.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class GetStudyRequest: AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;
		public string StudyID;
		public string RefText;

		public GetStudyRequest()
		{
			LayerIndex = 0;
			PanelIndex = -1;
			Command = "GetStudy";
		}
	}
}
