/*
 * Asks for the signal menu of a parameter ID, sent as GetSignalMenu.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class GetSignalMenuRequest : AspenChartRequest
	{
		public string ParamID;

		public GetSignalMenuRequest()
		{
			Command = "GetSignalMenu";
		}
	}
}
