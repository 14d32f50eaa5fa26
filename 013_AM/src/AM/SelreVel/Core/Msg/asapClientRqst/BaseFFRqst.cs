namespace AM.SelreVel.Core.Msg.asapClientRqst
{
    /// <summary>
    /// Base for requests that carry a RequestID. handlerID is never assigned here.
    /// </summary>
    internal abstract class BaseFFRqst : BaseClientSynchRqst
    {
        /// <summary>Page type 0, the implied (base) page; type 1 is the other kind.</summary>
        internal const int IMPLIED_BASE_TYPE = 0;
        int handlerID;
        public string RequestID;

        protected BaseFFRqst(byte[] msg) : base(msg) 
        { }

        protected BaseFFRqst(int len, byte msgType) : base(len, msgType) 
        { }
    }
}
