/*
 * Base for client-data requests. It adds a one-byte subtype at offset 17 and a one-byte branch at
 * offset 18 after the request header, so bodies start at 19. The writing constructor sets the
 * subtype, the branch and the service code, and subclasses place their body from offset 19.
 */
namespace SelreVel.Core.Msg.asapClientRqst
{

    class BaseClientDataRqst : BaseClientSynchRqst
    {
        protected const int SUBTYPE_OFFSET = 17;
        protected const int SUBTYPE_LEN = 1;
        protected const int BRANCH_OFFSET = SUBTYPE_OFFSET + SUBTYPE_LEN;
        protected const int BRANCH_LEN = 1;
        /// <summary>Client data bodies start after the subtype and branch bytes.</summary>
        internal new const int FIRST_DATA_OFFSET = BRANCH_OFFSET + BRANCH_LEN;

        /// <summary>
        /// The reading constructor overwrites the branch byte of the received bytes with the given
        /// branch.
        /// </summary>
        protected BaseClientDataRqst(int branch, byte[] msg)
            : base(msg)
        {
            this.Bytes[BRANCH_OFFSET] = (byte)branch;
        }      

        /// <summary>
        /// The service code is the constant 96. It is passed to the two-argument base constructor,
        /// which also writes the length prefix and the message type.
        /// </summary>
        protected BaseClientDataRqst(int branch, int len, ClientDataMsgType type) : base(len, (byte)96)
        {     
            Bytes[SUBTYPE_OFFSET] = (byte)type.getTypeNum();
            Bytes[BRANCH_OFFSET] = (byte)branch;
        }

        internal virtual int Branch
        {
            get { return Bytes[BRANCH_OFFSET]; }
            set { Bytes[BRANCH_OFFSET] = (byte)value; }
        }

        internal int Subtype
        {
            get { return Bytes[SUBTYPE_OFFSET]; }
        }

        public ClientDataMsgType getClientDataMsgType()
        {
            // Maps the raw subtype byte back to its ClientDataMsgType.
            return ClientDataMsgType.getClientDataMsgType(Bytes[SUBTYPE_OFFSET]);
        }
    }
}
