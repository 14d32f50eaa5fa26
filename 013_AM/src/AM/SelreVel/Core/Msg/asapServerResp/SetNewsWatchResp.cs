/*
 * Typed wrapper for a news watch reply that adds no fields.
 */
namespace AM.SelreVel.Core.Msg.asapServerResp
{
    internal class SetNewsWatchResp : BaseServerSynchResp
    {
        internal SetNewsWatchResp(byte[] msg) : base(msg)
        {
        }
    }
}
