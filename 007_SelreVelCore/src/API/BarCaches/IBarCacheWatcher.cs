using SelreVel.Core.API.Util;
using SelreVel.Core.BaseCache.Instruments;

namespace SelreVel.Core.API.BarCaches
{
    /// <summary>
    /// Told of bar cache changes (the TSC bar types, TimeAndSalesHandler, Continuation): the
    /// instrument queues BarCacheChangedDelegate on OwnQueue, or on the core queue when it is null.
    /// </summary>
    internal interface IBarCacheWatcher
    {
        DQDelegate BarCacheChangedDelegate { get; }
        DelegateQueue OwnQueue { get; }
        bool WaitRequestSatisfied { get; }
        bool RequiresBarWidth(BaseInst.PrimitiveBarWidth barWidth);
    }
}
