/*
 * Request to move one layer's panel to NewIndex, sent as the ChangeStack command.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class ChangeStackRequest : AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;
		public int NewIndex;

		public ChangeStackRequest()
		{
			Command = "ChangeStack";
		}
	}
}
