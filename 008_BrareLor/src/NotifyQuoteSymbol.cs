/*
 * Quote update for one Symbol, with its values carried as a flat list of strings.
 */
using System.Collections.Generic;

namespace BrareLor
{
	public class NotifyQuoteSymbol : BaseAspenMessage
	{
		public string Symbol;
		public List<string> FieldValuePair = new List<string>();
	}
}
