/*
 * Internal request to move the group at GroupIndex down, sent as MoveGroupDown.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	internal class MoveGroupDownRequest: AspenChartRequest
	{
		public int GroupIndex;

		public MoveGroupDownRequest()
		{
			Command = "MoveGroupDown";
		}
	}
}
