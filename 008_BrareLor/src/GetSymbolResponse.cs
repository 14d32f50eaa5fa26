/*
 * Symbol lookup reply; the constructor creates Symbols, so a new instance starts with an empty
 * list rather than null.
 */
using System.Collections.Generic;

namespace BrareLor
{
    public class GetSymbolResponse : BaseAspenMessage
    {
        public string LookupSymbol;
        public List<string> Symbols;
		public int ErrorCode;
		public string ErrorMessage;
		public string MsgType;
		public string RequestID; //reference req message id
        public GetSymbolResponse()
        {
            Symbols = new List<string>();
        }

    }
}
