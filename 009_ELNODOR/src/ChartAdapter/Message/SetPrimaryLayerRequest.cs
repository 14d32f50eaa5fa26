/*
 * Makes a layer primary; unlike the other requests here, it asks for acknowledgement by default
 * and sets PushData.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class SetPrimaryLayerRequest : AspenChartRequest
	{
		public int LayerIndex;
		public bool PushData;

		public SetPrimaryLayerRequest()
		{
			RequireCmdAck = true;
			PushData = true;
			Command = "SetPrimaryLayer";
		}
	}
}
