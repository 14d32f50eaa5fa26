/*
 * Bar window given by a reference time and bar counts; passing false for init leaves Command unset
 * so a subclass can set its own.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class SetBarWindowAllRequest : AspenChartRequest
	{
		public double RefTime;
		public int BarsBack;
		public int BarsForward;

		public SetBarWindowAllRequest(bool init = true)
		{
			if(init)
				Command = "SetBarWindowAll";
		}
	}
}
