/*
 * Turns raw synchronous server responses into typed response objects. create(byte[]) wraps bytes
 * as a plain BaseServerSynchResp. The second create re-wraps an existing response's Bytes in the
 * subclass matching a service code and records that code on the result. createErrResponse builds a
 * header-only reply that carries a sequence number and two return codes.
 */
namespace SelreVel.Core.Msg.asapServerResp
{
    internal class ServerSynchRespFactory
    {
        /// <summary>
        /// Only the static methods are used; the private constructor stops instances from being
        /// made outside the class.
        /// </summary>
        private ServerSynchRespFactory() { }

        internal static MelneRag create(byte[] msg)
        {
            return new BaseServerSynchResp(msg);
        }

        internal static BaseServerSynchResp create(BaseServerSynchResp msg, int serviceCode)
        {
            // Some types serve several codes: 8, 10 and 61 give GetContractResp, 1 and 75 give
            // ValidateResponse, and 22 and 23 give GetStoryInfoResp.
            switch (serviceCode)
            {
                case 16:
                    msg = new GetSymbolResp(msg.Bytes);
                    break;
                case 101:
                    msg = new FindMultipleResp(msg.Bytes);
                    break;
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
                case 96:
                    msg = new ClientDataResp(msg.Bytes);
                    break;
                case 97:
                    msg = new ThaiNewsResp(msg.Bytes);
                    break;
                case 103:
                    msg = new GetXTickerResp(msg.Bytes);
                    break;
                case 105:
                    msg = new GetPredefXTickerResp(msg.Bytes);
                    break;
                default:
                    // Unknown codes still get a new BaseServerSynchResp built from the same bytes.
                    msg = new BaseServerSynchResp(msg.Bytes);
                    break;
            }
            // Set after the switch so every branch, including the default, records the code. For
            // example, code 18 returns a GetTicksResp whose ServiceCode is 18.
            msg.ServiceCode = serviceCode;
            return msg;
        }

        internal static BaseServerSynchResp createErrResponse(int seqNum, byte systemRetCode, byte serviceRetCode)
        {
            // 17 bytes is the bare header, with no body.
            BaseServerSynchResp resp = new BaseServerSynchResp(17);
            // 0x581 marks a response; BaseServerNotice uses 0x582 for notices.
            resp.MsgType = 0x581;
            resp.Seqnum = seqNum;
            resp.ServiceRetCode = serviceRetCode;
            resp.SystemRetCode = systemRetCode;
            return resp;
        }
    }
}
