/*
 * Wraps an array of AspenTimeZoneNames records, held in the public field tzl.
 */
namespace SelreVel.Core.TimeServices
{
    public class AspenTimeZoneList
    {

        public AspenTimeZoneNames[] tzl;

    }
}
