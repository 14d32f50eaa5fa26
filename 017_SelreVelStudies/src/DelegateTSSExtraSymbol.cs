/*
 * Callback signature that passes a multi-symbol study, an extra symbol name and its cache.
 */
namespace SelreVel.Studies
{
    public delegate void DelegateTSSExtraSymbol(StudyMultipleTSC study, string extraSymbol, StudyCache cache);
}
