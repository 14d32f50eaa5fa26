/*
 * Defines a fixed set of product kinds as shared instances, each carrying a two-letter
 * abbreviation that ToString returns. The constructor is private, so no other instances can be
 * created outside the class.
 */
namespace SelreVel.Core.API.Main
{
    public sealed class ProductType
    {
        public static ProductType WebClient = new ProductType("WC");
        public static ProductType FreeClient = new ProductType("FC");
        public static ProductType OfficeAddin = new ProductType("OA");
        public static ProductType ExtensionService = new ProductType("ES");
        public static ProductType Workstation = new ProductType("WS");

        string abbreviation = null;

        ProductType(string abbreviation)
        {
            this.abbreviation = abbreviation;
        }

        public string Abbreviation { get { return abbreviation; } }

        public override string ToString()
        {
            return abbreviation;
        }
    }
}
