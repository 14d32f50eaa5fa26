/*
 * Response message fixed to the SIL service type. Its payload constructors pass zero return codes
 * and no compression to the base, setting only the more-data flag, and the byte-array form wraps a
 * received message.
 */
using System;

using SelreVel.Core.Msg;

namespace SelreVel.Core.Msg.TQExtResp
{
    class SILSymbolResp : BaseTQExtResp
    {
        internal const ushort SvcType = (ushort)AspenServiceType.SIL;

        internal SILSymbolResp(ushort respId, string payload, bool moreData = false)
            : base(SvcType, respId, payload, hasMoreData: moreData) { }

        internal SILSymbolResp(ushort respId, byte[] payload, bool moreData = false)
            : base(SvcType, respId, payload, hasMoreData: moreData) { }

        internal SILSymbolResp(ushort respId, System.ArraySegment<byte> payload, bool moreData = false)
                    : base(SvcType, respId, payload, hasMoreData: moreData) { }

        internal SILSymbolResp(byte[] data)
            : base(data) { }
    }
}
