using System;
using System.Text;
namespace AM.SelreVel.Core.Msg.asapNotice
{
    /// <summary>
    /// 
    /// <code>BlackboxNotice</code> is used in conjunction with <code>BlackboxRqst</code>.  It is the response
    /// to a passed <code>BlackboxRqst</code> message.
    /// <br>
    /// The server may answer a <code>BlackboxRqst</code> in one or more <code>BlackboxNotice</code> responses.
    /// The last response will have the <code>getServerEOR</code> flag set.
    /// <br>
    /// Every request will get a response. In the event of a non- 
    /// <code>Fail</code> return value, the server return value may
    /// contains an info message of zero length. THIS SHOULD BE TREATED AS 
    /// AN ERROR, and return code <code>BlackboxErrorCode.INVALID_RESPONSE</code>
    /// should be returned to the caller.
    /// <br>
    /// @see BlackboxRqst
    /// </summary>
    internal class BlackboxNotice : BaseServerNotice
    {
        #region constants
        /// <summary>
        /// One byte for the type of service, then UTF-8 data to the end of the packet.
        /// </summary>
        internal const int TYPE_SERVICE_OFFSET = NOTICE_DATA_OFFSET;
        internal const int DATA_OFFSET = TYPE_SERVICE_OFFSET + 1;
        #endregion
        #region Constructors
        internal BlackboxNotice(byte[] msg) : base(msg)
        { }

        /// <summary>
        /// The buffer is sized from the UTF-8 byte count, not the character count, so multi-byte
        /// characters fit. The notice type must be set before Data and Type_Service fill the body.
        /// </summary>
        internal BlackboxNotice(String data, int typeOfService)
            : base(DATA_OFFSET + new UTF8Encoding().GetBytes(data).Length)
        {
            base.NoticeType = 146 /* BLACKBOX */;
            Data = data;
            Type_Service = typeOfService;
        }
        #endregion
        #region Properties
        internal int Type_Service
        {
            get { return (int)Bytes[TYPE_SERVICE_OFFSET]; }
            // The value is truncated to one byte, so only 0 to 255 go over the wire.
            set { Bytes[TYPE_SERVICE_OFFSET] = (byte)value; }
        }

        internal String Data
        {
            get
            {
                byte[] responseData = getResponseData(Bytes);
                return Encoding.UTF8.GetString(responseData);
            }

            set
            {
                // This copies exactly as many bytes as the value encodes to. A value longer than
                // the buffer was sized for makes Array.Copy throw.
                Byte[] dataBytes = Encoding.UTF8.GetBytes(value.ToCharArray());
                Array.Copy(dataBytes, 0, Bytes, DATA_OFFSET, dataBytes.Length);
            }
        }
        #endregion
        #region Private
        /// <summary>
        /// When there are no bytes past DATA_OFFSET, an empty array is returned.
        /// </summary>
        private byte[] getResponseData(byte[] responseData)
        {
            int len = Bytes.Length - DATA_OFFSET;
            if (len >= 0)
            {
                responseData = new byte[len];
                for (int i = 0; i < len; i++)
                {
                    responseData[i] = Bytes[DATA_OFFSET + i];
                }
            }
            return responseData;
        }

        #endregion
        #region Methods
        public override String ToString()
        {
            return "Blackbox Notice [TypeOfService: " + Type_Service.ToString()
                + "Data: " + Data + "]";
        }
        #endregion

    }
}
