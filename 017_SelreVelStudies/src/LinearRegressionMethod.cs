/*
 * Selects the curve form used by a linear regression calculation.
 */
namespace SelreVel.Studies
{
    public enum LinearRegressionMethod
    {
        Linear,
        Log,
        Continuous,
        Quadratic,
    }
}
