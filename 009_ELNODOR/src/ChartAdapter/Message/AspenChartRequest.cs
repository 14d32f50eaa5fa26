/*
 * Base for chart commands: each subclass constructor sets Command, and RequireCmdAck defaults to
 * false.
 */
using SelreVel.Core.API.Main;

namespace ELNODOR.ChartAdapter.Message
{
	public abstract class AspenChartRequest : BaseChartMessage
	{
		public string RequestID;

		public string ChartID;

		public string Command;

		public int SeqID;

		public bool RequireCmdAck;
	}
}
