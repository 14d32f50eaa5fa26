/*
 * Holds a blackbox response whose body is a one-byte service type at offset 17, followed by a
 * UTF-8 service string that fills the rest of the packet from offset 18. The building constructor
 * sizes the packet to fit the encoded string exactly, so Service reads back everything after
 * offset 18.
 */
using System;
using System.Text;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// Description of BlackboxResp.
    /// </summary>
    internal class BlackboxResp : BaseServerSynchResp 
    {
        internal const int TYPE_SERVICE_OFFSET = 17;
        internal const int DATA_OFFSET = 18;
        
        public BlackboxResp(byte[] data) : base(data) {}
        
        /// <summary>
        /// The length is DATA_OFFSET plus the UTF-8 byte count, not the character count, so
        /// multi-byte characters still fit.
        /// </summary>
        internal BlackboxResp(string service, int seqID, int lastResp, int typeOfService) : base(DATA_OFFSET + Encoding.UTF8.GetBytes(service).Length, seqID, lastResp)
        {
            Service = service;
            Type_Service = typeOfService;
        }
        
        internal string Service  {
            get {
                byte[] bytesResp = getResponseData(Bytes);
                return Encoding.UTF8.GetString(bytesResp);
            }
            set {
                byte[] dsrt = Encoding.UTF8.GetBytes(value.ToCharArray());
                Array.Copy(dsrt, 0, Bytes, DATA_OFFSET, dsrt.Length);
            }
        }
        
        internal bool IsLast
        {
            get{
                return this.SignalBit;
            }
        }
        
        internal int Type_Service
        {
            get {
                return Bytes[TYPE_SERVICE_OFFSET];
            }
            set {
                Bytes[TYPE_SERVICE_OFFSET] = (byte)value;
            }
        }
        
        public override string ToString() {
            return "BlackboxResp Sym:" + this.Service;
        }
        
        /// <summary>
        /// Copies everything after DATA_OFFSET; when no bytes follow it, an empty array is
        /// returned.
        /// </summary>
        private byte[] getResponseData(byte[] responseData)
		{
			// When the packet is shorter than DATA_OFFSET, the argument is returned unchanged
			// instead of a copy.
			int dataOffset = (this.Bytes.Length - BlackboxResp.DATA_OFFSET);
			if (dataOffset >= 0)
			{
				responseData = new byte[dataOffset];
				for (int i = 0; i < dataOffset; i++)
				{
					responseData[i] = this.Bytes[BlackboxResp.DATA_OFFSET + i];
				}
			}
			return responseData;
		}
		
		private string GetThaiString(byte[] b)
	    {
		    //create string 
		    StringBuilder sb = new StringBuilder();
	
		    // Maps each byte through the 256-entry ThaiCharacterTable and joins the resulting
		    // strings.
		    for (int i = 0; i <= b.GetUpperBound(0); i++)
		    {
			    sb.Append(ThaiCharacter.Silverlight.ThaiCharacter.ThaiCharacterTable[(int)b[i]]);
		    }
		    return sb.ToString();
	    }
	
	
        protected byte[] GetBytesFromThaiString(string str)
	    {
		    //create bytees
		    byte[] b;
		    string c = null;
		    b = new byte[str.Length];
		
		    for (int i = 0; i < str.Length; i++)
		    {
			    c = str.Substring(i, 1);
			
			    // Searches the table in order for each character, and the first matching index
			    // wins. A character with no entry leaves its byte at 0.
			    for(int j = 0; j <= 255; j++)
			    {
				    if (String.Compare(ThaiCharacter.Silverlight.ThaiCharacter.ThaiCharacterTable[j],c)==0 )
				    {
					    b[i] = (byte)j;
					    break;
				    }
			    }
		    }
		    return b;
	    }
	
        /// <summary>
        /// Encodes value through the Thai table, giving one byte per char of value.
        /// </summary>
        private byte[] packVarLengthString(string value, int offset)
        {
            byte[] b = GetBytesFromThaiString(value);
            return b;
        }
    }
}
