/*
 * Moves the given panel of a layer up, sent as the MovePanelUp command.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class MovePanelUpRequest: AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;

		public MovePanelUpRequest()
		{
			Command = "MovePanelUp";
		}
	}
}
