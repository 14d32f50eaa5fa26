/*
 * Removes one panel of a layer, sent as the RemovePanel command.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class RemovePanelRequest: AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;

		public RemovePanelRequest()
		{
			Command = "RemovePanel";
		}
	}
}
