namespace SelreVel.Core.Msg.asapServerResp
{
    /// <summary>Called with the stand-in reply (SystemRetCode 3) of a request the server did not answer in time.</summary>
    internal delegate void TimeOutCallbackDelegate(BaseServerSynchResp resp);
}
