/*
 * Request message for service type 43; GetRespHashCode expects its reply under service type 44,
 * which TQExtMsgFactory maps to TimeSeriesSvcResp.
 */
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.TQExtRqst {
    internal class TimeSeriesSvcRqst : BaseTQExtRqst {

        internal const ushort SvcType = 43;

        internal TimeSeriesSvcRqst(ushort reqId, string data) : base(SvcType, reqId, data) {

        }

        internal TimeSeriesSvcRqst(byte[] data) : base(data) {

        }
    }
}
