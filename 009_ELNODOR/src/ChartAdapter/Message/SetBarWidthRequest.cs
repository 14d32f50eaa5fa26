/*
 * Per-layer bar width; Type stays at -1 and Command becomes SetBarWidth.
 */
using System;

namespace ELNODOR.ChartAdapter.Message
{
	public class SetBarWidthRequest : SetBarWidthAllRequest
	{
		public int LayerIndex;

		public SetBarWidthRequest()
		{
			Type = -1;
			Command = "SetBarWidth";
		}
	}
}
