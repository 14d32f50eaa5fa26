/*
 * Same shape as RegisterQuoteSymbol, except the list field is named Symbol and there is no
 * DisableFlexRealTime; ToString prints "symbols [ A B ]" for A and B.
 */
using System.Collections.Generic;

namespace BrareLor
{
	public class UnRegisterSymbol : BaseAspenMessage
	{
		public string FieldPositionIDPair;
		public bool IsSnapshot;
		public List<string> Symbol = new List<string>();


		//ToString
		public override string ToString()
		{
			string ret = "symbols [ ";
			foreach (string s in Symbol)
			{
				ret += s + " ";			

			}
			ret += "]";
			return ret;
		}
	}
}
