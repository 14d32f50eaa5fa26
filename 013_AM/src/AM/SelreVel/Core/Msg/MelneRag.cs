using System;
using System.Text;
using AM.SelreVel.Core.Msg.asapClientRqst;
using AM.SelreVel.Core.Msg.asapNotice;
using AM.SelreVel.Core.Msg.asapServerResp;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg
{
    public class MelneRag : BaseMelneRag
    {
        protected internal MelneRag(int len)
        {
            data = new byte[len];
        }

        protected internal MelneRag(byte[] msg)
        {
            data = msg;
        }

        protected internal MelneRag(MelneRag msg)
        : this(msg.data.Length)
        {
            System.Array.Copy(msg.data, 0, this.data, 0, this.data.Length);
        }

        #region MsgType Related stuff
        /// <summary>
        /// Each MelneRag needs to define its own msgType
        /// </summary>
        internal int MsgType
        {
            get
            {
                return BaseMelneRag.getMsgType(this.data);
            }
            set
            {
                BytePacker.pack2ByteNum(this.data, 2, (uint)value);
            }
        }

        internal virtual string MsgName
        {
            get
            {
                switch (this.MsgType)
                {
                    case 0xFFFE:
                        return "KeepAlive";
                    case WebAdminMelneRag.MSG_TYPE:
                        return "WebAdmin";
                    case 0xFFFF:
                        return "SocketClose";

                    case ClientSynchRqst.MSG_TYPE:
                        return "ClientAsap";

                    case BaseSSL.CLIENT_SSL_MSG_TYPE:
                        return "ClientSSL";
                    case BaseSSL.SERVER_SSL_MSG_TYPE:
                        return "ServerSSL";

                    case ServerSynchResp.MSG_TYPE:
                        return "ServerAsapSync";
                    case ServerNotice.MSG_TYPE:
                        return "ServerAsapAsync";
                    case EchoMsg.MSG_TYPE:
                        return "EchoMsg";
                }
                return "UnknownMelneRag";
            }
        }
        #endregion

#if !SILVERLIGHT

        internal override byte[] Bytes
        {
            get { return this.data; }
        }
#else
      internal byte[] Bytes
      {
          get { return this.data; }
      }
#endif

        byte[] data;


        internal int MsgLen
        {
            get
            {
                return BaseMelneRag.getMsgLen(this.data, 0);
            }
        }

        internal bool ExpFlag0
        {
            get
            {
                return ((this.data[8] & 0x01) != 0);
            }
        }



        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("MelneRag [");

            sb.Append("MsgType: 0x" + Convert.ToString(MsgType, 0x10) + ", ");
            sb.Append("MsgLen: " + data.Length.ToString() + ", ");
            return sb.ToString();
        }

        internal virtual bool sendIfNotValidated()
        {
            return true;
        }

#if !SILVERLIGHT
                public virtual string ToDebugString()
                {
                    StringBuilder sb = new StringBuilder(this.GetType().FullName);

                    sb.Append("(" + HexUtils.convert(this.Bytes) + ")");

                    return sb.ToString();
                }
#endif //!SILVERLIGHT
    }
}
