/*
 * Reads one part of the server time-zone text: a 2-byte size followed by the text, with the base
 * signal bit marking the last part.
 */
using
    AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    internal class GetServerTimeZoneTextResp : BaseServerSynchResp
    {
        private const int SIZE_OFFSET = ASAP_ASSIGNED_LEN;

        private const int SIZE_LEN = 2;

        private const int TEXT_OFFSET = ASAP_ASSIGNED_LEN + 2;

        internal GetServerTimeZoneTextResp(byte[] msg) : base(msg)
        {
        }

        internal bool IsLast => SignalBit;
        internal int Size => BytePacker.unpack2ByteNum(Bytes, SIZE_OFFSET);
        /// <summary>
        /// Text is unpacked from the byte right after the 2-byte size field.
        /// </summary>
        internal string Text => BytePacker.unpackString(Bytes, TEXT_OFFSET);

        public override string ToString()
        {
            return "GetServerTimeZoneTextResp [" + Size + ", (" + Text + ") " + base.ToString() + "]";
        }   
    }
}
