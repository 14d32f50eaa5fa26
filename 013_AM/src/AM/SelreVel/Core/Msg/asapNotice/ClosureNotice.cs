using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapNotice
{
    /// <summary>
    /// Description of ClosureNotice.
    /// </summary>
    internal class ClosureNotice: BaseServerNotice
    {
        /// <summary>
        /// Null-terminated text directly after the 17-byte header.
        /// </summary>
        internal const int TEXT_OFFSET = 17;
        
        internal ClosureNotice(byte[] msg):base(msg){}
        
        //Text of the information again message.
        internal string Text
        {
            get{
                return BytePacker.unpackString(Bytes, TEXT_OFFSET);
            }
        }

        //  True the IFeedReader should attempt to reconnect.
        internal bool AllowReconnect
        {
            get {
                // Taken from the first expansion flag of the base message.
                return this.ExpFlag0;
            }
        }

		
        #region overrided methods from object
        	
		
		public override string ToString() {
			return "ClosureNotice [AllowRecon: " + 
				this.AllowReconnect.ToString() + "Text: " + this.Text + "]";
		}
		
        #endregion
    }
}
