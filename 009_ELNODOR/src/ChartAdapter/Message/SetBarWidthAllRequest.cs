/*
 * Sets the bar width for the whole chart, sent as SetBarWidthAll; Type defaults to -1.
 */
using System;

namespace ELNODOR.ChartAdapter.Message
{
	public class SetBarWidthAllRequest : AspenChartRequest
	{
		public int Type  = -1;
		public int Width;

		public SetBarWidthAllRequest()
		{
			Command = "SetBarWidthAll";
		}
	}
}
