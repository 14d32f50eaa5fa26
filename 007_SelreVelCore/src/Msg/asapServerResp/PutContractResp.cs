/*
 * Types the response to service code 12. It adds no fields to BaseServerSynchResp, and ToString
 * only prefixes the name.
 */
namespace SelreVel.Core.Msg.asapServerResp
{
    internal class PutContractResp : BaseServerSynchResp
    {

        internal PutContractResp(byte[] msg) : base(msg) { }

        public override string ToString()
        {
            return ("PutContractResp:" + base.ToString());
        }

    }
}
