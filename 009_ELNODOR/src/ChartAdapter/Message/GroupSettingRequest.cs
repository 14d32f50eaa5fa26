/*
 * Sets one layer panel's group index, stack index and price axis position, sent as GroupSetting.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class GroupSettingRequest: AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;
		public int GroupIndex;
		public PriceAxisPositionFlags PriceAxisPosition;
		public int StackIndex;

		public GroupSettingRequest()
		{
			Command = "GroupSetting";
		}
	}
}
