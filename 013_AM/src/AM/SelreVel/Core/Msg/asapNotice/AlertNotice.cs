using System;
using System.Text;
using AM.SelreVel.Core.Util;
using ThaiCharacter.Silverlight;

namespace AM.SelreVel.Core.Msg.asapNotice
{
    /// <summary>
    /// Description of AlertNotice.
    /// </summary>
    /// 
    // Pack a NL_ALL_SERVICES_ALERT.
    internal class AlertNotice:BaseServerNotice
    {
        private const int HANDLE_LEN = 4;
        private const int HANDLE_OFFSET = 17;
        private const int TEXT_OFFSET = 21;
        
        // Ack field, (not current in wakeup)
        internal const int DISPLAY_NOTICE = 1;
        internal const int ERASE_NOTICE = 0;
        
        // Status Bar fields.
        internal const int DISPLAY_ON_STATUS_BAR = 1;
        internal const int SHORT_TIMEOUT = 2;
        internal const int LONG_TIMEOUT = 3;
        internal const int MAX_TIMEOUT = 2147450879;
        
        private string text = "";
		public int brushForeGround = 14;
		public int brushBackGround = 12;
        
		// Contructs a Alert notice. Parses display status and text.
		internal AlertNotice(byte[] msg):base(msg)
        {
            // A packet with nothing past the handle carries no text.
            if(Bytes.Length <= TEXT_OFFSET)
                text="";
			
            //case no text must be erased
			else if(Bytes[TEXT_OFFSET]==ERASE_NOTICE)
			{
				text="";
			}
			else // Decodes test string.
            {
				// ack field and status bar fields are optional.
				int len = 0;
				// Leading bytes of value 3 or less are the optional flag bytes, so they are
				// skipped before decoding the text.
				while((TEXT_OFFSET + len < Bytes.Length) && (Bytes[TEXT_OFFSET + len] <= LONG_TIMEOUT)) 
                    len++;
            	
				string temp = null;
				temp= unpackThaiString(Bytes,TEXT_OFFSET+len);
				//fixing unusual alert notice with low belt default values
				if (temp != null) {
					// Keeps only what follows the first ':'; e.g. "A:Hi|3|-1" becomes text "Hi",
					// foreground 3, background left at 12.
					if (temp.Contains(":")) {
                    	temp = temp.Substring(temp.IndexOf(":")+1);
					}
					if (temp.Contains("|")) {
						string[] s = temp.Split('|');
						temp = s[0];
						// A colour of -1, a missing field or a non-numeric field keeps the default
						// colour; the exceptions are swallowed on purpose.
						try {
							if (Convert.ToInt32(s[1]) != -1)
							brushForeGround = Convert.ToInt32(s[1]);
						}
						catch (Exception)
						{
						}
						try {
							if (Convert.ToInt32(s[2]) != -1)
							brushBackGround = Convert.ToInt32(s[2]);
						}
						catch (Exception)
						{
						}
					}
				}
				this.text=temp;
            }
        }

		// Accesses underlying message fields.
		internal int Handle
		{
			get{
				return BytePacker.unpack4ByteNum(Bytes, HANDLE_OFFSET);
			}
		}
		
		// Accesses underlying message fields.
		public string Text
		{
			get{
				return text;
			}
		}
		
        //Accesses underlying message fields.
        public int BrushForeGround
        {
            get
            {
			    return brushForeGround;
            }
        }

		//Accesses underlying message fields.
		public int BrushBackGround
		{
		    get{
			    return brushBackGround;
		    }
		}
		
		// Using thai character dictionary to return a string that represents both language  
		internal string unpackThaiString(byte[] msg, int offset)
		{
			// Setup string to return and get return length.
			StringBuilder bld = new StringBuilder();
			byte c;
			// Stops at the first zero byte or at the end of the buffer, whichever comes first.
			for(int i = offset; i < msg.Length; i++)
			{
				if (msg[i] == 0)
				{
					break;
				}
				c = msg[i];
				bld.Append( ThaiCharacter.Silverlight.ThaiCharacter.ThaiCharacterTable[c]);
			}
			return bld.ToString();	
		}

		// true if this notice should be displayed on the status bar
		internal bool DisplayOnStatusBar
		{
			get{
				// Requires at least two bytes past the handle, since either of the first two flag
				// bytes may carry the status-bar flag.
				if (Bytes.Length > TEXT_OFFSET + 1 && (Bytes[TEXT_OFFSET] == DISPLAY_ON_STATUS_BAR || Bytes[TEXT_OFFSET + 1] == DISPLAY_ON_STATUS_BAR))
					return true;
				else
					return false;
			}
		}

		// Returns the timeout length.
		internal int Timeout
		{
			get{
				// See if a timeout has been specified.
				if (Bytes.Length > TEXT_OFFSET + 1) 
				{
					int b = Bytes[TEXT_OFFSET];
					if (b == SHORT_TIMEOUT || b == LONG_TIMEOUT)
						return b;
				}
				// Any other first flag byte, or too short a packet, means no timeout.
				return MAX_TIMEOUT;
			}
		}

        // True if this should be removed. If not erase, should be displayed on statusBar.
		internal bool Erase {
			get {
				// Erase depends only on the QData byte, not on the flag bytes after the handle.
				return (QData == 0);
			}
		}
		
		/// <summary>
		/// Alert notices are passed on even when not validated; the base class returns false.
		/// </summary>
		internal override bool sendIfNotValidated()
		{
			return true;
		}

		public override string ToString() {
			string res = "AlertNotice [Handle: 0x" + Convert.ToString(Handle, 16) 
				+ ", Erase: " + Erase.ToString() 
				+ ", DisplayOnStatusBar: " + DisplayOnStatusBar.ToString() 
				+ ", Timeout: 0x" + Convert.ToString(Timeout, 16)
				+ ", Text: " + Text
				+ ", "+base.ToString()
				+ "]";
			return res;
		}
    }
}
