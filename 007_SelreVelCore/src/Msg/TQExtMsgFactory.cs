/*
 * Builds a typed TQExt message from the message type and then the service type. Request types
 * select the request classes by their SvcType, and type 25985 selects the matching response
 * classes. Any unmatched service falls back to a plain TQExtMsg.
 */
using SelreVel.Core.API.Util;
using SelreVel.Core.Msg.TQExtRqst;

namespace SelreVel.Core.Msg {

    internal class TQExtMsgFactory {

        private TQExtMsgFactory() {
        }

        internal static TQExtMsg create(byte[] msg) {
            int msgType = BaseMelneRag.getMsgType(msg);
            // The service type is read before the message type is checked; arrays shorter than six
            // bytes yield 0.
            int serviceType = TQExtMsg.getServiceType(msg);
            switch(msgType) {
			case VSPConstants.TQEXTRQST_MSG_TYPE:
                switch(serviceType) {
                case SILSymbolRqst.SvcType:
                    return new SILSymbolRqst(msg);
                case AAAauthorizeRqst.SvcType:
                    return new AAAauthorizeRqst(msg);
                case AAAauthenRqst.SvcType:
                    return new AAAauthenRqst(msg);
                case TimeSeriesSvcRqst.SvcType:
                    return new TimeSeriesSvcRqst(msg);
                default:
                    return new TQExtMsg(msg);
                }
			case 25985:
                switch(serviceType) {
                case 1:
                    return new TQExtResp.SILSymbolResp(msg);
                case TQExtResp.AAAauthorizeResp.SvcType:
                    return new TQExtResp.AAAauthorizeResp(msg);
                case TQExtResp.AAAauthenResp.SvcType:
                    return new TQExtResp.AAAauthenResp(msg);
                case 44:
                    return new TQExtResp.TimeSeriesSvcResp(msg);
                default:
                    return new TQExtMsg(msg);
                }
            case 25986:
                return new TQExtMsg(msg);
            // Any other message type gives null, which MsgSplitter.nextBaseMsg passes straight to
            // its caller, so a complete message can still yield null.
            default:
                return null;
            }
        }
    }
}
