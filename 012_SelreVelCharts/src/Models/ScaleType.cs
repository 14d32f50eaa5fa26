/*
 * Three price scale modes, with Normal as the default zero value.
 */
namespace SelreVel.Charts.Models
{
	public enum ScaleType
	{
    Normal,
    Log,
    Percent
	}
}
