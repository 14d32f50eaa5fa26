/*
 * Shifts the chart left by Len, sent as the ShiftLeft command.
 */
namespace ELNODOR.ChartAdapter.Message
{
    public class SetShiftLeftRequest : AspenChartRequest
    {
		public int Len;

        public SetShiftLeftRequest()
        {
			Command = "ShiftLeft";
        }
    }
}
