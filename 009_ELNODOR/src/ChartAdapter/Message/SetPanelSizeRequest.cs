/*
 * Sets a layer's panel sizes from a list of doubles, sent as SetPanelSize.
 */
using System.Collections.Generic;

namespace ELNODOR.ChartAdapter.Message
{
	public class SetPanelSizeRequest : AspenChartRequest
	{
		public int LayerIndex;
		public List<double> Data;

		public SetPanelSizeRequest()
		{
			Command = "SetPanelSize";
		}
	}
}
