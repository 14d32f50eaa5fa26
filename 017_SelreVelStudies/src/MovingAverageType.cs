/*
 * Lists the moving-average kinds a study can apply, with Simple as the default value. Conversion
 * to text goes through LocalizableEnumConverter.
 */
using System.ComponentModel;

using SelreVel.Core.API.Util;

namespace SelreVel.Studies
{
    [TypeConverter(typeof(LocalizableEnumConverter))]
    public enum MovingAverageType
    {
        Simple,
        Modified,
        Exponential,
        Weighted,
        HamWeight,
        NoLagExponential,
        DoubleExponential,
        TripleExponential,
        Adaptive,
        LeastSquares,
        Triangular,
        WildersSmoothing,
    }
}
