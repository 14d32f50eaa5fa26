/*
 * Holds one zone's full and short names plus a ushort AspenTZ value; FullName serializes as an XML
 * attribute.
 */
namespace SelreVel.Core.TimeServices
{
    public class AspenTimeZoneNames
    {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FullName;

        public string ShortStdName;

        public string ShortDstName;

        public ushort AspenTZ;
    }
}
