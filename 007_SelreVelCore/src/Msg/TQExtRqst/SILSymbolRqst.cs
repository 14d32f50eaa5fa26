/*
 * Request message for service type 0; GetRespHashCode expects its reply under service type 1,
 * which TQExtMsgFactory maps to SILSymbolResp.
 */
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.TQExtRqst {
    internal class SILSymbolRqst : BaseTQExtRqst {

        internal const ushort SvcType = 0;

        internal SILSymbolRqst(ushort reqId, string data) : base(SvcType, reqId, data) {

        }

        internal SILSymbolRqst(byte[] data) : base(data) {

        }
    }
}
