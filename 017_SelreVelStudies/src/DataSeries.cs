/*
 * Names the price or derived series a study can read as its input, with None as the first value
 * and so the default.
 */
using System.ComponentModel;

namespace SelreVel.Studies
{
    /// <summary>
    /// Conversion to and from text or other types for this enum goes through DataSeriesConverter
    /// rather than the default enum converter.
    /// </summary>
    [TypeConverter(typeof(DataSeriesConverter))]
    public enum DataSeries
    {
        None,
        Open,
        High,
        Low,
        Close,
        Volume,
        OpenInterest,
        PointAndFigureDirection,
        DotTick,
        AverageTick,
        MidPoint,
        Average,
        TrueHigh,
        TrueLow,
        TrueRange,
        FirstStudy,
        OnBalanceVolume,
        BuyVolume,
        SellVolume,
        LastTimeUpdate,
        ATOVolume,
        Value,
        BuyValue,
        SellValue,
        ATOValue,
    }
}
