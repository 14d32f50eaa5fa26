/*
 * Removes studies from a layer and panel; StudyIndex defaults to -1 and Overlay to false.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class RemoveStudiesRequest: AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;
		public int StudyIndex = -1;
		public bool Overlay;

		public RemoveStudiesRequest()
		{
			Command = "RemoveStudies";
		}
	}
}
