/*
 * Request to change one layer and panel's chart type to a study ID; AutoColor defaults to true.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class ChangeChartTypeRequest : AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;
		public string StudyID;
		public bool AutoColor = true;

		public ChangeChartTypeRequest()
		{
			Command = "ChangeChartType";
		}
	}
}
