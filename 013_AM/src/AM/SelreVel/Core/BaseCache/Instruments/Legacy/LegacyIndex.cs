using System;
using SelreVel.Core.API.Price;
using static SelreVel.Core.API.Util.InstEnums;
using AM.SelreVel.Core.Util;

// The program's copy of the core's index record (007 BaseCache/Instruments/Legacy/LegacyIndex.cs), which this
// copy lacked; the flex extension fields of the core's record have no place in this copy's base.
namespace AM.SelreVel.Core.BaseCache.Instruments.Legacy
{
    /// <summary>
    /// Index record read in place over the raw buffer; fields from 235 to 294 follow the fixed
    /// layout below.
    /// </summary>
    internal class LegacyIndex : LegacyInstrument
    {
        private const int DIV_YIELD_OFFSET = 235;
        private const int DIV_YIELD_LEN = 4;
        private const int ISSUES_UP_OFFSET = 239;
        private const int ISSUES_UP_LEN = 2;
        private const int ISSUES_DN_OFFSET = 241;
        private const int ISSUES_DN_LEN = 2;
        private const int ISSUES_UNCH_OFFSET = 243;
        private const int ISSUES_UNCH_LEN = 2;
        private const int NOTES_OFFSET = 245;
        private const int NOTES_LEN = 32;
        private const int STATUS_OFFSET = 277;
        private const int STATUS_LEN = 2;
        private const int ACTUAL_BUYVOLUME_OFFSET = 279;
        private const int ACTUAL_BUYVOLUME_LEN = 8;
        private const int ACTUAL_VOLUME_OFFSET = 287;
        private const int ACTUAL_VOLUME_LEN = 8;

        internal LegacyIndex(byte[] msg, int offset, int length):base(msg, offset, length){
        }

        internal LegacyIndex(byte[] newRawData):base(newRawData){
        }

        public override float Yield
        {
            // BitConverter uses the machine byte order, unlike the BytePacker fields, so the 4
            // yield bytes are only portable between machines with the same endianness.
            get { return BitConverter.ToSingle(myRawData, DIV_YIELD_OFFSET); }
            set
            {
                byte[] b = BitConverter.GetBytes(value);
                Array.Copy(b, 0, myRawData, DIV_YIELD_OFFSET, DIV_YIELD_LEN);
            }
        }
    }
}
