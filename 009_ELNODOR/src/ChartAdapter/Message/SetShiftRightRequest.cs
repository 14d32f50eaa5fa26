/*
 * Shifts the chart right by Len, sent as the ShiftRight command.
 */
namespace ELNODOR.ChartAdapter.Message
{
    public class SetShiftRightRequest : AspenChartRequest
    {
		public int Len;

        public SetShiftRightRequest()
        {
			Command = "ShiftRight";
        }
    }
}
