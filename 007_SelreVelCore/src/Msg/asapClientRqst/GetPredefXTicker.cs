/*
 * Builds a GET_PREDEF_XTICKER message of fixed length 17 and writes nothing further into it. It
 * remembers the given handler's ID, which stays in the object and is not packed.
 */
using SelreVel.Core.API.XTicker;

namespace SelreVel.Core.Msg.asapClientRqst
{
    internal class GetPredefXTicker : BaseClientSynchRqst
    {
        private int handlerID;

        internal GetPredefXTicker(XTickerHandler handler)
            : base(17, ClientMsgType.GET_PREDEF_XTICKER, 0, 1)
        {
            handlerID = handler.ID;
        }

        internal int HandlerID
        {
            get
            {
                return handlerID;
            }
        }
    }
}
