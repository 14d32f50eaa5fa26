/*
 * Reads or builds a validation reply: 4 feature bytes at 17, then a 16-byte profile label at 21,
 * for 37 bytes in all. The second constructor builds such a reply locally from a sequence number,
 * feature bits and a label.
 */
using SelreVel.Core.Util;


namespace SelreVel.Core.Msg.asapServerResp
{
    internal class ValidateResponse : BaseServerSynchResp
    {
        private const int PROFILE_LABEL_SIZE = 16;
        private const int FEATURE_OFFSET = 17;
        private const int LABEL_OFFSET = FEATURE_OFFSET + 4;
        private const int VALIDATE_RESPONSE_LEN = LABEL_OFFSET + PROFILE_LABEL_SIZE;

        internal ValidateResponse(byte[] msg) : base(msg) { }

        internal ValidateResponse(int seqNum, int features, string label)
            : base(VALIDATE_RESPONSE_LEN)
        {
            BytePacker.pack4ByteNum(Bytes, FEATURE_OFFSET, (uint)features);
            // The label is written into at most the 16 bytes from 21 to 36.
            BytePacker.writeString(Bytes, label, LABEL_OFFSET, VALIDATE_RESPONSE_LEN - LABEL_OFFSET);
            Seqnum = seqNum;
        }

        internal uint FeatureBits
        {
            get 
            {
                // Reads the same 4 bytes the constructor packs, reinterpreted as unsigned.
                return (uint)BytePacker.unpack4ByteNum(Bytes, FEATURE_OFFSET); 
            }
        }

        public override string ToString()
        {
            return "ValidateResp:[" + base.ToString() + "]";
        }



    }

}
