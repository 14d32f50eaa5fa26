/*
 * Handles the server's replies and notices about instruments on behalf of the client. A symbol
 * lookup reply gives the instrument its server inum and chains a contract request, plus a
 * fundamentals request when the instrument asks for it. The contract reply then loads the
 * instrument data, subscribes to field changes, answers the client when asked and pushes the
 * current watched values. Contract and flex update notices are matched by server inum and applied
 * in place. When a notice can't be decoded or changes nothing, the full contract is requested
 * again. A stale instrument left unaccessed too long is unsubscribed and dropped when a notice
 * arrives for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AM.SelreVel.Core.BaseCache;
using AM.SelreVel.Core.BaseCache.Instruments;
using AM.SelreVel.Core.API.Instruments;
using AM.SelreVel.Core.API.Util;
using AM.SelreVel.Core.Msg;
using AM.SelreVel.Core.Msg.asapClientRqst;
using AM.SelreVel.Core.Msg.asapServerResp;
using AM.SelreVel.Core.Msg.asapNotice;
using SelreVel.IO;
using System.Net.Sockets;
using System.Collections;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BrareLor;
using Legacy = AM.SelreVel.Core.BaseCache.Instruments.Legacy;
using FlexNetNotice = AM.SelreVel.Core.Msg.FlexNetNotice;

namespace mellaRex
{
    public partial class ServerHandler
    {
        /// <summary>
        /// Applies a fundamentals record and turns any failure into a logged error, so a bad record
        /// never reaches the caller. updateOrResponse only labels the log line.
        /// </summary>
        private void FundamentalUpdate(FundamentalData fund, Instrument inst, string updateOrResponse)
        {
            try
            {
                inst.ApplyFundamentalUpdate(fund);
            }
            catch (Exception ex)
            {
                LogError("Can't update " + inst.LookupSymbol + " from " + updateOrResponse + " :" + ex);
            }
        }

        //========

        internal void HandleFindInstrumentResponse(GetSymbolResp resp)
        {
            // Built up front, but filled and sent only when the lookup failed.
            GetSymbolResponse rs = new GetSymbolResponse();

            try
            {
                GetSymbolRqst rqst = (GetSymbolRqst)resp.Rqst;
                // The request carries the local instrument id, which is how the reply is matched
                // back to its instrument.
                int id = rqst.InstId;
                Instrument inst = instCollection.Find(id);

                LogDebug("GetSymbolResp = [{0}] for client [{1}]", inst.LookupSymbol, m_strLoginName);

                if (inst == null)
                {
                    return;
                }   

                inst.FindInstRqstOutstanding = false;

                // On failure the client gets an error reply tagged with its request ID. Code 101
                // is reported as not authorized and flags the instrument, 107 marks it not found,
                // and any other code gets a generic message. 101 and unknown codes also go through
                // HandleBadGetConResponse.
                if (!resp.wasSuccessful())
                {
                    rs.ErrorCode = resp.ServiceRetCode;
                    switch (resp.ServiceRetCode)
                    {
                        case 101:
                            rs.ErrorMessage = "Instrument is not authorized.";
                            inst.unauthorizeSymbol = true;
                            HandleBadGetConResponse(resp, inst);
                            break;
                        case 107:
                            rs.ErrorMessage = "Instrument is not defined.";
                            inst.SetNotFound(inst.LookupSymbol, null);
                            break;
                        default:
                            rs.ErrorMessage = String.Format("Unknown error code: {0}", rs.ErrorCode);
                            HandleBadGetConResponse(resp, inst);
                            break;
                    }
                    rs.RequestID = rqst.RequestID;
                    SendDataJsonToNative(ClientSession, rs);
                    return;
                }

                // The instrument takes the server inum from the reply before the contract request
                // is built from that same inum.
                instCollection.SwitchInums(inst, resp.Inum);
                inst.SetFound(resp.Inum);

                // Passing inst.Id, the client-reply flag and the request ID lets
                // HandleGetContractResponse find the instrument again and decide whether to answer
                // the client.
                GetContractRqst gcRqst = new GetContractRqst(resp.Inum, false, true, inst.Id, rqst.IsSendResponseToClient, rqst.RequestID);

                SendDataToServer(gcRqst);

                // Fundamentals are requested only for instruments flagged to want them, using an
                // equal-match search on the same inum.
                if (inst.getFundamental == true)
                {
                    GetFund fundrqst = new GetFund(resp.Inum, BTSearchType.Equal, true);

                    SendDataToServer(fundrqst);
                }


            } catch (Exception ex)
            {

            }
        }

     
        /// <summary>
        /// Second step of a lookup. Requests built with the client flag false, such as the
        /// refreshes sent by the update-notice paths, get no client reply here. Any exception is
        /// logged and the remaining steps are skipped.
        /// </summary>
        internal void HandleGetContractResponse(GetContractResp resp)

        {
            try
            {
                GetContractRqst rqst = (GetContractRqst)resp.Rqst;
                int id = rqst.InstId;
                GetSymbolResponse rs = new GetSymbolResponse();

                //get the instrument that the client needs data on
                Instrument inst = instCollection.Find(id);

                if (inst == null)
                {
                    LogWarn("Internal error: Can't match response [{0}] with outstanding request [{1}]",
                        resp, rqst);
                    return;
                }

                LogDebug("GetConResp = [{0}] for client [{1}]", inst.LookupSymbol, m_strLoginName);

                inst.GetConRqstOutstanding = false;

                if (!resp.wasSuccessful())
                {
                    HandleBadGetConResponse(resp, inst);
                    return;
                }

                // Some fields are dropped from the current watch by instrument type: keys 11, 18,
                // 106 and 113 for futures, 1 to 4 for stocks, and none for other types. Nothing is
                // dropped while FieldDic is empty. A missing key throws and lands in the catch
                // below.
                InstrumentData instData = resp.BuildInstrument();
                List<InstField> futureListField = new List<InstField>();
                List<InstField> stockListField = new List<InstField>();

                if (instData.InstType == InstrumentType.FUTURE)
                {
                    if (futureListField.Count == 0)
                    {

                        if (InstField.FieldDic.Count != 0)
                        {
                            futureListField.Add(InstField.FieldDic[11]);
                            futureListField.Add(InstField.FieldDic[18]);
                            futureListField.Add(InstField.FieldDic[106]);
                            futureListField.Add(InstField.FieldDic[113]);
                        }
                    }

                    inst.RemoveCurrentWatch(futureListField);

                }
                else if (instData.InstType == InstrumentType.STOCK)
                {
                    if (stockListField.Count == 0)
                    {
                        if (InstField.FieldDic.Count != 0)
                        {
                            stockListField.Add(InstField.FieldDic[1]);
                            stockListField.Add(InstField.FieldDic[2]);
                            stockListField.Add(InstField.FieldDic[3]);
                            stockListField.Add(InstField.FieldDic[4]);
                        }
                    }
                    inst.RemoveCurrentWatch(stockListField);

                }

                inst.SetWatching();
                // Any existing handler is removed before it is added, so repeated responses for one
                // instrument keep a single subscription.
                inst._eOnNotifyFieldChange -= new AM.SelreVel.Core.BaseCache.Instruments.BaseInst.OnFieldChanged(baseInst__eOnNotifyFieldChange);
                inst._eOnNotifyFieldChange += new AM.SelreVel.Core.BaseCache.Instruments.BaseInst.OnFieldChanged(baseInst__eOnNotifyFieldChange);
                // The data is stored before the client reply because that reply reads
                // inst.InstData.Symbol.
                inst.SetInstrumentData(instData);
                if (rqst.IsSendResponseToClient)
                {
                    rs.ErrorCode = 0;
                    rs.LookupSymbol = inst.LookupSymbol;
                    rs.Symbols.Add(inst.InstData.Symbol);
                    rs.ErrorMessage = "Instrument is valid.";
                    rs.RequestID = rqst.RequestID;
                    SendDataJsonToNative(this.ClientSession, rs);
                }


                PushWatchedFields(inst);
            } catch (Exception ex)
            {
                LogError("Failed to proceed contract response for client [{0}]", m_strLoginName);
                LogDebug("HandleGetContractResponse [{0}]", resp);
            }
        }

        /// <summary>
        /// Current values of the watched instrument-data fields go to the client. A method of its
        /// own, so where the price field types can't load (they hold a WPF Color, which Mono lacks)
        /// the caller catches it after the lookup has been answered.
        /// </summary>
        private void PushWatchedFields(Instrument inst)
        {
                InstField[] currentlyWatch = inst.GetCurrentlyWatch();

                // Nothing is pushed when the watch list is null or empty.
                if (currentlyWatch != null)
                {
                    if (currentlyWatch.Length > 0)
                    {
                        // The array is sized for every watched field, but only instrument-data
                        // fields are filled. They are packed at the front because counter advances
                        // only on a filled slot, and the remaining slots stay null. Example: three
                        // watched fields with the middle one not instrument data give entries at 0
                        // and 1 and null at 2.
                        InstFieldUpdate[] updates = new InstFieldUpdate[currentlyWatch.Length];
                        int counter = 0;

                        foreach (InstField field in currentlyWatch)
                        {
                            if (field.IsInstDataField)
                            {
                                BaseFieldUpdate upd = inst.GetUpdateField(field);
                                updates[counter] = new InstFieldUpdate(field, upd);
                                updates[counter++].Symbol = inst.Symbol;
                            }
                        }

                        // The array goes through the same handler that receives live field-change
                        // events, null slots included.
                        baseInst__eOnNotifyFieldChange(updates);
                    }
                }
        }

        /// <summary>
        /// Decodes the notice bytes in the legacy fundamentals layout and matches them by server
        /// inum. A notice for an unknown instrument is dropped with a warning.
        /// </summary>
        internal void HandleFundNotice(FundNotice notice)
        {
            FundamentalData fund = new Legacy.LegacyFundamentalData(notice.DataBytes);

            Instrument inst = instCollection.FindServerInum(fund.Inum);

            if (inst == null)
            {
                LogWarn("Fund notice to unknown contract " + fund + " notice " + notice);
                return;
            }

            FundamentalUpdate(fund, inst, "update notice");
        }

        /// <summary>
        /// Applies each contract notice in list order. Each notice has its own try, so a failing or
        /// unmatched notice is skipped and the rest still apply.
        /// </summary>
        internal void HandleFlexContractUpdateNotice(FlexContractUpdateNotice notice)
        {
            //we should proceed each notice in sequential order
            List<FlexNetNotice.FlexSingleContractNotice> listNotices = notice.getNotices();
            Instrument inst;

            foreach (FlexNetNotice.FlexSingleContractNotice singleNotice in listNotices)
            {
                try
                {
                    inst = instCollection.FindServerInum((Int32)singleNotice.getInum());
                    if (inst == null) { LogWarn("Got HandleFlexContractUpdateNotice, can't find Instrument!"); continue; }

                    UpdateInstrumentFromFlexNotice(inst, singleNotice);
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// A single non-flex notice takes the same path. An unknown inum is logged and ignored, and
        /// exceptions are swallowed.
        /// </summary>
        internal void HandleContractUpdateNotice(ContractUpdateNotice notice)
        {
            try
            {
                Instrument inst = instCollection.FindServerInum(notice.Inum);
                if (inst == null)
                { LogError("Got ContractUpdateNotice, can't find Instrument!"); return; }

                UpdateInstrumentFromNotice(inst, notice);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Returns true when the notice changed the instrument or when the instrument was retired
        /// as stale, and false otherwise.
        /// </summary>
        private Boolean UpdateInstrumentFromFlexNotice(Instrument baseInst, FlexNetNotice.FlexSingleContractNotice notice)
        {
            // An instrument that is already stale and unaccessed for longer than
            // _timeUntilStopUpdate is retired instead of updated. It is removed from the stale set
            // under that set's lock, unsubscribed on the server by its server inum, and removed
            // from the collection.
            if (baseInst.IsStale)
            {
                if (DateTime.UtcNow - baseInst.LastAccessTime > _timeUntilStopUpdate)
                {
                    lock (_symbolStaleColletion)
                    {
                        _symbolStaleColletion.Remove(baseInst.LookupSymbol);
                        int[] symObj = { baseInst.InstData.ServerInum };
                        StopUpdatesRqst stop = new StopUpdatesRqst(symObj);

                        SendDataToServer(stop);
                        instCollection.RemoveSymbol(baseInst);
                        return true;
                    }
                }
            }

            try
            {
                // The casts below assume legacy instrument data. Any other kind throws, and the
                // catch logs it and returns false.
                InstrumentData bid = baseInst.InstData;
                InstrumentData newbid = null;

                //1. try to update from updated (rest of fields) notice
                if (notice is FlexNetNotice.FlexPriceNotice) newbid = ((Legacy.LegacyInstrument)bid).UpdateFromFlexPriceNotice((FlexNetNotice.FlexPriceNotice)notice);
                else if (notice is FlexNetNotice.FlexExtendedNotice) newbid = ((Legacy.LegacyInstrument)bid).UpdateFromFlexExtendedNotice((FlexNetNotice.FlexExtendedNotice)notice);
                //bad notice
                else { LogWarn("Got unknown contract update type: " + notice); return false; }

                //2. check if we need to get entire update from server
                if (newbid == null)
                {
                    // A null result leads to a whole-contract request without a client reply, and
                    // false is returned.
                    GetContractRqst getcon = new GetContractRqst(baseInst.LookupInum, false, true, baseInst.Id, false, null);
                    SendDataToServer(getcon);
                    return false;
                }

                //sanity checks
                if (baseInst.InstData.ServerInum != newbid.ServerInum)
                {
                    // A result for a different server inum is discarded.
                    return false;
                }

                //3. update field
                bool bModified = baseInst.ApplyInstUpdate(newbid, false, false);
                // When the update changes nothing, the first such notice marks the instrument
                // stale and requests the whole contract. While the instrument stays in STALE_DATA,
                // further no-change notices request nothing more.
                if (!bModified)
                {
                    if (baseInst.State != InstState.STALE_DATA)
                    {
                        baseInst.SetStaleData("Stale");
                        GetContractRqst getcon = new GetContractRqst(baseInst.LookupInum, false, true, baseInst.Id, false, null);
                        SendDataToServer(getcon);
                    }
                    return false;
                }

                return true;

            }
            catch (Exception e)
            {
                LogError("UpdateInstrumentFromFlexNotice: Can't update {0} [{1}] ", baseInst.LookupSymbol, e);
                return false;
            }


        }

        /// <summary>
        /// Takes the same steps as the flex path for a packed legacy notice. It adds a guard for
        /// missing data or a zero server inum and returns false without logging when an exception
        /// is caught.
        /// </summary>
        private Boolean UpdateInstrumentFromNotice(Instrument baseInst, ContractUpdateNotice notice)
        {
            if (baseInst.IsStale)
            {
                if (DateTime.UtcNow - baseInst.LastAccessTime > _timeUntilStopUpdate)
                {
                    lock (_symbolStaleColletion)
                    {
                        _symbolStaleColletion.Remove(baseInst.LookupSymbol);
                        int[] symObj = { baseInst.InstData.ServerInum };
                        StopUpdatesRqst stop = new StopUpdatesRqst(symObj);

                        SendDataToServer(stop);
                        instCollection.RemoveSymbol(baseInst);
                        return true;
                    }
                }
            }

            try
            {
                InstrumentData bid = baseInst.InstData;
                if (bid == null || bid.ServerInum == 0)
                {
                    LogWarn("Got contract update notice with no instFields: " + baseInst); 
                    return false;
                }

                //1. try to update from updated (rest of fields) notice
                InstrumentData newbid = ((Legacy.LegacyInstrument)bid).UpdateFromNotice(notice.PackedCon, notice.PackedLen, notice.Checksum);

                // A decoded result whose server inum differs from the notice's gives false without
                // applying anything.
                if (newbid.ServerInum != notice.Inum)
                {
                    InstrumentData instData = ((Legacy.LegacyInstrument)bid).UpdateFromNotice(notice.PackedCon, notice.PackedLen, notice.Checksum);
                    return false;
                }

                //sanity checks
                if (baseInst.InstData.ServerInum != newbid.ServerInum)
                {
                    return false;
                }

                //2. update field
                bool bModified = baseInst.ApplyInstUpdate(newbid, false, false);
                if (!bModified)
                {
                    // Marks the instrument stale and refreshes it only on the first no-change
                    // update, as in the flex path.
                    if (baseInst.State != InstState.STALE_DATA)
                    {
                        baseInst.SetStaleData("Stale");
                        GetContractRqst getcon = new GetContractRqst(baseInst.LookupInum, false, true, baseInst.Id, false, null);
                        SendDataToServer(getcon);
                    }
                    return false;
                }

                return true;

            }
            catch (Exception e)
            {
                return false;
            }
        }
        #region event velritix
        /// <summary>
        /// Because it is static, one queue is shared by every ServerHandler in the process.
        /// </summary>
        public static Queue<string> _qOfNotification = new Queue<string>();
        public delegate void OnMessageResponseNative(string jsonString, BaseAspenMessage msg);
        public delegate void OnMessageResponseForBlackboxExtraConsole(string typeMsg, string msg);
        public delegate void OnMessageResponseForLogConsole(string typeMsg, string msg);
        public delegate void OnStatusResponseForLogConsole(string type, int length, int packet);
        public delegate void OnMessageResponse(ServerHandler e, BaseAspenMessage msg);
        public delegate void OnConnectionDownEventHandler(ServerHandler e, BaseAspenMessage msg);
        public delegate void OnLog(AbstractLog.Type type, string strMessage);
        /// <summary>
        /// The handler writes the log text into the caller's variable through ref.
        /// </summary>
        public delegate void OnGetLogForWebAdmin(ref string log);
        public delegate void OnOpenLogConsole();
        public delegate void OnMessageChangeStateisRetry(string Title, string message);
        public delegate void OnIpConnectedServer(string ipServer);

        /**
       * Event of setmail flag to backend
       */
        public delegate void OnSetMailFlagServiceBackend(string service, bool flag, string ip);

        /**
        * Event of send mail connect service error
        */
        public delegate void OnSendMailConnectServiceBackendError(string service, string msg, string ip);

        /**
        * Event of send mail jacc connect to service error
        */
        public delegate void OnSendMailConncetJaccError(string serverIP);
        /// <summary>
        /// Both highlight markers are a single space.
        /// </summary>
        private static string _strStartHighlight = " ";
        private static string _strStopHilight = " ";
        #endregion
    }

}
