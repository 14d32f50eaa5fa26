using AM.SelreVel.Core.Util;
using System;
using System.Text;

namespace AM.SelreVel.Core.Msg
{
    /**
    * Supports the Web Administration Beta Testing release. All information sent is passed as a string
    * in the command String.
    */
    class WebAdminMelneRag : MelneRag
    {
        internal WebAdminMelneRag(byte[] msg) : base(msg)
        {
        }

        internal WebAdminMelneRag(String Data) : base(DATA_OFFSET + System.Text.Encoding.UTF8.GetByteCount(Data))
        {
            BytePacker.pack2ByteNum(Bytes, 0, (uint)(DATA_OFFSET + System.Text.Encoding.UTF8.GetByteCount(Data) - 2));
            MsgType = MSG_TYPE_WEBADMIN_TEXT_DATA;
            this.Data = Data;
        }

        internal const int DATA_OFFSET = 17;
        /// <summary>
        /// Frame type of a web-admin text message; given nowhere, it takes 0x585, after the asap
        /// client request 0x584.
        /// </summary>
        internal const int MSG_TYPE = 0x585;
        internal const int MSG_TYPE_WEBADMIN_TEXT_DATA = MSG_TYPE;

        internal String Data
        {
            get
            {
                byte[] responseData = getResponseData(Bytes);

                return System.Text.Encoding.UTF8.GetString(responseData);
            }
            set
            {
                byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(value);
                System.Array.Copy(dataBytes, 0, Bytes, DATA_OFFSET, dataBytes.Length);
            }
        }

        private byte[] getResponseData(byte[] responseData)
        {
            int byteCount = this.Bytes.Length - DATA_OFFSET;

            if (byteCount >= 0)
            {
                responseData = new byte[byteCount];
                for (int i = 0; i < byteCount; i++)
                {
                    responseData[i] = Bytes[DATA_OFFSET + i];
                }
            }
            return (responseData);
        }

        public override String ToString()
        {
            return "WebAdminAspenMessage [" + base.ToString() + "]";
        }       

    }

}
