/*
 * Adds nothing to BaseMarketScreenRequest; only its type tells it apart.
 */
namespace BrareLor
{
	public class MarketScreenIsAliveRequest : BaseMarketScreenRequest
	{
	}
}
