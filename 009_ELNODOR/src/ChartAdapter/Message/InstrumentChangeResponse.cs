/*
 * Tells the instChanged client callback which layer's instrument changed.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class InstrumentChangeResponse : AspenChartResponse
	{
		public int LayerIndex;
		public InstrumentChangeResponse()
		{
			RespCallback = "instChanged";
		}
	}
}
