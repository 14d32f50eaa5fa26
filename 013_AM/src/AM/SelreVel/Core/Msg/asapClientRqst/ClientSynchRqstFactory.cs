/*
 * Turns a raw request buffer into a typed request object chosen by its service byte. Any code
 * without a dedicated class falls back to the plain base request.
 */
namespace AM.SelreVel.Core.Msg.asapClientRqst
{
    internal class ClientSynchRqstFactory
    {
        private ClientSynchRqstFactory() 
        { }

        internal static BaseClientSynchRqst create(byte[] msg)
        {
            int synchRqstType = BaseClientSynchRqst.getServiceCode(msg);
            switch (synchRqstType)
            {
                // −1 means the buffer was null or too short to hold a service byte, so no object
                // is made.
                case -1:
                    return null;

                case BaseClientSynchRqst.REQ_QFIND:
                    return new GetSymbolRqst(msg);

                case BaseClientSynchRqst.REQ_VALIDATE_LONG_USER:
                    return new ValidateLongUserRqst(msg);

                case BaseClientSynchRqst.REQ_GET_BARS_NATIVE:
                    return new GetBarsNativeRqst(msg);

                case 145: // Blackbox
                    return new BlackboxRqst(msg);
                    
                // The buffer is wrapped unchanged, so every header property reads the sender's
                // values.
                default: return new BaseClientSynchRqst(msg);
            }
        }
    }
}
