namespace SelreVel.Core.Msg
{
    /// <summary>The body of every asap message starts after the 17-byte header.</summary>
    internal static class CommMsgBody
    {
        internal const int START_OFFSET = 17;
    }
}
