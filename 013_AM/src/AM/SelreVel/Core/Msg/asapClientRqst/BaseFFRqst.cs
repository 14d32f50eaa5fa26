namespace AM.SelreVel.Core.Msg.asapClientRqst
{
    /// <summary>
    /// Base for requests that carry a RequestID. handlerID is never assigned here.
    /// </summary>
    internal abstract class BaseFFRqst : BaseClientSynchRqst
    {
        int handlerID;
        public string RequestID;

        protected BaseFFRqst(byte[] msg) : base(msg) 
        { }

        protected BaseFFRqst(int len, byte msgType) : base(len, msgType) 
        { }
    }
}
