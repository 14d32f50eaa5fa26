/*
 * Base for market screen requests, adding service and request identifiers.
 */
namespace BrareLor
{
	public class BaseMarketScreenRequest : BaseAspenMessage
	{
		public string ServiceID;
		public string RequestID;
	}
}
