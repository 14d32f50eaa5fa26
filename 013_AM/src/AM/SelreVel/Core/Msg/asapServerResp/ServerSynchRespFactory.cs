/*
 * Turns raw server replies into typed response objects. create(byte[]) wraps the bytes in the
 * generic BaseServerSynchResp. Once the service code is known, the two-argument create rebuilds
 * the reply from the same bytes as the subclass for that code and stamps the code on it.
 * createErrResponse builds a reply locally, with no bytes from the server, so a failure can be
 * delivered through the same response type.
 */
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    internal class ServerSynchRespFactory
    {
        private ServerSynchRespFactory() // Derived from utility class to hide the public constructor
        {
        }

        /// <summary>
        /// Returns the generic wrapper as a MelneRag; nothing type-specific is decoded at this
        /// point.
        /// </summary>
        internal static MelneRag create(byte[] msg)
        {
            return new BaseServerSynchResp(msg);
        }

        /// <summary>
        /// The result is a new object built over msg.Bytes, not the passed instance, so callers
        /// must use the returned reference.
        /// </summary>
        internal static BaseServerSynchResp create(BaseServerSynchResp msg, int serviceCode)
        {
            switch (serviceCode)
            {
                // For example, service code 16 yields a GetSymbolResp.
                case 16:
                    msg = new GetSymbolResp(msg.Bytes);
                    break;

                case 101:
                    msg = new FindMultipleResp(msg.Bytes);
                    break;

                // Several codes share one reply type here: 8, 10 and 61 all decode as
                // GetContractResp.
                case 8:
                case 10:
                case 61:
                    msg = new GetContractResp(msg.Bytes);
                    break;

                case 3:
                    msg = new GetServerInfoResp(msg.Bytes);
                    break;
                case 4:
                    msg = new GetServerTimeResp(msg.Bytes);
                    break;
                case 5:
                    msg = new GetServerTimeZoneTextResp(msg.Bytes);
                    break;
                case 0:
                    msg = new GetServerVersionResp(msg.Bytes);
                    break;
                // Codes 1 and 75 both decode as ValidateResponse.
                case 1:
                case 75:
                    msg = new ValidateResponse(msg.Bytes);
                    break;
                case 17:
                    msg = new QMacroResp(msg.Bytes);
                    break;
                case 18:
                    msg = new GetTicksResp(msg.Bytes);
                    break;
                case 19:
                    msg = new GetBarsResp(msg.Bytes);
                    break;
                case 144:
                    msg = new GetBarsNativeResp(msg.Bytes);
                    break;
                case 145:
                    msg = new BlackboxResp(msg.Bytes);
                    break;
                case 6:
                    msg = new GetHolidaysResp(msg.Bytes);
                    break;
                case 7:
                    msg = new GetExchangeInfoResp(msg.Bytes);
                    break;
                case 20:
                    msg = new SetNewsWatchResp(msg.Bytes);
                    break;
                case 21:
                    msg = new GetNewsIndexResp(msg.Bytes);
                    break;
                // Codes 22 and 23 both decode as GetStoryInfoResp.
                case 22:
                case 23:
                    msg = new GetStoryInfoResp(msg.Bytes);
                    break;
                case 24:
                    msg = new GetNewsStoryResp(msg.Bytes);
                    break;
                case 25:
                    msg = new GetNumberedStoryResp(msg.Bytes);
                    break;
                case 57:
                    msg = new GetDTNNewsCategoriesResp(msg.Bytes);
                    break;
                case 26:
                    msg = new GetFFResp(msg.Bytes);
                    break;
                case 50:
                    msg = new GetObjectResp(msg.Bytes);
                    break;
                case 13:
                    msg = new CreateContractResp(msg.Bytes);
                    break;
                case 12:
                    msg = new PutContractResp(msg.Bytes);
                    break;
                case 84:
                    msg = new GetFundResp(msg.Bytes);
                    break;
                case 96: //messages from the server
                    msg = new ClientDataResp(msg.Bytes);
                    break;
                case 97:
                    msg = new ThaiNewsResp(msg.Bytes);
                    break;
                case 103:
                    msg = new GetXTickerResp(msg.Bytes);
                    break;
                // Unlisted codes get a fresh generic response, so no code is rejected.
                default:
                    msg = new BaseServerSynchResp(msg.Bytes);
                    break;
            }

            // The code is set after the switch so that every branch, including the default,
            // carries the code that selected it.
            msg.ServiceCode = serviceCode;
            return msg;
        }


        /// <summary>
        /// Builds the reply from the int-taking base constructor instead of received bytes. It then
        /// fills in the message type, the sequence number and both return codes, so the reply can
        /// be matched to the pending request by sequence number.
        /// </summary>
        internal static BaseServerSynchResp createErrResponse(int seqNum, byte systemRetCode, byte serviceRetCode)
        {
            var resp = new BaseServerSynchResp(17);
            resp.MsgType = 1409;
            resp.Seqnum = seqNum;
            resp.ServiceRetCode = serviceRetCode;
            resp.SystemRetCode = systemRetCode;

            return resp;
        }
    }
}
