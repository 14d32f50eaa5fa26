/*
 * Asks for the indicator menu of a parameter ID, sent as GetIndicatorMenu.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class GetIndicatorMenuRequest : AspenChartRequest
	{
		public string ParamID;

		public GetIndicatorMenuRequest()
		{
			Command = "GetIndicatorMenu";
		}
	}
}
