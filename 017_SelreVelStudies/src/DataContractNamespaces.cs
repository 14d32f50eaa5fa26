namespace SelreVel.Studies
{
    /// <summary>
    /// XML namespaces named in [DataContract(Namespace = ...)].
    /// </summary>
    public static class DataContractNamespaces
    {
        /// <summary>
        /// The namespace the data contract serializer gives every other class of SelreVel.Studies,
        /// so the studies that name it serialise alongside the rest.
        /// </summary>
        public const string ProFeeds = "http://schemas.datacontract.org/2004/07/SelreVel.Studies";
    }
}
