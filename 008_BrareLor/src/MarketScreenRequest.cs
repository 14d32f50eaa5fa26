/*
 * Market screen request with a Type, one Query string and an IsGetCommand flag.
 */
using System;

namespace BrareLor
{
	public class MarketScreenRequest : BaseMarketScreenRequest
	{
		public string Type;
		public string Query;
		public bool IsGetCommand;
	}
}
