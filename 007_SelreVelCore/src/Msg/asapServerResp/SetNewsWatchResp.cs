/*
 * Types the response to service code 20; it adds nothing to BaseServerSynchResp.
 */
using SelreVel.Core.Msg.FlexNetNotice;

namespace SelreVel.Core.Msg.asapServerResp
{
    internal class SetNewsWatchResp : BaseServerSynchResp
    {
        internal SetNewsWatchResp(byte[] msg) : base(msg) { }
    }
}
