namespace AM.SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// <para>Standard Return Code</para>
    ///
    /// <para>byte        System Return Code</para>
    /// <para>byte        Service Return Code</para>
    ///
    /// <para>Service Return Code = 0 means successful return, non-zero is an error</para>
    /// </summary>
    internal class PutContractResp : BaseServerSynchResp
    {
        /// <summary>
        /// Success or failure is carried entirely in the base return codes.
        /// </summary>
        internal PutContractResp(byte[] msg) : base(msg)
        {
        }

        public override string ToString()
        {
            return "PutContractResp:" + base.ToString();
        }
    }
}
