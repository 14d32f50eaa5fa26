/*
 * Selects one of three named variants for a bear/bull power calculation.
 */
namespace SelreVel.Studies
{
    public enum BearBullPowerType
    {
        ElderRay,
        Livshin,
        Gimelfarb,
    }
}
