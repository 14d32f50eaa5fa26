/*
 * Moves the given panel of a layer down, sent as the MovePanelDown command.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class MovePanelDownRequest: AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;

		public MovePanelDownRequest()
		{
			Command = "MovePanelDown";
		}
	}
}
