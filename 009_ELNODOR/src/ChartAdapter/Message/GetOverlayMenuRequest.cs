/*
 * Internal request for the overlay menu of a parameter ID.
 */
namespace ELNODOR.ChartAdapter.Message
{
	internal class GetOverlayMenuRequest : AspenChartRequest
	{
		public string ParamID;

		public GetOverlayMenuRequest()
		{
			Command = "GetOverlayMenu";
		}
	}
}
