/*
 * Wraps a get-contract response whose contract bytes follow a 2-byte auto-update word at offset
 * 17. BuildInstrument passes the region starting at offset 19, with length MsgLen - 19, to the
 * legacy instrument factory. IsAutoUpdateSet is true for any nonzero word, and ToString shows it
 * only for successful responses.
 */
using SelreVel.Core.API.Main;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.Util;
using System;
using System.Text;
using SelreVel.Core.BaseCache.Instruments.Legacy;
using System.Reflection;
using AspenLogging = SelreVel.Logging;

namespace SelreVel.Core.Msg.asapServerResp
{
    internal class GetContractResp : BaseServerSynchResp
    {
        private const int AUTO_UPDATE_OFFSET = 17;
        private const int AUTO_UPDATE_LEN = 2;
        private const int CONTRACT_OFFSET = AUTO_UPDATE_OFFSET + AUTO_UPDATE_LEN;

        static readonly AspenLogging.ILog log =
       AspenLogging.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal GetContractResp(byte[] msg) : base(msg) { }
        /// <summary>
        /// Returns a legacy instrument created from the contract resp msg
        /// </summary>
        internal InstrumentData BuildInstrument()
        {
            return LegacyInstrument.LegacyInstrumentFactory(Bytes, CONTRACT_OFFSET, ContractLen);
        }

        /// <summary>
        /// The contract is taken to run from offset 19 up to MsgLen, so a MsgLen of 119 gives 100
        /// contract bytes.
        /// </summary>
        private int ContractLen
        {
            get
            {
                return MsgLen - CONTRACT_OFFSET;
            }
        }
        internal bool IsAutoUpdateSet
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, AUTO_UPDATE_OFFSET) != 0;
            }
        }
        public override String ToString()
        {
            StringBuilder b = new StringBuilder("GetContractResp [");
            if (wasSuccessful())
            {
                b.Append("autoUpdt: " + IsAutoUpdateSet + ", ");
            }
            b.Append(base.ToString() + "]");
            return b.ToString();
        }
    }
}
