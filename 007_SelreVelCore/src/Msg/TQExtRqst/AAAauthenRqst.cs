/*
 * Request message for service type 14; GetRespHashCode expects its reply under AAAauthenResp's
 * service 15.
 */
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.TQExtRqst {
    internal class AAAauthenRqst : BaseTQExtRqst {

        internal const ushort SvcType = 14;

        internal AAAauthenRqst(ushort reqId, string data) : base(SvcType, reqId, data) {

        }

        internal AAAauthenRqst(byte[] data) : base(data) {

        }
    }
}
