/*
 * Removes the group at GroupIndex, sent as RemoveGroup.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class RemoveGroupRequest: AspenChartRequest
	{
		public int GroupIndex;

		public RemoveGroupRequest()
		{
			Command = "RemoveGroup";
		}
	}
}
