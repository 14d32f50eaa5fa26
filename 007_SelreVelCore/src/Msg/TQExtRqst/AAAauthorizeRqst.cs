/*
 * Request message for service type 11; GetRespHashCode expects its reply under AAAauthorizeResp's
 * service 12.
 */
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.TQExtRqst {
    internal class AAAauthorizeRqst : BaseTQExtRqst {

        internal const ushort SvcType = 11;

        internal AAAauthorizeRqst(ushort reqId, string data) : base(SvcType, reqId, data) {

        }

        internal AAAauthorizeRqst(byte[] data) : base(data) {

        }
    }
}
