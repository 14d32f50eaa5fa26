using System;
using AM.SelreVel.Core.Msg.asapNotice;
using AM.SelreVel.Core.Msg.asapServerResp;
using AM.SelreVel.Core.Msg.asapClientRqst;
#if !SILVERLIGHT
#endif

namespace AM.SelreVel.Core.Msg
{
    class MelneRagFactory
    {
        private MelneRagFactory()
        {
        }

        internal static MelneRag create(byte[] msg)
        {
            int msgType = BaseMelneRag.getMsgType(msg);

            switch (msgType)
            {
                case 0xFFFE:
                    return new KeepAlive(msg);
                case WebAdminMelneRag.MSG_TYPE:
                    return new WebAdminMelneRag(msg);
                case 0xFFFF:
                    return new SocketClose(msg);
                case BaseSSL.CLIENT_SSL_MSG_TYPE:
                case BaseSSL.SERVER_SSL_MSG_TYPE:
                    return BaseSSL.create(msgType, msg);


                case ServerNotice.MSG_TYPE:
                    return ServerNoticeFactory.create(msg);

                case ServerSynchResp.MSG_TYPE:
                    return ServerSynchRespFactory.create(msg);

                case ClientSynchRqst.MSG_TYPE:
                    return ClientSynchRqstFactory.create(msg);


            }

            throw new Exception("Unknown msgType: " + Convert.ToString(msgType, 0x10));
        }
    }
}
