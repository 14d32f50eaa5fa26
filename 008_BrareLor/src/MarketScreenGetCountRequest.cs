/*
 * Sends several queries in one Query array, with the inherited service and request IDs.
 */
namespace BrareLor
{
	public class MarketScreenGetCountRequest : BaseMarketScreenRequest
	{
		public string[] Query;
	}
}
