namespace SelreVel.Core.API.BarCaches
{
    /// <summary>A cache of bars by index (BarCache plays it).</summary>
    public interface IBarCache
    {
        BaseBar this[int index] { get; }
        int Count { get; }
        bool InQueue { get; set; }
    }
}
