/*
 * SetDataRules command carrying gap handling, all-data and all-times flags, and a cache bar count.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class SetChartRuleRequest : AspenChartRequest
	{
		public bool GapFill;
		public bool NoGaps;
		public bool AllData;
        public bool AllTimes;
        public int CacheBar;

		public SetChartRuleRequest()
		{
			Command = "SetDataRules";
		}
	}
}
