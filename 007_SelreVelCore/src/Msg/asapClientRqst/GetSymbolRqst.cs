using System.Text;
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;



namespace SelreVel.Core.Msg.asapClientRqst {
    
    /// <summary>
    /// This class represents an asap client request: GET_SYMBOL_RQST. This request
    /// asks the server for information about where the symbol that is specified
    /// lives within the realm of asap's data banks.
    /// </summary>
    internal class GetSymbolRqst : BaseClientSynchRqst {
        
        /// <summary>
        /// The symbol starts right after the header and ends with a terminator byte included in the
        /// length.
        /// </summary>
        internal const int SYMBOL_OFFSET             = full_network_header_len;


        private int instId;



        internal GetSymbolRqst(string symbol, int instId) : base( SYMBOL_OFFSET + symbol.Length + 1, MT_GET_SYMBOL_RQST) {

            // Quoted and mixed-case symbols keep their case; all others are sent in upper case.
            if (! AspenSymbol.IsQuoted(symbol) && !AspenSymbol.IsMixedCase(symbol)) 
                symbol = symbol.ToUpper();

            Symbol = symbol;
            this.instId = instId;
        }



        internal string Symbol {
            get { return BytePacker.unpackString(Bytes, SYMBOL_OFFSET); }
            set {
                    // Characters outside ASCII turn into a substitute byte. The terminator is not
                    // written here; that byte is left as it was in the buffer.
                    byte[] symBytes = Encoding.ASCII.GetBytes( value.ToCharArray() );
                    
                    System.Array.Copy( symBytes, 0, Bytes, SYMBOL_OFFSET, symBytes.Length );
                }
        }

        internal int   InstId { get { return instId; } }

        public override string ToString() {
            return "GetSymbolRqst " +
                    "Sym:" + Symbol + ", InstId:" + InstId.ToString();
        }
    }
}
