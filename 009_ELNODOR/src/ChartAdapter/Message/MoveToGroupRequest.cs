/*
 * Moves a layer panel to the group at ToGroupIndex, with a price axis position; IsNewGroup
 * defaults to false.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class MoveToGroupRequest: AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;
        public int ToGroupIndex;
        public bool IsNewGroup = false;
        public PriceAxisPositionFlags PriceAxisPosition;

		public MoveToGroupRequest()
		{
			Command = "MoveToGroup";
		}
	}
}
