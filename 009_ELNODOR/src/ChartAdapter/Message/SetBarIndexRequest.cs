/*
 * Sets the chart's bar index, sent as the SetBarIndex command.
 */
namespace ELNODOR.ChartAdapter.Message
{
    public class SetBarIndexRequest : AspenChartRequest
    {
        public int BarIndex;

        public SetBarIndexRequest()
        {
            Command = "SetBarIndex";
        }
    }
}
