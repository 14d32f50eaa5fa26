/*
 * Turns client quote registrations into instrument lookups, multi-find batches, fundamental and
 * contract requests, and JSON replies or field snapshots sent back to the client. It also formats
 * bar history as CSV rows. RegisterQuoteSymbol and the GetSymbolRequest overloads find or create
 * an Instrument in instCollection under its lock, then either send a server request or push
 * current values through GetMTAB. QueueMultiFind groups pending lookups into multiFindMap batches
 * keyed by a rolling ID, and sendMultiFind builds each batch's request at most once.
 * HandleFindMultipleResponse consumes the replies and deletes a batch on its last reply or on a
 * failure. Unregistering keeps a bounded list of stale symbols and stops updates for the oldest,
 * clearing stops all, and wherever both locks are held instCollection is taken before
 * _symbolStaleColletion.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.IO;
using System.Collections;
using SelreVel.IO;
using AM.SelreVel.Core.BaseCache.BarCacheHandler;
using AM.SelreVel.Core.BaseCache.Instruments;
using AM.SelreVel.Core.Msg.asapClientRqst;
using AM.SelreVel.Core.Msg.asapServerResp;
using AM.SelreVel.Core.Msg;
using AM.SelreVel.Core.API.Util;
using AM.SelreVel.Core.API.Instruments;
using AM.SelreVel.Core.BaseCache.Instruments.Legacy;
using BrareLor;
using AM.SelreVel.Core.BaseCache;
namespace mellaRex
{
    public partial class ServerHandler
    {

        #region setGetBarRespTimeSeries
        /// <summary>
        /// Formats the last tempForGetresp bars as CSV rows
        /// "time,open,high,low,close,volume,openinterest". It reads barCache when that is non-null
        /// and lstOfResult only otherwise, and returns an empty list when both are null. Example:
        /// with 10 cached bars and tempForGetresp 3, indices 7, 8 and 9 are read, oldest first.
        /// </summary>
        private List<string> setGetBarRespTimeSeries(int tempForGetresp, BarCache barCache, List<TimeSeries> lstOfResult, Instrument inst)
        {
            // The scale comes from the instrument's InstData, so InstData must already be set
            // before bars are formatted.
            AspenScale scale = AspenScale.scaleFactory(inst.InstData.Scale);
            List<String> list = new List<String>();

            TimeSeries ts;
            PlainBar item;
            string open = "";
            string high = "";
            string low = "";
            string close = "";
            string volume = "";
            string openinterest = "";
            if (barCache != null)
            {
                for (int i = barCache.Count - tempForGetresp; i < barCache.Count;i++)
                {
                    item = (PlainBar)barCache[i];
                    // A bar with any of open, close, high or low equal to Instrument.NoNum is
                    // skipped entirely, so the result can hold fewer than tempForGetresp rows.
                    if (item.Open == Instrument.NoNum ||
                                    item.Close == Instrument.NoNum ||
                                    item.High == Instrument.NoNum ||
                                    item.Low == Instrument.NoNum)
                                continue;

                    open = inst.priceFactory2(item.Open, scale);
                    high = inst.priceFactory2(item.High, scale);
                    low = inst.priceFactory2(item.Low, scale);
                    close = inst.priceFactory2(item.Close, scale);
                    // Volume and open interest are not scaled; they go through
                    // CheckNoNumAndintMinvalue instead of priceFactory2.
                    volume = CheckNoNumAndintMinvalue(item.TicksOrVol);
                    openinterest = CheckNoNumAndintMinvalue(item.OpenInterest);
                    // Time is written as yyyy-MM-dd HH:mm:ss with _enUS, so the row layout does
                    // not depend on the thread culture.
                    list.Add(String.Format("{0},{1},{2},{3},{4},{5},{6}", 
                        item.Time.ToString("yyyy-MM-dd HH:mm:ss", _enUS),open, high, low, close, volume,openinterest));
                }
            }
            else if (lstOfResult != null)
            {
                // Uses the same window and skip rule as the barCache branch, but over TimeSeries
                // entries, whose timestamp is ts.dt.
                for (int i = lstOfResult.Count - tempForGetresp; i < lstOfResult.Count; i++)
                {
                    ts = lstOfResult[i];
                    if (ts.Open == Instrument.NoNum ||
                                    ts.Close == Instrument.NoNum ||
                                    ts.High == Instrument.NoNum ||
                                    ts.Low == Instrument.NoNum)
                        continue;

                    open = inst.priceFactory2(ts.Open, scale);
                    high = inst.priceFactory2(ts.High, scale);
                    low = inst.priceFactory2(ts.Low, scale);
                    close = inst.priceFactory2(ts.Close, scale);
                    volume = CheckNoNumAndintMinvalue(ts.TicksOrVol);
                    openinterest = CheckNoNumAndintMinvalue(ts.OpenInterest);
                    list.Add(String.Format("{0},{1},{2},{3},{4},{5},{6}", 
                        ts.dt.ToString("yyyy-MM-dd HH:mm:ss", _enUS),open, high, low, close, volume,openinterest));
                }
            }
            else
            {
                return list;
            }
            return list;
        }
        #endregion

        /// <summary>
        /// On each call, appends a header line and then the byte/time pair to DataByte.txt in the
        /// current working directory, so the header repeats once per record.
        /// </summary>
        private void writeData(int bytedata, string time)
        {
            StreamWriter sw = null;
            #region try & catch
            try
            {
                // The true argument opens the file in append mode and creates it if it is absent.
                sw = new StreamWriter("DataByte.txt", true);
                sw.WriteLine("[byte][time]");
                sw.WriteLine("{0},{1}", bytedata, time);
            }
            catch (Exception e)
            {
                // Write failures are only printed to the console; the caller is not told.
                Console.WriteLine(e);
            }
            finally
            {
                // sw stays null if the constructor threw, so Close runs only for a writer that was
                // actually opened.
                if (sw != null)
                {
                    sw.Close();
                }
            }
            #endregion
        }

        #region GetSymbolRequest()
        /// <summary>
        /// Resolves one symbol for a client. A QMacro symbol is sent as a QMacrosRqst. A known
        /// instrument is answered at once with a JSON GetSymbolResponse carrying rqstID. An unknown
        /// one is created in instCollection and looked up with GetSymbolRqst. Always returns 0.
        /// </summary>
        public Int32 GetSymbolRequest(String strSymbol, bool isSendResponseToClient, bool isGetFund, String rqstID)
        {
            Instrument baseInst;
            if (IsQMacroSymbol(strSymbol))
            {
                    //Create QMacroRqst
                    QMacrosRqst qMacrosRqst = new QMacrosRqst(strSymbol.ToUpper());
                    // The request is registered in qMacroSet with a fresh builder before it is
                    // sent, so the entry already exists when any reply could be handled.
                    qMacroSet.Add(qMacrosRqst, new QMacroBuilder(false));
                    SendDataToServer(qMacrosRqst);
            }
            else
            {
                // The find-or-create runs under the instCollection lock, so two callers cannot
                // both create an instrument for the same symbol.
                lock (instCollection)
                {
                    baseInst = instCollection.FindSymbol(strSymbol);
                    if (baseInst == null)
                    {
                        // Create instrument
                        baseInst = new Instrument(strSymbol);
                        baseInst.getFundamental = isGetFund;
                        // The instrument is stored before the request goes out, and its Id travels
                        // in the GetSymbolRqst.
                        instCollection.Update(baseInst);
                        // Create GetSymbolRqst
                        GetSymbolRqst getSymbolRqst = new GetSymbolRqst(strSymbol.ToUpper(), baseInst.Id, isSendResponseToClient, rqstID);
                        SendDataToServer(getSymbolRqst);
                    }
                    else
                    {
                        //Has symbol gen Json return
                        GetSymbolResponse getSymbolResponseObj = new GetSymbolResponse();
                        // ErrorCode 0 with the symbol repeated in Symbols tells the client the
                        // symbol is already known; no server round trip is made.
                        getSymbolResponseObj.ErrorCode = 0;
                        getSymbolResponseObj.LookupSymbol = baseInst.LookupSymbol;
                        getSymbolResponseObj.Symbols.Add(baseInst.LookupSymbol);
                        getSymbolResponseObj.ErrorMessage = "Instrument is valid.";
                        getSymbolResponseObj.RequestID = rqstID;
                        SendDataJsonToNative(this.ClientSession, getSymbolResponseObj);
                    }
                }
            }
            return 0;
        } //End
        #endregion

        #region GetSymbolRequest(RegisterQuoteSymbol)
        /// <summary>
        /// Find-or-create variant that takes a field list. A new instrument gets fieldList as its
        /// watch list and the fundamental flag, while an existing one is left unchanged. In both
        /// cases a GetSymbolRqst with no request ID is sent, outside the lock.
        /// </summary>
        public int GetSymbolRequest(String strSymbol, List<InstField> fieldList, bool isSendResponseToClient, bool isGetFund)
        {
            Instrument baseInst;
            lock (instCollection)
            {
                baseInst = instCollection.FindSymbol(strSymbol);
                if (baseInst == null)
                {
                    baseInst = new Instrument(strSymbol);
                    baseInst.getFundamental = isGetFund;
                    baseInst.SetCurrentWatch(fieldList);
                    instCollection.Update(baseInst);
                }
            }
            // baseInst is non-null here, because it was either found or just created under the
            // lock.
            GetSymbolRqst getSymbolRqst = new GetSymbolRqst(strSymbol.ToUpper(), baseInst.Id, isSendResponseToClient, null);
            SendDataToServer(getSymbolRqst);
            return 0;
        }
        //iquote
        public int GetSymbolRequest(RegisterQuoteSymbol quoteReq, String strSymbol, List<InstField> fieldList)
        {
            // Batched variant: after finding or creating the instrument, the lookup is queued
            // through QueueMultiFind with both a find and real-time data wanted, instead of being
            // sent on its own.
            Instrument baseInst;
            lock (instCollection)
            {
                baseInst = instCollection.FindSymbol(strSymbol);
                if (baseInst == null)
                {
                    baseInst = new Instrument(strSymbol);
                    baseInst.SetCurrentWatch(fieldList);
                    instCollection.Update(baseInst);
                }
            }
            // LookupSymbol is the name looked up. The batch goes out once it holds as many
            // instruments as quoteReq has symbols.
            QueueMultiFind(quoteReq, baseInst.LookupSymbol, baseInst, true, true);
            return 0;
        }

        /// <summary>
        /// Adds an instrument to a pending multi-find batch in multiFindMap or starts a new one. An
        /// existing batch absorbs the instrument only if its flags cover what is wanted. An unsent
        /// batch that holds the instrument with weaker flags gives it up, and its flags are OR-ed
        /// into the new request.
        /// </summary>
        private void QueueMultiFind(RegisterQuoteSymbol quoteReq, String symbol, Instrument baseInst, bool isFind, bool realTime)
        {
            try
            {
                if (isFind)
                {
                    // A new find resets the instrument to pending. Its inum mapping in
                    // instCollection moves to 0 and LookupInum is cleared until a type 1 reply
                    // supplies the server inum.
                    instCollection.SwitchInums(baseInst, 0);
                    baseInst.SetPending(symbol);
                    baseInst.LookupInum = 0;
                }

                // Fundamentals are always requested in batches built here.
                bool getFund = true;

                if (isFind)
                {
                    // The outstanding flags are set before batching and are cleared later by
                    // HandleFindMultipleResponse or ContractUpdate.
                    baseInst.FindInstRqstOutstanding = true;
                }
                if (realTime)
                {
                    baseInst.GetConRqstOutstanding = true;
                }

                bool added = false;
                // Keys are copied first because the loop may remove entries from multiFindMap; the
                // ContainsKey check below skips ids already removed.
                ICollection<int> keys = new List<int>(multiFindMap.Keys);
                foreach (int id in keys)
                {
                    if (!multiFindMap.ContainsKey(id))
                    {
                        continue;
                    }

                    MultiFindBatchElement entry = multiFindMap[id];
                    bool sameInstrument = entry.InstrumentSet.Contains(baseInst);
                    // A batch can serve this request only if every flag wanted here is also set on
                    // the batch. Example: a batch with IsFind true and RealTime false cannot take
                    // a request with realTime true.
                    bool canCoalesce = (entry.IsFind || !isFind) && (entry.RealTime || !realTime) && (entry.GetFund || !getFund);
                    // A sent batch takes no new members. If it already holds this instrument with
                    // sufficient flags, nothing more is queued.
                    if (entry.RequestSent)
                    {
                        if (sameInstrument && canCoalesce)
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (canCoalesce)
                        {
                            if (!sameInstrument)
                            {
                                entry.addInstrument(baseInst);
                                // A batch is sent when its size reaches the number of symbols in
                                // the quote request.
                                if (entry.InstrumentSet.Count == quoteReq.symbol.Count)
                                {
                                    sendMultiFind(id);
                                }
                            }
                            /* else, instrument is in the batch, nothing to do */

                            added = true;
                            break;
                        }
                        // An unsent batch holding this instrument with weaker flags loses it, and
                        // its flags are merged in so the new request asks for everything either
                        // one wanted. A batch left empty is dropped.
                        if (sameInstrument)
                        {
                            entry.InstrumentSet.Remove(baseInst);
                            isFind |= entry.IsFind;
                            realTime |= entry.RealTime;
                            getFund |= entry.GetFund;
                            if (entry.InstrumentSet.Count == 0)
                            {
                                multiFindMap.Remove(id);
                            }
                        }
                    }
                }

                // When no batch took the instrument, a new batch starts under the next ID.
                if (!added)
                {
                    // add a new entry
                    int id = nextMultiFindID;
                    nextMultiFindID++;
                    // Once the counter passes int.MaxValue it wraps negative and is reset to 1, so
                    // batch IDs stay positive.
                    if (nextMultiFindID < 0)
                    {
                        nextMultiFindID = 1;
                    }

                    MultiFindBatchElement entry = new MultiFindBatchElement(baseInst, isFind, realTime, getFund);
                    multiFindMap.Add(id, entry);
                    // A one-symbol quote request fills its batch at once and is sent immediately.
                    if (entry.InstrumentSet.Count == quoteReq.symbol.Count)
                    {
                        sendMultiFind(id);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the request for batch id at most once. A missing or already sent batch is
        /// ignored, and RequestSent is set first so QueueMultiFind stops adding to the batch.
        /// </summary>
        private void sendMultiFind(int id)
        {
            if (!multiFindMap.ContainsKey(id))
            {
                return;
            }
            MultiFindBatchElement entry = multiFindMap[id];
            if (entry.RequestSent)
            {
                return;
            }
            entry.RequestSent = true;

            bool realTime = entry.RealTime;
            // Bar data is never asked for in multi-find requests.
            bool barData = false;

            // Find batches name instruments by LookupSymbol. HandleFindMultipleResponse maps each
            // reply element back through InstrumentSet[Index], so the order of this list matters.
            if (entry.IsFind)
            {
                ICollection<String> slist = new List<String>();
                foreach (Instrument inst in entry.InstrumentSet)
                {
                    slist.Add(inst.LookupSymbol);
                }
                FindMultipleRqst fmRqst = FindMultipleRqst.symbolFactory(id, slist, realTime, barData, entry.GetFund);
                SendDataToServer(fmRqst);
            }
            else
            {
                // Non-find batches name their instruments by LookupInum instead.
                ICollection<int> inums = new List<int>();
                foreach (Instrument inst in entry.InstrumentSet)
                {
                    inums.Add(inst.LookupInum);
                }
                FindMultipleRqst fmRqst = FindMultipleRqst.inumFactory(id, inums, realTime, barData, entry.GetFund);
            }
        }
        //iquote
        #endregion

        #region RegisterSymbol
        public Int32 RegisterQuoteSymbol(RegisterQuoteSymbol quoteReq, bool isSendResponseToClient)
        {
            // Registers each symbol of a quote request: QMacro symbols through InitialQmacro,
            // others through InitialInstrument under the instCollection lock. isGetFund is passed
            // by value, so each symbol starts from false. Always returns 0.
            bool isGetFund = false;
            for (int symIdx = 0; symIdx < quoteReq.symbol.Count; symIdx++)
            {
                // A null symbol ends processing, so symbols after it in the request are not
                // registered.
                if (quoteReq.symbol[symIdx] == null) return 0;
                if (IsQMacroSymbol(quoteReq.symbol[symIdx]))
                {
                    InitialQmacro(quoteReq,quoteReq.symbol[symIdx], isSendResponseToClient, isGetFund);
                }
                else
                {
                    lock (instCollection)
                    {
                        // GetSymbolRequest, reached from here, takes the instCollection lock
                        // again; this is allowed because C# locks are reentrant on the same
                        // thread.
                        InitialInstrument(quoteReq,quoteReq.symbol[symIdx], isSendResponseToClient, isGetFund);
                    }//end lock
                } //End if else
            }
            return 0;
        } //End

        /// <summary>
        /// Only an unknown QMacro triggers a request. GetSymbolRequest sends it as a QMacrosRqst
        /// because the symbol passes IsQMacroSymbol again there.
        /// </summary>
        private void InitialQmacro(RegisterQuoteSymbol quoteReq,string symbol, bool isSendResponseToClient, bool isGetFund)
        {
            QMacro qmacro = _qMacroCollection.FindSymbol(symbol);
            if (qmacro == null)
            {
                GetSymbolRequest(symbol, isSendResponseToClient, isGetFund, null);
            }
        }

        /// <summary>
        /// Decodes the requested fields, then either looks up an unknown symbol or, for an existing
        /// instrument, refreshes its watch list and pushes data through GetMTAB. Without
        /// FieldPositionIDPair, every field in InstField.AllFields is watched.
        /// </summary>
        private void InitialInstrument(RegisterQuoteSymbol quoteReq, string symbol, bool isSendResponseToClient, bool isGetFund)
        {
            List<InstField> fieldList = new List<InstField>();
            Dictionary<char, char> tempFieldReq = new Dictionary<char, char>();
            if (quoteReq.FieldPositionIDPair != null)
            {
                string tempReq = quoteReq.FieldPositionIDPair.ToString();
                // The request string is split into key/value character pairs and decoded to
                // InstField values; isGetFund becomes true only if a fundamental field was asked
                // for.
                AddTempField(tempReq, ref tempFieldReq);
                isGetFund = ConvertAsciiToInstFieldList(ref fieldList, ref tempFieldReq);
            }

            Instrument baseInst = instCollection.FindSymbol(symbol);
            if (baseInst == null)
            {
                if (quoteReq.FieldPositionIDPair == null)
                {
                    foreach (InstField instF in InstField.AllFields)
                    {
                        fieldList.Add(instF);
                    }
                    // Watching all fields includes the fundamental ones, so fundamentals are
                    // requested for a new instrument.
                    isGetFund = true;
                    GetSymbolRequest(symbol, fieldList, isSendResponseToClient, isGetFund);
                }
                else
                {
                    GetSymbolRequest(symbol, fieldList, isSendResponseToClient, isGetFund);
                }
            }
            else
            {
                // An instrument marked unauthorized gets no watch change and no data.
                if (baseInst.unauthorizeSymbol)
                    return;
                if (quoteReq.FieldPositionIDPair == null)
                {
                    foreach (InstField instF in InstField.AllFields)
                    {
                        fieldList.Add(instF);
                    }
                    baseInst.SetCurrentWatch(fieldList);
                    // isGetFund is still false here, so GetMTAB requests the contract if InstData
                    // is missing and otherwise pushes the current values.
                    GetMTAB(ref baseInst, ref isGetFund);
                }
                else
                {
                    // Fundamentals are fetched here only when a fundamental field was asked for,
                    // none are held yet, and the instrument has a server inum and is not stale.
                    // isGetFund is then cleared so GetMTAB does not send a second GetFund.
                    if (fieldList != null && isGetFund && baseInst.FundData == null)
                    {
                        baseInst.SetCurrentWatch(fieldList);
                        baseInst.getFundamental = isGetFund;
                        if (baseInst.LookupInum != 0 && baseInst.State != InstState.STALE_DATA)
                        {
                            baseInst.getFundamental = isGetFund;
                            GetFund rqFund = new GetFund(baseInst.LookupInum, BTSearchType.Equal, true);
                            SendDataToServer(rqFund);
                            isGetFund = false;
                        }
                    }
                    else
                    {
                        baseInst.SetCurrentWatch(fieldList);
                    }

                    // A stale instrument is switched back to watching before data is pushed. Any
                    // instrument that is neither stale nor watching is left waiting and returns
                    // here.
                    if (baseInst.State == InstState.STALE_DATA)
                    {
                        baseInst.SetWatching();
                        GetMTAB(ref baseInst, ref isGetFund);
                    }
                    else if (baseInst.State == InstState.WATCHING)
                    {
                        GetMTAB(ref baseInst, ref isGetFund);
                    }
                    else return;
                } //End if else
            } //End if else
        }

        /// <summary>
        /// Chooses one action per call. It requests fundamentals when they are wanted and missing,
        /// else requests the contract when InstData is missing and fundamentals are not wanted.
        /// Otherwise it pushes a snapshot of every watched field through
        /// baseInst__eOnNotifyFieldChange.
        /// </summary>
        private void GetMTAB(ref Instrument inst, ref bool isGetFund)
        {
            if (inst.FundData == null & isGetFund)
            {
                inst.getFundamental = isGetFund;
                GetFund rqFund = new GetFund(inst.LookupInum, BTSearchType.Equal, true);
                SendDataToServer(rqFund);
            }
            else if (inst.InstData == null && !isGetFund)
            {
                GetContractRqst rqtContract = new GetContractRqst(inst.LookupInum, false, true, inst.Id, false, null);
                SendDataToServer(rqtContract);
            }
            else
            {
                // A fundamental field is skipped while FundData is null, and the array is sized
                // for all watched fields, so trailing slots stay null when any are skipped.
                // Example: three watched fields, one of them fundamental, with no FundData give
                // two updates and one null slot.
                InstField[] pendingFileds = inst.GetCurrentlyWatch();
                if (pendingFileds != null)
                {
                    if (pendingFileds.Length != 0)
                    {
                        InstFieldUpdate[] tempInstFieldUpdateSet = new InstFieldUpdate[pendingFileds.Length];
                        int i = 0;
                        foreach (InstField field in pendingFileds)
                        {
                            if (field.IsInstDataField)
                            {
                                BaseFieldUpdate update = inst.GetUpdateField(field);
                                tempInstFieldUpdateSet[i] = new InstFieldUpdate(field, update);
                                // i advances only when a slot is filled, which keeps the filled
                                // slots contiguous from index 0.
                                tempInstFieldUpdateSet[i++].Symbol = inst.Symbol;
                            }
                            else
                            {
                                if (inst.FundData == null)
                                    continue;
                                BaseFieldUpdate update = inst.GetUpdateField(field);
                                tempInstFieldUpdateSet[i] = new InstFieldUpdate(field, update);
                                tempInstFieldUpdateSet[i++].Symbol = inst.Symbol;
                            }
                        }
                        baseInst__eOnNotifyFieldChange(tempInstFieldUpdateSet);
                    } //End if
                } //End if
                pendingFileds = null;
            } // End if else
        }

        /// <summary>
        /// Turns character pairs into numeric field IDs. Each set bit of the value character's
        /// ISO-8859-1 byte, at position p counted from the least significant bit, yields ID p + 8 *
        /// (key byte - 1). Example: a key of code 2 and a value of code 5 (bits 0 and 2) give IDs 8
        /// and 10.
        /// </summary>
        internal void ConvertAsciiToID(ref List<int> fieldIdList, ref Dictionary<char, char> tempFieldReq)
        {
            foreach (KeyValuePair<char, char> item in tempFieldReq)
            {
                byte[] kvar = Encoding.ASCII.GetBytes(item.Key.ToString());
                BitArray kvarBitArray = new BitArray(kvar);
                string kvarBin = "";

                for (int i = 0; i < 8; i++)
                {
                    // BitArray index 0 is the least significant bit, so reading index 7 - i builds
                    // the binary string from the most significant bit and the parse below returns
                    // the key's byte value.
                    if (kvarBitArray[7 - i] == true)
                    { kvarBin = kvarBin + "1"; }
                    else
                    { kvarBin = kvarBin + "0"; }
                }
                int kvarBin2dec = Convert.ToInt32(kvarBin, 2);

                Encoding enc = Encoding.GetEncoding("ISO-8859-1");
                byte[] arr = enc.GetBytes(item.Value.ToString());
                BitArray bitPos = new BitArray(arr);
                int fieldPos = 0;
                // Bits are visited from the least significant, so fieldPos is the bit number 0 to
                // 7 within the byte.
                foreach (var it in bitPos)
                {
                    if (it.ToString().Equals("True"))
                    {
                        int fieldId = fieldPos + (8 * (kvarBin2dec - 1));
                        fieldIdList.Add(fieldId);
                    }
                    fieldPos++;
                }
            }
        }

        /// <summary>
        /// Same decoding as ConvertAsciiToID, but each ID is mapped through InstField.FieldDic and
        /// IDs with no entry are dropped. Fields are appended to fieldList, and the result is true
        /// when at least one added field is fundamental.
        /// </summary>
        internal bool ConvertAsciiToInstFieldList(ref List<InstField> fieldList, ref Dictionary<char, char> tempFieldReq)
        {
            bool needGetFund = false;
            foreach (KeyValuePair<char, char> item in tempFieldReq)
            {
                byte[] kvar = Encoding.ASCII.GetBytes(item.Key.ToString());
                BitArray kvarBitArray = new BitArray(kvar);
                string kvarBin = "";

                for (int i = 0; i < 8; i++)
                {
                    if (kvarBitArray[7 - i] == true)
                    { kvarBin = kvarBin + "1"; }
                    else
                    { kvarBin = kvarBin + "0"; }
                }
                int kvarBin2dec = Convert.ToInt32(kvarBin, 2);

                Encoding enc = Encoding.GetEncoding("ISO-8859-1");
                byte[] arr = enc.GetBytes(item.Value.ToString());
                BitArray bitPos = new BitArray(arr);
                int fieldPos = 0;
                foreach (var it in bitPos)
                {
                    if (it.ToString().Equals("True"))
                    {
                        int fieldId = fieldPos + (8 * (kvarBin2dec - 1));
                        if (InstField.FieldDic.ContainsKey(fieldId))
                        {
                            fieldList.Add(InstField.FieldDic[fieldId]);
                            if (InstField.FieldDic[fieldId].IsFundamentalField)
                                needGetFund = true;
                        }
                    }
                    fieldPos++;
                }
            }
            if (needGetFund)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Splits the string into consecutive character pairs, first as key and second as value:
        /// "ABCD" gives A to B and C to D. An odd last character is ignored by the integer
        /// division, and a repeated key makes Dictionary.Add throw ArgumentException.
        /// </summary>
        internal void AddTempField(string strFieldRqst, ref Dictionary<char, char> tempFieldReq)
        {
            int x = 0;
            for (int i = 0; i < strFieldRqst.Length / 2; i++)
            {
                tempFieldReq.Add(strFieldRqst[x], strFieldRqst[x + 1]);
                x += 2;
            }
        }

        #endregion

        #region UnRegisterSymbol(RegisterQuoteSymbol)
        /// <summary>
        /// Unregisters each symbol by recording it in the bounded stale list. A watching instrument
        /// loses either the listed fields or, when no field pair is given, its whole watch list, in
        /// which case it is also marked stale. Server updates are stopped only for a symbol pushed
        /// out of the stale list. Always returns 0.
        /// </summary>
        public Int32 UnRegisterSymbol(UnRegisterSymbol unRegisReq)
        {
            int[] inums = new int[unRegisReq.Symbol.Count];
            for (int symIdx = 0; symIdx < unRegisReq.Symbol.Count; symIdx++)
            {
                if (unRegisReq.Symbol[symIdx] == null) return 0;
                List<InstField> fieldList = new List<InstField>();
                Dictionary<char, char> tempFieldReq = new Dictionary<char, char>();
                // The lock order here, instCollection then _symbolStaleColletion, matches
                // GetSymbolCollection; keeping one order stops the two methods from deadlocking
                // each other.
                lock (instCollection)
                {
                    lock (_symbolStaleColletion)
                    {
                        // When the list holds _numberOfSymbolStale or more symbols, its oldest
                        // entry is evicted first. Example: with a limit of 3 and list A, B, C,
                        // unregistering D stops updates for A and leaves B, C, D.
                        if (_symbolStaleColletion.Count > _numberOfSymbolStale - 1)
                        {
                            // If the oldest entry is the symbol being unregistered, it is simply
                            // removed and appended again below, with no stop request.
                            if (_symbolStaleColletion[0] == unRegisReq.Symbol[symIdx])
                            {
                                _symbolStaleColletion.RemoveAt(0);
                            }
                            else
                            {
                                string strSymbol = _symbolStaleColletion[0];
                                Instrument staleInst = instCollection.FindSymbol(strSymbol);
                                if (staleInst != null)
                                {
                                    _symbolStaleColletion.RemoveAt(0);
                                    int[] iNums = new int[1];
                                    // Updates are stopped by the instrument's ServerInum from
                                    // InstData, in a one-element request.
                                    iNums[0] = staleInst.InstData.ServerInum;
                                    StopUpdatesRqst rqstStop = new StopUpdatesRqst(iNums);
                                    SendDataToServer(rqstStop);
                                }
                            }
                        }
                        // Appending keeps the list ordered oldest first; a symbol already present
                        // keeps its old position.
                        if (!_symbolStaleColletion.Contains(unRegisReq.Symbol[symIdx]))
                            _symbolStaleColletion.Add(unRegisReq.Symbol[symIdx]);

                        Instrument disconnectedInst = instCollection.FindSymbol(unRegisReq.Symbol[symIdx]);
                        // Only a watching instrument is changed. Pending, stale or unknown symbols
                        // are just recorded in the stale list.
                        if (disconnectedInst != null && disconnectedInst.State == InstState.WATCHING)
                        {
                            inums[symIdx] = disconnectedInst.LookupInum;
                            if (unRegisReq.FieldPositionIDPair != null)
                            {
                                string tempUnReq = unRegisReq.FieldPositionIDPair.ToString();
                                AddTempField(tempUnReq, ref tempFieldReq);
                                // Only the decoded fields are removed from the watch list, and the
                                // instrument stays watching.
                                ConvertAsciiToInstFieldList(ref fieldList, ref tempFieldReq);
                                disconnectedInst.RemoveCurrentWatch(fieldList);
                            }
                            else
                            {
                                disconnectedInst.ClearCurrentWatch();
                                disconnectedInst.SetStaleData("Stale");
                            }
                        }
                    }//end lock
                }//end lock
            } //end for
            return 0;
        } //End
        #endregion

        #region ClearAllRegisterSymbol
        /// <summary>
        /// Drops every instrument from instCollection and sends one StopUpdatesRqst covering them.
        /// With no instruments, nothing is sent. Always returns 0.
        /// </summary>
        public int ClearAllRegisterSymbol(ClearAllRegisterQuoteSymbol clearRegisReq)
        {
            List<Instrument> instList;
            lock (instCollection)
            {
                instList = instCollection.GetAllInsts();
                if (instList.Count == 0)
                {
                    return 0;
                }
                // The list is copied out and the collection cleared under the lock; the stop
                // request is built after the lock is released.
                instCollection.ClearSymbol();
            }
            int[] iNums = new int[instList.Count];
            for (int i = 0; i < instList.Count; i++)
            {
                // Only watching or stale instruments contribute their LookupInum; every other slot
                // keeps the default 0.
                if (instList[i].State == InstState.WATCHING || instList[i].State == InstState.STALE_DATA)
                {
                    iNums[i] = instList[i].LookupInum;
                }
            }
            StopUpdatesRqst rqstStop = new StopUpdatesRqst(iNums);
            SendDataToServer(rqstStop);
            return 0;
        } //End
        #endregion

        #region GetWatch
        /// <summary>
        /// Gets currently watched symbols and their states.
        /// </summary>
        public Dictionary<String, StateAndLastTimeSymbol> GetSymbolCollection()
        {
            // Watching instruments are reported with their watched field names, and stale ones
            // only if still in the stale list, without field names. Entries are keyed by
            // LookupSymbol, so two instruments sharing one would make Dictionary.Add throw.
            lock (instCollection)
            {
                List<Instrument> instList = instCollection.GetAllInsts();
                Dictionary<String, StateAndLastTimeSymbol> returnSymList = new Dictionary<string, StateAndLastTimeSymbol>();
                foreach (Instrument inst in instList)
                {
                    lock (_symbolStaleColletion)
                    {
                        StateAndLastTimeSymbol tempSymbol;
                        if (inst.State == InstState.WATCHING)
                        {
                            tempSymbol = new StateAndLastTimeSymbol();
                            tempSymbol.State = "WATCHING";
                            // Last access time uses dd/MM/yyyy HH:mm:ss with _enUS, unlike the
                            // yyyy-MM-dd layout of the bar rows.
                            tempSymbol.LastTime = inst.LastAccessTime.ToString("dd/MM/yyyy HH:mm:ss", _enUS);
                            tempSymbol.WatchFieldNames = GetMapName(inst.GetCurrentlyWatch());
                            returnSymList.Add(inst.LookupSymbol, tempSymbol);
                        }
                        else if (inst.State == InstState.STALE_DATA)
                        {
                            if (_symbolStaleColletion.Contains(inst.LookupSymbol))
                            {
                                tempSymbol = new StateAndLastTimeSymbol();
                                tempSymbol.State = "STALE";
                                tempSymbol.LastTime = inst.LastAccessTime.ToString("dd/MM/yyyy HH:mm:ss", _enUS);
                                returnSymList.Add(inst.LookupSymbol, tempSymbol);
                            }
                        }
                    }//end lock
                }
                return returnSymList;
            }

        }

        /// <summary>
        /// Returns the MappingName of each field in the given order; a null array gives an empty
        /// result.
        /// </summary>
        public string[] GetMapName(InstField[] watchField)
        {
            List<string> tempMapName = new List<string>();
            if (watchField != null)
            {
                foreach (InstField field in watchField)
                {
                    tempMapName.Add(field.MappingName);
                }
            }
            return tempMapName.ToArray();
        }

        #endregion

        #region HandleGetFundResponse
        /// <summary>
        /// Applies a standalone fundamentals reply. The data is wrapped as LegacyFundamentalData
        /// and matched to an instrument by server inum. Replies for an instrument no longer in
        /// instCollection are ignored, and failures are only logged.
        /// </summary>
        internal void HandleGetFundResponse(GetFundResp resp)
        {
            GetFund rqst = (GetFund)resp.Rqst;
            if (resp.wasSuccessful())
            {
                FundamentalData newData = new LegacyFundamentalData(resp.Data);
                LogDebug("Get Fund Response for client [{0}] ..., fund data [{1}]",m_strLoginName,newData);
                Instrument inst = instCollection.FindServerInum(newData.Inum);
                if (inst == null)
                {
                    return;
                }
                FundamentalUpdate(newData, inst,"response");
            }
            else
            {
                LogError("unsuccessful fund response");
            }
        }
        #endregion

        /// <summary>
        /// Marks the instrument stale with a null message; resp is not read, so callers pass null.
        /// </summary>
        void HandleBadGetConResponse(BaseServerSynchResp resp, Instrument baseInst)
        {
            baseInst.SetStaleData(null);
        }

        #region HandleFindMultipleResponse
        /// <summary>
        /// Processes one element of a multi-find reply. Returns true when the batch is finished or
        /// unknown, meaning no more elements are expected for it, and false while more are still to
        /// come.
        /// </summary>
        internal bool HandleFindMultipleResponse(FindMultipleResp findMultipleResp)
        {
            FindMultipleRqst rqst = (FindMultipleRqst)findMultipleResp.Rqst;
            // Since we cancel batches when we're cancelling a quote, there is the potential
            // for a valid response in flight with no corresponding request entry.
            if (!multiFindMap.ContainsKey(rqst.FindID))
            {
                return true;
            }
            // A failure for the whole batch clears both outstanding flags on every member, marks
            // each one stale and drops the batch.
            if (!findMultipleResp.wasSuccessful())
            {
                string error = findMultipleResp.errorString();
                foreach (Instrument failedInst in multiFindMap[rqst.FindID].InstrumentSet)
                {
                    if (failedInst == null)
                    {
                        continue;
                    }
                    failedInst.FindInstRqstOutstanding = false;
                    failedInst.GetConRqstOutstanding = false;
                    HandleBadGetConResponse(null, failedInst);
                }
                multiFindMap.Remove(rqst.FindID);
                return true;
            }

            MultiFindBatchElement entry = multiFindMap[rqst.FindID];
            // Index picks the member this element describes, in the order the batch's
            // InstrumentSet holds them.
            Instrument baseInst = entry.InstrumentSet[findMultipleResp.Index];
            if (baseInst == null)
            {
                multiFindMap.Remove(rqst.FindID);
                return true;
            }

            // A failure for just this member marks it stale, and the batch continues.
            if (!findMultipleResp.wasLocalSuccessful())
            {
                HandleBadGetConResponse(null, baseInst);
            }
            else
            {
                switch (findMultipleResp.Type)
                {
                    // Type 1 means the symbol was found: the instrument is re-keyed from its
                    // pending inum to the server inum and marked found.
                    case 1:
                        {
                            baseInst.FindInstRqstOutstanding = false;
                            instCollection.SwitchInums(baseInst, findMultipleResp.Inum);
                            baseInst.SetFound(findMultipleResp.Inum);
                            LogDebug("GetSymbolResp = [{0}] for client [{1}]",baseInst.LookupSymbol,m_strLoginName);
                            break;
                        }//end of GetSymbol
                    // Type 2 carries contract data, which ContractUpdate applies.
                    case 2:
                        {
                            LogDebug("GetConResp  = [{0}] for client [{1}]",baseInst.LookupSymbol,m_strLoginName);
                            ContractUpdate(baseInst, findMultipleResp);
                            break;
                        }//end of GetCon
                    // Type 3 carries fundamentals, applied the same way as in
                    // HandleGetFundResponse. Any other type is ignored.
                    case 3:
                        {
                            LogDebug("GetFundResp  = [{0}] for client [{1}]", baseInst.LookupSymbol, m_strLoginName);
                            FundamentalData newData = new LegacyFundamentalData(findMultipleResp.getFundData());
                            this.FundamentalUpdate(newData, baseInst, "response");
                            break;
                        }//end of  GetFunc
                }
            }//end of if !not.Was

            // The last element closes the batch; later replies with this FindID hit the unknown-ID
            // check above.
            if (findMultipleResp.IsLast)
            {
                multiFindMap.Remove(rqst.FindID);
                return true;
            }
            return false;
        }//end method
        #endregion

        #region ContractUpdate
        /// <summary>
        /// Applies contract data from a multi-find reply. It clears the outstanding contract flag,
        /// removes fixed field IDs from the watch list by instrument type, subscribes the
        /// field-change handler, stores the data and sends the client a JSON GetSymbolResponse.
        /// </summary>
        private void ContractUpdate(Instrument baseInst, FindMultipleResp findMultipleResp)
        {
            baseInst.GetConRqstOutstanding = false;
            InstrumentData data = findMultipleResp.BuildInstrument();

                List<InstField> fieldList = new List<InstField>();
                // Futures drop FieldDic IDs 11, 18, 106 and 113 from the watch list, stocks drop
                // IDs 1 to 4, and other types keep theirs. Both lists are filled only when
                // FieldDic has entries.
                if (data.InstType == InstrumentType.FUTURE)
                {
                    if (fieldList.Count == 0 && InstField.FieldDic.Count != 0)
                    {
                        fieldList.Add(InstField.FieldDic[11]);
                        fieldList.Add(InstField.FieldDic[18]);
                        fieldList.Add(InstField.FieldDic[106]);
                        fieldList.Add(InstField.FieldDic[113]);
                    }
                    baseInst.RemoveCurrentWatch(fieldList);
                }
                else if (data.InstType == InstrumentType.STOCK)
                {
                    List<InstField> fieldList2 = new List<InstField>();
                    if (fieldList2.Count == 0 && InstField.FieldDic.Count != 0)
                    {
                        fieldList2.Add(InstField.FieldDic[1]);
                        fieldList2.Add(InstField.FieldDic[2]);
                        fieldList2.Add(InstField.FieldDic[3]);
                        fieldList2.Add(InstField.FieldDic[4]);
                    }
                    baseInst.RemoveCurrentWatch(fieldList2);
                }

                // The handler is attached before SetInstrumentData, so any field change raised
                // while the data is stored reaches it.
                baseInst._eOnNotifyFieldChange +=new BaseInst.OnFieldChanged(baseInst__eOnNotifyFieldChange);
                baseInst.SetInstrumentData(data);

                //Gen to Json return
                GetSymbolResponse getSymbolResponseObj = new GetSymbolResponse();
                getSymbolResponseObj.ErrorCode = 0;
                getSymbolResponseObj.LookupSymbol = baseInst.LookupSymbol;
                // Unlike the cached reply in GetSymbolRequest, Symbols carries InstData.Symbol and
                // no RequestID is set.
                getSymbolResponseObj.Symbols.Add(baseInst.InstData.Symbol);
                getSymbolResponseObj.ErrorMessage = "Instrument is valid.";
                SendDataJsonToNative(this.ClientSession, getSymbolResponseObj);
        }//end method
        #endregion

    }
}
