/*
 * Decodes the two spread legs stored after the common instrument fields, each in a 16-byte slot at
 * 269 and 285. Every read builds a new SpreadLeg value, and nothing here writes the legs.
 */
using SelreVel.Core.API.Instruments;
using SelreVel.Core.Util;

namespace SelreVel.Core.BaseCache.Instruments.Legacy
{
    /// <summary>
    /// This class contains all spread-specific fields. Spread fields are added to the 
    /// end of common instrument fields.
    //[0 - 268] : common fields
    //2 SpreadLeg structures with 16 bytes each:
    //[269 - 284] SpreadLeg1
    //[285 - 300] SpreadLeg2
    /// </summary>
    internal class LegacySpread : LegacyDerivative
    {
        // SpreadLeg data offsets
        private const int LEG1_OFFSET = 269;
        private const int LEG_LEN = 16;
        private const int LEG2_OFFSET = 285;

        internal LegacySpread(byte[] msg, int offset, int length) : base(msg, offset, length)
        {
        }

        internal LegacySpread(byte[] newRawData) : base(newRawData)
        {
        }

        /// <summary>
        /// Each leg is read as two four-byte numbers, one two-byte number and two single bytes at
        /// +0, +4, +8, +10 and +11, so only the first 12 of the 16 bytes are used. SpreadLeg2
        /// repeats this from 285.
        /// </summary>
        public override SpreadLeg SpreadLeg1
        {
            get
            {
                return new SpreadLeg(
                    BytePacker.unpack4ByteNum(myRawData, LEG1_OFFSET),
                    BytePacker.unpack4ByteNum(myRawData, LEG1_OFFSET + 4),
                    BytePacker.unpack2ByteNum(myRawData, LEG1_OFFSET + 8),
                    myRawData[LEG1_OFFSET + 10],
                    myRawData[LEG1_OFFSET + 11]);
            }
        }

        public override SpreadLeg SpreadLeg2
        {
            get
            {
                return new SpreadLeg(
                    BytePacker.unpack4ByteNum(myRawData, LEG2_OFFSET),
                    BytePacker.unpack4ByteNum(myRawData, LEG2_OFFSET + 4),
                    BytePacker.unpack2ByteNum(myRawData, LEG2_OFFSET + 8),
                    myRawData[LEG2_OFFSET + 10],
                    myRawData[LEG2_OFFSET + 11]);
            }
        }
    }
}
