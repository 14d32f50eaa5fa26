using SelreVel.Core.API.Util;
using SelreVel.Core.BaseCache.Instruments;

namespace SelreVel.Core.API.Instruments
{
    /// <summary>
    /// An instrument as watchers see it (BaseInst plays it): its symbol, lookup state and data.
    /// </summary>
    public interface IInstrument : IAspenDisposable
    {
        string Symbol { get; }
        string LookupSymbol { get; }
        string Description { get; }
        InstState State { get; }
        string NotFoundReason { get; }
        InstrumentData InstData { get; }
    }
}
