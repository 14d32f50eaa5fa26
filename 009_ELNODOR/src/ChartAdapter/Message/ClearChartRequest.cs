/*
 * ClearChart command, with flags to keep the first study or to reset to defaults.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class ClearChartRequest: AspenChartRequest
	{
		public bool RemainFirstStudy;
		public bool ResetToDefault;

		public ClearChartRequest()
		{
			Command = "ClearChart";
		}
	}
}
