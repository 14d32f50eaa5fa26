namespace AM.SelreVel.Core.Msg.asapServerResp
{
    /// <summary>Called with the stand-in reply (RTE_REQUEST_TIMEOUT) of a request the server did not answer in time.</summary>
    internal delegate void TimeOutCallbackDelegate(BaseServerSynchResp resp);
}
