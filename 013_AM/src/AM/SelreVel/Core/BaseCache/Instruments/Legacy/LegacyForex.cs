/*
 * Exposes forex fields from the raw byte record of a LegacyInstrument, with each read-only
 * property decoding a fixed offset from 235 on. The bank code is four bytes turned directly into
 * characters. A 28-byte block at 239 holds 4-byte forward values that are reached through
 * getForward. The other fields are 2- and 4-byte integers and a contributor string, all read
 * through BytePacker, and nothing here writes to the record.
 */
using System;
using AM.SelreVel.Core.BaseCache.Instruments;
using AM.SelreVel.Core.API.Util;
using AM.SelreVel.Core.API.TimeServices;
using AM.SelreVel.Core.API.Holiday;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.BaseCache.Instruments.Legacy
{
    /// <summary>
    /// A legacy forex.
    /// </summary>
    internal class LegacyForex : LegacyInstrument
    {
        #region FIELDS
        /// <summary>
        /// The fields sit back to back: 235 + 4 = 239, 239 + 28 = 267, and so on up to the 20-byte
        /// contributor slot at 285-304.
        /// </summary>
        private const int BANK_OFFSET = 235; // 0xEB  
        private const int BANK_LEN = 4;
        private const int FORWARDS_OFFSET = 239; // 0xEF  
        /// <summary>
        /// 28 bytes hold seven 4-byte forward values.
        /// </summary>
        private const int FORWARDS_LEN = 28;
        private const int FXDOC_OFFSET = 267; // 0x10B  
        private const int FXDOC_LEN = 2;
        private const int FXMOD_OFFSET = 269; // 0x10D  
        private const int FXMOD_LEN = 2;
        private const int FXPRE_OFFSET = 271; // 0x10F  
        private const int FXPRE_LEN = 4;
        private const int FXPOST_OFFSET = 275; // 0x113  
        private const int FXPOST_LEN = 4;
        private const int TS1LOW_OFFSET = 279; // 0x117  
        private const int TS1LOW_LEN = 4;
        private const int FWD_TERM_OFFSET = 283; // 0x11B  
        private const int FWD_TERM_LEN = 2;
        private const int CID_OFFSET = 285; // 0x11D  
        private const int CID_LEN = 20;
        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Passes the message buffer, start offset and length straight to the base constructor.
        /// </summary>
        internal LegacyForex(byte[] msg,
                    int offset,
                    int length)
            : base(msg, offset, length)
        {
        }
        /// <summary>
        /// Wraps raw record bytes through the base constructor.
        /// </summary>
        internal LegacyForex(byte[] newRawData)
            : base(newRawData)
        {
        }
        #endregion

        #region PROPERTIES

        public override String Bank
        {
            get
            {
                // The array holds exactly the four bank code characters.
                char[] c = new char[BANK_LEN];
                // Each byte becomes the char with the same code (0-255), with no text decoding,
                // trimming or terminator check, so any padding bytes stay in the result.
                c[0] = (char)myRawData[BANK_OFFSET];
                c[1] = (char)myRawData[BANK_OFFSET + 1];
                c[2] = (char)myRawData[BANK_OFFSET + 2];
                c[3] = (char)myRawData[BANK_OFFSET + 3];
                return new String(c);
            }
        }


        /// <summary>
        /// Gets FxDOC
        /// </summary>
        public override int FxDOC
        {
            // FxDOC and FxMod are 2-byte integers at 267 and 269.
            get { return BytePacker.unpack2ByteNum(myRawData, FXDOC_OFFSET); }
        }

        /// <summary>
        /// Gets FxMod
        /// </summary>
        public override int FxMod
        {
            get { return BytePacker.unpack2ByteNum(myRawData, FXMOD_OFFSET); }
        }

        /// <summary>
        /// Gets FxPre
        /// </summary>
        public override int FxPre
        {
            // FxPre and FxPost are 4-byte integers at 271 and 275.
            get { return BytePacker.unpack4ByteNum(myRawData, FXPRE_OFFSET); }
        }

        /// <summary>
        /// Gets FxPost
        /// </summary>
        public override int FxPost
        {
            get { return BytePacker.unpack4ByteNum(myRawData, FXPOST_OFFSET); }
        }

        /// <summary>
        /// Gets TS1Low
        /// </summary>
        public override int TS1Low
        {
            get { return BytePacker.unpack4ByteNum(myRawData, TS1LOW_OFFSET); }
        }

        /// <summary>
        /// Gets FwdTerm
        /// </summary>
        public override int FwdTerm
        {
            // Two bytes at 283-284.
            get { return BytePacker.unpack2ByteNum(myRawData, FWD_TERM_OFFSET); }
        }

        /// <summary>
        /// Gets ContribID
        /// </summary>
        public override String ContribID
        {
            // The contributor string starts at 285, the last field of the forex layout.
            get { return BytePacker.unpackString(myRawData, CID_OFFSET); }
        }
        #endregion

        /// <summary>
        /// Forward indx sits at 239 + indx * 4, so indx 0 reads 239-242 and indx 6 reads 263-266,
        /// the last slot before FxDOC; this method does no range check.
        /// </summary>
        protected override int getForward(int indx)
        {
            return BytePacker.unpack4ByteNum(myRawData, FORWARDS_OFFSET + indx * 4);
        }
    } // LegacyForex
}
