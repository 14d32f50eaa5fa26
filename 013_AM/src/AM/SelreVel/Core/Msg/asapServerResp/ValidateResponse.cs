/*
 * Holds a validation reply made of 4-byte feature bits and a 16-byte profile label. The reply is
 * either parsed from received bytes or built locally by the second constructor.
 */
using
    AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    internal class ValidateResponse : BaseServerSynchResp
    {
        private const int PROFILE_LABEL_SIZE = 16;

        private const int FEATURE_OFFSET = ASAP_ASSIGNED_LEN;

        private const int LABEL_OFFSET = ASAP_ASSIGNED_LEN + 4;

        private const int VALIDATE_RESPONSE_LEN = ASAP_ASSIGNED_LEN + 4  +16;

        internal ValidateResponse(byte[] msg) : base(msg)
        {
        }

        /// <summary>
        /// Packs the features and label into a buffer of VALIDATE_RESPONSE_LEN bytes, writing the
        /// label into a field limited to PROFILE_LABEL_SIZE bytes.
        /// </summary>
        internal ValidateResponse(int seqNum, int features, string label) : base(VALIDATE_RESPONSE_LEN)
        {
            // The cast keeps the bit pattern, so -1 is stored as 0xFFFFFFFF and FeatureBits
            // returns it as 4294967295.
            BytePacker.pack4ByteNum(Bytes, FEATURE_OFFSET, (uint) features);
            BytePacker.writeString(Bytes, label, LABEL_OFFSET, PROFILE_LABEL_SIZE);
            Seqnum = seqNum;
        }
        internal uint FeatureBits => (uint) BytePacker.unpack4ByteNum(Bytes, FEATURE_OFFSET);

        /// <summary>
        /// Reading starts at LABEL_OFFSET.
        /// </summary>
        internal string ProfileLabel => BytePacker.unpackString(Bytes, LABEL_OFFSET);

        public override string ToString()
        {
            return "ValidateResp:[" + base.ToString() + "]";
        }
    }
}
