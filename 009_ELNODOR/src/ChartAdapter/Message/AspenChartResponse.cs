/*
 * Base for messages sent back to the chart client. Each subclass constructor sets RespCallback to
 * the client callback name, and RequestID, ChartID and SeqID are left for the sender to fill.
 */
using SelreVel.Charts;
using SelreVel.Charts.DataModels;
using SelreVel.Charts.Models;
using SelreVel.Charts.ViewModels;
using SelreVel.Studies;
using SelreVel.TrendLines.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public abstract class AspenChartResponse: BaseChartMessage
	{
		public string RequestID;

		public string ChartID;

		public string RespCallback;

		public int SeqID;
	}
}
