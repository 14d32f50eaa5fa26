/*
 * Looks up a Symbol, tagged with a RequestID that the reply refers back to.
 */
namespace BrareLor
{
	public class GetSymbolRequest : BaseAspenMessage
	{
		public string Symbol;
		public string RequestID;
	}
}
