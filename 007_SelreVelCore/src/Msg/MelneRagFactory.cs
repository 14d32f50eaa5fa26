/*
 * Turns one complete raw message into its typed wrapper, chosen by the type from getMsgType.
 * Keep-alive and socket close are wrapped directly, the two SSL types go through BaseSSL.create,
 * and notices and sync responses go through their own factories. Any other type throws
 * ArgException with the type in hex.
 */
using System;
using SelreVel.Core.API.Util;
using SelreVel.Core.Msg.asapNotice;
using SelreVel.Core.Msg.asapServerResp;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg {
    internal class MelneRagFactory {

        /// <summary>
        /// Private, so the class is used only through its static create.
        /// </summary>
        private MelneRagFactory() {
        }

        internal static MelneRag create(byte[] msg) {
            int msgType = BaseMelneRag.getMsgType(msg);
            switch(msgType) {
                case VSPConstants.KeepAliveMsgType:
				    return new KeepAlive(msg);
                case VSPConstants.SocketCloseMsgType:
				    return new SocketClose(msg);

                case VSPConstants.ASAPC_OPEN_SSL_SESSION:
                case VSPConstants.ASAPC_CONFIRM_SSL_SESSION:
				    return BaseSSL.create(msgType, msg);

                case VSPConstants.ASAPC_SERVER_NOTICE:
                    return ServerNoticeFactory.create(msg);

			    case VSPConstants.ASAPC_SERVER_SYNC_RESPONSE:
                    return ServerSynchRespFactory.create(msg);
                
                default:
                    throw new ArgException("Unknown msgType: " + Convert.ToString(msgType, VSPConstants.BIT_TO_HEX_RADIX));
            }
        }
    }
}
