/*
 * Lists the symbols to register, with the fields named in FieldPositionIDPair; ToString shows only
 * the symbols.
 */
using System.Collections.Generic;

namespace BrareLor
{
    public class RegisterQuoteSymbol : BaseAspenMessage
    {
        // comma delimited list, no spaces
        public string FieldPositionIDPair;
        public bool IsSnapshot;
        public bool DisableFlexRealTime;
 
		public List<string> symbol = new List<string>();

		//for ToString()
		public override string ToString()
		{
			// For the symbols A and B the result is "symbols [ A B ]"; an empty list gives
			// "symbols [ ]".
			string ret = "symbols [ ";
			foreach (string s in symbol)
			{
				ret += s + " ";			
			}
			ret += "]";
			return ret;
		}
    }
}
