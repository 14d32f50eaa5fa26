using System;
using System.Linq;
using System.Text;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    class GetContractResp
        : BaseServerSynchResp
    {
        const int AUTO_UPDATE_OFFSET = 17;
        const int AUTO_UPDATE_LEN = 2;

        const int CONTRACT_OFFSET = 19;

        internal GetContractResp(byte[] msg)
            : base(msg)
        {
        }

        // NOTE: In .net this needs to take into account language costraints on the type of the object.
        // The current response mode is to return an InstrumentData object that gets "fixed up" in 
        // CompletionThreadPool:processGetContractMkt using code that doesn't get used in other places
        // that process GetContract messages. Since this is only reachable for Sim RAC messages,
        // it is only in place to support not returning an exception at run time when the relevant code path is invoked.
        internal BaseCache.Instruments.InstrumentData BuildInstrument()
        {
            BaseCache.Instruments.InstrumentData instData =
                BaseCache.Instruments.Legacy.LegacyInstrument.LegacyInstrumentFactory(Bytes, CONTRACT_OFFSET, ContractLen);
            return (instData);
        }

        int ContractLen
        {
            get
            {
                return (MsgLen - CONTRACT_OFFSET);
            }
        }

        internal bool IsAutoUpdateSet
        {
            get
            {
                return (BytePacker.unpack2ByteNum(Bytes, AUTO_UPDATE_OFFSET) != 0);
            }
        }


        public override String ToString()
        {
            StringBuilder buff = new StringBuilder("GetContractResp [");
            if (wasSuccessful() == true)
            {
                buff.Append("autoUpdt: " + IsAutoUpdateSet + ", ");
            }
            buff.Append(base.ToString() + "]");
            return (buff.ToString());
        }
    }
}
