/*
 * Request with no fields of its own, sent as the ClearGroupSetting command.
 */
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class ClearGroupSettingRequest: AspenChartRequest
	{
		public ClearGroupSettingRequest()
		{
			Command = "ClearGroupSetting";
		}
	}
}
