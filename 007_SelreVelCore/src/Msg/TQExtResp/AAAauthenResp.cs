/*
 * Response message for service type 15, the reply GetRespHashCode pairs with AAAauthenRqst; it
 * adds no behavior of its own.
 */
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.TQExtResp {
    internal class AAAauthenResp : BaseTQExtResp {

        internal const ushort SvcType = 15;

        internal AAAauthenResp(ushort respId, string data, bool isCompress, bool hasMoreData) : base(SvcType, respId, data, 0, 0, isCompress, hasMoreData) {

        }
        internal AAAauthenResp(byte[] data) : base(data) {

        }
    }
}
