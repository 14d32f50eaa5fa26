/*
 * Per-layer bar window; the base gets false, so SetBarWindow is the only Command assigned.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class SetBarWindowRequest : SetBarWindowAllRequest
	{
		public int LayerIndex;

		public SetBarWindowRequest()
			: base(false)
		{
			Command = "SetBarWindow";
		}
	}
}
