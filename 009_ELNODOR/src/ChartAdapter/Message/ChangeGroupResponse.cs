/*
 * Sent to the changeGroup callback: a layer panel's target group index, whether that group is new,
 * and its price axis position.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class ChangeGroupResponse : AspenChartResponse
	{
		public int LayerIndex;
		public int PanelIndex;
        public int ToGroupIndex;
        public bool IsNewGroup;
        public PriceAxisPositionFlags PriceAxisPosition;

		public ChangeGroupResponse()
		{
			RespCallback = "changeGroup";
		}
	}
}
