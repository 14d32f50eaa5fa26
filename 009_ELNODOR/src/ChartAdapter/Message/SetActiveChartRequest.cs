/*
 * SetActive command with data flags; ActiveFlag defaults to true.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class SetActiveChartRequest: AspenChartRequest
	{
		public bool StopUpdateSymbols;
		public bool PushData;
		public bool RestoreChart;
        public bool ActiveFlag = true;

		public SetActiveChartRequest()
		{
			Command = "SetActive";
		}
	}
}
