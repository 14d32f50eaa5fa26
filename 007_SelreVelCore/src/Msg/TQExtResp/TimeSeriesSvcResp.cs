/*
 * Response message fixed to the TimeSeriesSvc service type. Its payload constructors pass zero
 * return codes and no compression to the base, setting only the more-data flag, and the byte-array
 * form wraps a received message.
 */
using System;

namespace SelreVel.Core.Msg.TQExtResp
{
    class TimeSeriesSvcResp : BaseTQExtResp
    {
        internal const ushort SvcType = (ushort)AspenServiceType.TimeSeriesSvc;

        internal TimeSeriesSvcResp(ushort respId, string payload, bool moreData = false)
            : base(SvcType, respId, payload, hasMoreData: moreData) { }

        internal TimeSeriesSvcResp(ushort respId, byte[] payload, bool moreData = false)
            : base(SvcType, respId, payload, hasMoreData: moreData) { }

        internal TimeSeriesSvcResp(ushort respId, System.ArraySegment<byte> payload, bool moreData = false)
            : base(SvcType, respId, payload, hasMoreData: moreData) { }

        internal TimeSeriesSvcResp(byte[] data)
            : base(data) { }
    }
}
