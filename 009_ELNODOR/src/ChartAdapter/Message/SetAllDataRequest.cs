/*
 * Turns the AllData setting on or off, sent as SetAllDataRequest.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class SetAllDataRequest : AspenChartRequest
	{
		public bool AllData;

		public SetAllDataRequest()
		{
			Command = "SetAllDataRequest";
		}
	}
}
