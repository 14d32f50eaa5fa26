namespace SelreVel.Studies
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Macdc parameters.
    /// </summary>
    [DataContract]
    public class MacdcParameters : MacdParameters
    {
    }
}
