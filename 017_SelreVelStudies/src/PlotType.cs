/*
 * Lists the ways a study's output can be drawn, from NotDrawn, the default, to chart styles such
 * as Bars, Candlesticks, Renko and Kagi. Conversion to text goes through LocalizableEnumConverter.
 */
using System.ComponentModel;

using SelreVel.Core.API.Util;

namespace SelreVel.Studies
{
    [TypeConverter(typeof(LocalizableEnumConverter))]
    public enum PlotType
    {
        NotDrawn,
        Bars,
        Candlesticks,
        Line,
        CloudLine,
        Dots,
        Histogram,
        Tic,
        PointAndFigure,
        Arrows,
        Labels,
        Renko,
        Kagi,
        LineBreak,
        Stack,
    }
}
