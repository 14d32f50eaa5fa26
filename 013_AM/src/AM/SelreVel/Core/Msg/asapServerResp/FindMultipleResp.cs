using System;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    class FindMultipleResp
        : BaseServerSynchResp
    {
        public const int INUM_RESPONSE_TYPE = 1; /* this was not a hit in the RAC cache */
        public const int CONTRACT_RESPONSE_TYPE = 2; /* this was a hit in the cache and a contract follows */
        public const int FUND_RESPONSE_TYPE = 3; /* this was a hit and fundamental data follows */

        const int RESPONSE_TYPE_OFFSET = 17; /* byte */
        const int RESPONSE_TYPE_LEN = 1;

        const int FIND_INDEX_OFFSET = RESPONSE_TYPE_OFFSET + RESPONSE_TYPE_LEN;
        const int FIND_INDEX_LEN = 2;

        const int LOCAL_SYSTEM_RETCODE_OFFSET = FIND_INDEX_OFFSET + FIND_INDEX_LEN;
        const int LOCAL_SYSTEM_RETCODE_LEN = 1;

        const int LOCAL_SERVICE_RETCODE_OFFSET = LOCAL_SYSTEM_RETCODE_OFFSET + LOCAL_SYSTEM_RETCODE_LEN;
        const int LOCAL_SERVICE_RETCODE_LEN = 1;

        const int INUM_OFFSET = LOCAL_SERVICE_RETCODE_OFFSET + LOCAL_SERVICE_RETCODE_LEN;
        const int INUM_LEN = 4;

        const int FIND_RESPONSE_MSG_LEN = INUM_OFFSET + INUM_LEN;

        const int AUTO_UPDATE_OFFSET = 22;
        const int AUTO_UPDATE_LEN = 2;

        const int CONTRACT_OFFSET = 24;

        const int FUND_DATA_OFFSET = 22;

        internal FindMultipleResp(byte[] msg)
            : base(msg)
        {
        }

        internal int Type
        {
            get
            {
                return (Bytes[RESPONSE_TYPE_OFFSET]);
            }
        }

        internal int Index
        {
            get
            {
                return (BytePacker.unpack2ByteNum(Bytes, FIND_INDEX_OFFSET));
            }
        }

        internal byte LocalSystemCode
        {
            get
            {
                return (Bytes[LOCAL_SYSTEM_RETCODE_OFFSET]);
            }
        }

        internal byte LocalServiceCode
        {
            get
            {
                return (Bytes[LOCAL_SERVICE_RETCODE_OFFSET]);
            }
        }

        internal virtual bool wasLocalSuccessful()
        {
            if (LocalSystemCode != ACSS_GOOD)
                return (false);
            else if ((LocalServiceCode & SERVICE_RET_CODE_MASK) != ACMD_VALID)
                return (false);

            return (true);
        }

        internal int Inum
        {
            get
            {
                return (BytePacker.unpack4ByteNum(Bytes, INUM_OFFSET));
            }
        }

        internal bool FlexAutoUpdate
        {
            get
            {
                return ((BytePacker.unpack2ByteNum(Bytes, AUTO_UPDATE_OFFSET) & 2) == 2);
            }
        }

        internal bool OriginalAutoUpdate
        {
            get
            {
                return ((BytePacker.unpack2ByteNum(Bytes, AUTO_UPDATE_OFFSET) & 1) == 1);
            }
        }

        internal bool IsAutoUpdateSet
        {
            get
            {
                return (BytePacker.unpack2ByteNum(Bytes, AUTO_UPDATE_OFFSET) != 0);
            }
        }

        internal byte[] getContract()
        {
            byte[] ret = new byte[Bytes.Length - CONTRACT_OFFSET];
            Array.Copy(Bytes, CONTRACT_OFFSET, ret, 0, ret.Length);
            return (ret);
        }

        internal byte[] getFundData()
        {
            byte[] ret = new byte[Bytes.Length - FUND_DATA_OFFSET];
            Array.Copy(Bytes, FUND_DATA_OFFSET, ret, 0, ret.Length);
            return (ret);
        }

        // NOTE: In .net this needs to take into account language costraints on the type of the object.
        // The current response mode is to return an InstrumentData object that gets "fixed up" in 
        // CompletionThreadPool:processGetContractMkt using code that doesn't get used in other places
        // that process GetContract messages. Since this is only reachable when LegacyMsgs.USE_MULTIPLE is
        // set, it is only in place to support not returning an exception at run time when the relevant code path
        // is invoked.
        internal BaseCache.Instruments.InstrumentData BuildInstrument()
        {
            byte[] contractData = getContract();
            BaseCache.Instruments.InstrumentData instData =
                BaseCache.Instruments.Legacy.LegacyInstrument.LegacyInstrumentFactory(contractData, 0, contractData.Length);
            return (instData);
        }

        internal bool IsLast
        {
            get
            {
                return (SignalBit);
            }
        }
    }
}
