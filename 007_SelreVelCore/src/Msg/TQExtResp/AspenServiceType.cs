namespace SelreVel.Core.Msg.TQExtResp
{
    /// <summary>Service types of TQExt replies (TQExtMsgFactory: SIL symbols 1, time series 44; each request's type plus one).</summary>
    internal enum AspenServiceType : ushort
    {
        SIL = 1,
        TimeSeriesSvc = 44
    }
}
