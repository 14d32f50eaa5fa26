namespace SelreVel.Core.API.Instruments
{
    /// <summary>A quote field a watcher asks for (InstField plays it).</summary>
    public interface IQuoteField
    {
        string DisplayName { get; }
        string InvariantName { get; }
        string FormulaString { get; }
    }
}
