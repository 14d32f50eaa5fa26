/*
 * Decodes an alert notice from a raw server message: a 4-byte handle at byte 17, then optional
 * option bytes and the alert text. The constructor skips the option bytes and stores the text
 * once. DisplayOnStatusBar and Timeout read the first two option bytes on each call. Erase reads
 * the header's QData byte through BaseServerNotice.
 */
using System;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapNotice
{
    internal class AlertNotice : BaseServerNotice
    {
        private const int HANDLE_LEN = 4;
        private const int HANDLE_OFFSET = 17;
        /// <summary>
        /// Byte 21: the option bytes, when present, start here and the text follows them.
        /// </summary>
        private const int TEXT_OFFSET = HANDLE_OFFSET + HANDLE_LEN;

        internal const int DISPLAY_NOTICE = 1;
        internal const int ERASE_NOTICE = 0;

        internal const int DISPLAY_ON_STATUS_BAR = 1;

        // Now version 2.50 or later
        internal const int SHORT_TIMEOUT = 2;
        internal const int LONG_TIMEOUT = 3;
        internal const int MAX_TIMEOUT = 0x7FFF7FFF;

        private string text = System.String.Empty;
        public int brushForeGround = 0xE;
        public int brushBackGround = 0xC;

        internal AlertNotice(byte[] msg) : base(msg) 
        {
            // Short messages carry no text.
            if (Bytes.Length <= TEXT_OFFSET)
            {
                text = String.Empty;
                return;
            }

            // Version 2.50 or later, remove timeout info from string

            int offset         = 0;
            // Skips every leading byte whose value is 0 to 3. For example, bytes [2, 1, 'H', 'i']
            // at 21 give offset 2, so the text is unpacked from byte 23.
            while ((TEXT_OFFSET + offset) < Bytes.Length && Bytes[TEXT_OFFSET + offset] <= LONG_TIMEOUT)
            {
                offset++;
            }

            String tempString = BytePacker.unpackString(Bytes, TEXT_OFFSET + offset);

            text = tempString;
        }

        internal int Handle
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, HANDLE_OFFSET);
            }
        }

        public String Text 
        { 
            get
            {
                return text;
            }
        }

        internal bool DisplayOnStatusBar
        {
            get
            {
                // Both option bytes must exist, so the message needs at least 23 bytes.
                if (Bytes.Length > TEXT_OFFSET + 1)       // version 2.50 or later
                {
                    // Either option byte may carry the flag. For example, [3, 1] gives true
                    // through the second byte.
                    if (Bytes[TEXT_OFFSET] == DISPLAY_ON_STATUS_BAR || Bytes[TEXT_OFFSET + 1] == DISPLAY_ON_STATUS_BAR)
                    {
                        return true;
                    }
                }

                return false; 
            }
        }

        internal int Timeout
        {
            get
            {
                if (Bytes.Length > TEXT_OFFSET + 1)             // version 2.50 or later
                {
                   // Only the first option byte is read. With [3, 1] the result is 3, and with [1,
                   // 2] it is MAX_TIMEOUT.
                   int timeoutOption = Bytes[TEXT_OFFSET];

                   if (timeoutOption == SHORT_TIMEOUT || timeoutOption == LONG_TIMEOUT)
                   {
                       return timeoutOption;
                   }
                }
                    
                return MAX_TIMEOUT;   // for version 2.46 or default case
            }
        }

        internal bool Erase
        {
            get
            {
                // A QData of 0 means erase; any other value displays the alert.
                return QData == ERASE_NOTICE;
            }
        }

        /// <summary>
        /// Answers true, where BaseServerNotice answers false.
        /// </summary>
        internal override bool sendIfNotValidated()
        {
            return true;
        }

        public override String ToString()
        {
            return "AlertNotice [Handle: 0x" + Convert.ToString(Handle, 16) + ", Erase: " + Erase.ToString() + ", DisplayOnStatusBar: " + DisplayOnStatusBar.ToString() + ", Timeout: 0x" + Convert.ToString(Timeout, 16) + ", Text: " + Text + ", " + base.ToString() + "]";
        }
    }
}
