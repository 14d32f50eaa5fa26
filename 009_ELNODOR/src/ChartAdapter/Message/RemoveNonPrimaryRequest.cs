/*
 * RemoveNonPrimary command; PushData defaults to true.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class RemoveNonPrimaryRequest : AspenChartRequest
	{
		public bool PushData = true;

		public RemoveNonPrimaryRequest()
		{
			Command = "RemoveNonPrimary";
		}
	}
}
