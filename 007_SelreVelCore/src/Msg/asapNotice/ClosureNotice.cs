using System;
using SelreVel.Core.Util;
namespace SelreVel.Core.Msg.asapNotice
{
    /// <summary>
    /// Reads a closure notice: the text starts at byte 17, and the base ExpFlag0 flag says whether
    /// reconnecting is allowed.
    /// </summary>
    internal class ClosureNotice : BaseServerNotice
    {
        internal const int TEXT_OFFSET = 17;

        internal ClosureNotice(byte[] msg): base(msg) { }

        internal String Text
        {
            get
            {
                // Re-unpacks the text from the buffer on each access.
                return BytePacker.unpackString(Bytes, TEXT_OFFSET);
            }
        }

        internal bool AllowReconnect
        {
            get 
            {
                return ExpFlag0;
            }
        }

        public override String ToString()
        {
            return ("ClosureNotice [AllowRecon: " + AllowReconnect.ToString() + "Text: " + Text + "]");
        }
    }
}
