/*
 * Response message for service type 12, the reply GetRespHashCode pairs with AAAauthorizeRqst; it
 * adds no behavior of its own.
 */
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.TQExtResp {
    internal class AAAauthorizeResp : BaseTQExtResp {

        internal const ushort SvcType = 12;

        internal AAAauthorizeResp(ushort respId, string data, bool isCompress, bool hasMoreData) : base(SvcType, respId, data, 0, 0, isCompress, hasMoreData) {

        }
        internal AAAauthorizeResp(byte[] data) : base(data) {

        }
    }
}
