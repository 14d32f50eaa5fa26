/*
 * Bridges quote subscriptions between the hub and the instrument layer. Client requests arrive
 * through the internal watch methods, which turn field ids into field objects, record them per
 * symbol, queue a symbol batch and call ProcessSymbols. Instrument and ranking events come back
 * through the overridden handlers, which convert changed values to strings keyed by field id and
 * send them through the hub. The per-symbol field maps, the symbol queue and the pending symbols
 * are shared base-class state that these methods keep in step, and the end methods clear them
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelreVel.Quotes;
using SelreVel.Core.API.Instruments;

namespace ELNODOR.QuoteAdapter
{
    public class AMQuoteManager : QuotePage
    {
        /// <summary>
        /// Receives every response; it is checked for null before each send.
        /// </summary>
        AMQuoteHub _quoteHub;
        /// <summary>
        /// Handles the extension-symbol calls: field filtering before watching, symbol mapping for
        /// responses, and subscribe, unsubscribe and remove as symbols come and go.
        /// </summary>
        AMExtSymbolController _extensionController;
        // Set to 1 each time symbols are queued for watching.
        int AddValues;

        /// <summary>
        /// The base page is built from the hub client's core object, so quoteHub must not be null.
        /// </summary>
        public AMQuoteManager(AMQuoteHub quoteHub):base(quoteHub.Client.CoreMain)
        {
            _quoteHub = quoteHub;
            _extensionController = new AMExtSymbolController(this);
        }

        /// <summary>
        /// Turns one field update into the string sent to the client, choosing first by the
        /// update's runtime type and only then by field id; a time field that is a gap keeps the
        /// default "Gap".
        /// </summary>
        private string ConvertAMFieldValue(InstFieldUpdate update)
        {
            string returnString = "Gap";
            // Callers pass only updates whose field is an InstField, as this cast requires.
            InstField instField = (InstField)update.InstrumentField;
            

            if (update.FieldUpdate is SelreVel.Core.API.Price.TimeField)
            {
                SelreVel.Core.API.Price.TimeField timeField = update.FieldUpdate as SelreVel.Core.API.Price.TimeField;
                
                // Reason: Time format is different depend on Client MachineLocale, so wemake dev format is matched both AG & TQWeb
                System.Globalization.CultureInfo devCulture =  new System.Globalization.CultureInfo("en-US"); 

                // A non-gap value is written as day/month/year and 24-hour time under the en-US
                // culture, then prefixed with "t" for a date field or "f" otherwise.
                if (!timeField.IsGap)
                {
                    returnString = timeField.TimeValue.ToString("dd/MM/yyyy HH:mm:ss", devCulture);


                    if (timeField.IsDateField)
                    {
                        returnString = "t" + returnString;
                    }
                    else
                    {
                        returnString = "f" + returnString;
                    }
                }
            }
            else if (update.FieldUpdate is SelreVel.Core.API.Price.AspenPrice)
            {
                returnString = update.FieldUpdate.ToString();
                //Don't know it's bug or what but some value is coming as N/A and passing to client browser so added condition to filter this scenario
                if (returnString == "N/A")
                {
                    returnString = "0.0";
                }
            }
            else if (update.FieldUpdate is SelreVel.Core.API.Price.AspenScale)
            {
                // The scale enum is sent as its integer value rather than its name.
                returnString = ((int)((SelreVel.Core.API.Price.AspenScale)update.FieldUpdate).Scale).ToString();
            }
            else if ((instField.Id == 420) || (instField.Id == 490))
            {
                // For field ids 420 and 490 the update is read as an integer of trade flags,
                // decoded against the connected server's build id and number, and sent as the
                // flags' short names joined by commas; an empty flag array gives an empty string.
                SelreVel.Core.API.Price.IntField tradeValue = update.FieldUpdate as SelreVel.Core.API.Price.IntField;
                SelreVel.Core.API.ServerConnection.ServerVersionInfo serverInfo = this.coreMain.ConInfo.ConnectedServerVersion;
                SelreVel.Core.API.Util.InstEnums.TradeFlags[] tradeArray = SelreVel.Core.API.Util.InstEnumsExtension.ToTradeFlags((ushort)tradeValue.IntValue, serverInfo.BuildID, serverInfo.BuildNumber);
                returnString = string.Join(",", Array.ConvertAll<SelreVel.Core.API.Util.InstEnums.TradeFlags, string>(tradeArray, f => SelreVel.Core.API.Util.InstEnumsExtension.ToShortString(f))); 
            }
            else
            {
                // Any other type is sent as its own ToString text.
                returnString = update.FieldUpdate.ToString();
            }
            return returnString;
        }

        /// <summary>
        /// Pushes the current values of the given fields for one symbol in a single response. When
        /// the base symbol collection holds this text, its instrument is used instead of the passed
        /// one; nothing is sent if that instrument has no data, has an unknown type, yields no
        /// field values or has no lookup symbol.
        /// </summary>
        protected override void NotifyAllWatchedFieldsInMTABAndFund(SelreVel.Quotes.Symbol symInst, SelreVel.Core.API.Instruments.IQuoteField[] instFields)
        {
            IInstrument baseInst = symInst.Instrument;
            if (symbols.Contains(symInst.Text))
                baseInst = symbols[symInst.Text].Instrument;

            //Don't handle if symInst is base symbol or baseInst is null
            if (baseInst == null || baseInst.InstData == null || baseInst.InstData.InstType == InstrumentType.UNKNOWN)
                return;

            Dictionary<int, string> updatedFields = new Dictionary<int, string>();
            // A null result from the handler means nothing is available to send.
            InstFieldUpdate[] updates = instHandler.GetRequiredFieldUpdate(baseInst, instFields);
            if (updates == null)
                return;

            foreach (InstFieldUpdate update in updates)
            {
                // Only InstField updates are kept; a field id repeated in the updates would make
                // Dictionary.Add throw.
                if ((update != null) && (update.InstrumentField is InstField))
                {
                    InstField instField = (InstField)update.InstrumentField;
                    string convertValue = ConvertAMFieldValue(update);
                    updatedFields.Add(instField.Id, convertValue); 
                }
            }
            if (updatedFields.Count > 0)
            {
                AspenQuoteDataResponse resp = new AspenQuoteDataResponse();
                // GetActualSymbol returns null when there is no lookup symbol, and a null symbol
                // suppresses the send.
                resp.Symbol = GetActualSymbol(baseInst);
                resp.UpdatedFieldValuePairs = updatedFields;

                if (_quoteHub != null && resp.Symbol != null)
                {
                    _quoteHub.SendDataResponseToClient(resp);
                    resp.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs the single-symbol push for each symbol in a collection.
        /// </summary>
        private void NotifyAllWatchedFieldsInMTABAndFund(SymbolCollection newSymbols, IQuoteField[] instFields)
        {
            foreach (Symbol symInst in newSymbols)
            {
                NotifyAllWatchedFieldsInMTABAndFund(symInst, instFields);
            }
        }

        /// <summary>
        /// Convert symbol and fields to Queue for progress
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="instFields"></param>
        private void AddSymbolFieldsToWatchedList(String symbol, List<IQuoteField> instFields, bool isAddField)
        {
            // A new symbol stores the caller's list itself, so later adds or removals change that
            // list. Replace mode clears the old list and swaps in the new one, while add mode
            // appends only fields not already present: stored [A,B] plus added [B,C] gives
            // [A,B,C].
            if (!instFiedsOfSymbol.ContainsKey(symbol))
            {
                instFiedsOfSymbol.Add(symbol, instFields);
            }
            else
            {
                if (!isAddField)
                {
                    instFiedsOfSymbol[symbol].Clear();
                    instFiedsOfSymbol[symbol] = instFields;
                }
                else
                {
                    foreach (InstField instField in instFields)
                    {
                        if (!instFiedsOfSymbol[symbol].Contains(instField))
                        {
                            instFiedsOfSymbol[symbol].Add(instField);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the snapshot fields per symbol keyed by field id, with the same replace-or-merge
        /// rules as the watched list; ids must be distinct within one call because Dictionary.Add
        /// throws on a repeated key.
        /// </summary>
        private void AddSymbolFieldsToSnapshotList(String symbol, List<IQuoteField> instFields, bool isAddField)
        {
            if (!snapshotInstFieldsOfSymbol.ContainsKey(symbol))
            {
                Dictionary<int, IQuoteField> fields = new Dictionary<int, IQuoteField>();
                foreach (InstField field in instFields)
                    fields.Add(field.Id, field);
                snapshotInstFieldsOfSymbol.Add(symbol, fields);
            }
            else
            {
                if (!isAddField)
                {
                    Dictionary<int, IQuoteField> fields = new Dictionary<int, IQuoteField>();
                    foreach (InstField field in instFields)
                        fields.Add(field.Id, field);
                    snapshotInstFieldsOfSymbol[symbol].Clear();
                    snapshotInstFieldsOfSymbol[symbol] = fields;
                }
                else
                {
                    foreach (InstField instField in instFields)
                    {
                        if (!snapshotInstFieldsOfSymbol[symbol].ContainsKey(instField.Id))
                        {
                            snapshotInstFieldsOfSymbol[symbol].Add(instField.Id, instField);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unknown field ids are dropped. A null list defaults to the symbol and description
        /// fields, while an empty list yields no fields.
        /// </summary>
        private List<IQuoteField> ConvertToInstFields(IList<int> watchedFields)
        {
            List<IQuoteField> instFields = new List<IQuoteField>();
            if (watchedFields != null)
            {
                foreach (int fieldId in watchedFields)
                {
                    InstField tempField = InstField.GetInstField(fieldId);
                    if (tempField != null)
                    {
                        instFields.Add(tempField);
                    }
                }
            }
            else
            {
                instFields.Add(InstField.SYMBOL);
                instFields.Add(InstField.INST_DESCRIPTION);
            }

            return instFields;
        }
      
        /// <summary>
        /// This method is used to contol all adding new symbols and modifying watching fields
        /// This method will be called to:
        ///     Add new symbols and its watching fields (everytime a client sends new task)
        ///     Modify watching fields
        /// </summary>
        /// <param name="watchedSymbols"></param>
        /// <param name="watchedFields"></param>
        private void StartWatchingSymbols(IList<String> watchedSymbols, IList<int> watchedFields, bool isAddSymbol, bool isAddField, bool isSnapshot, bool isFlexRealTime)
        {
            // A null symbol list is ignored.
            if (watchedSymbols == null)
                return;

            // The add, snapshot and flex real-time flags travel with the batch to ProcessSymbols.
            SymbolCollection newSymbols = new SymbolCollection();
            newSymbols.IsAdditive = isAddSymbol;
            newSymbols.IsSnapshot = isSnapshot;
            newSymbols.IsFlexRealTime = isFlexRealTime;

            foreach (string symbol in watchedSymbols)
            {
                // Converted once per symbol so each symbol owns its own list. The watched map
                // stores these lists and later edits them, so sharing one list would let a field
                // change on one symbol reach the others.
                List<IQuoteField> currentInstFields = ConvertToInstFields(watchedFields);

                // A symbol repeated in the request joins the batch once, but its fields are
                // recorded again.
                if (!newSymbols.Contains(symbol))
                {
                    newSymbols.Add(new Symbol(symbol, this.instHandler));
                }
                AddSymbolFieldsToWatchedList(symbol, currentInstFields, isAddField);

                // Snapshot fields are recorded only for snapshot requests.
                if(isSnapshot)
                    AddSymbolFieldsToSnapshotList(symbol, currentInstFields, isAddField);
            }
            // In replace mode, queued batches and pending symbols are dropped so only this batch
            // remains queued.
            if (!isAddSymbol)
            {             
                this.symbolQueue.Clear();
                this.pendingSymbols = null;
            }
            this.symbolQueue.Enqueue(newSymbols);
            //"AddValues" Making only sent 1
            AddValues = 1;
            // After processing, current values for every batch symbol with recorded fields are
            // pushed, so values already held are sent without waiting for a change.
            ProcessSymbols();
            foreach (Symbol symInst in newSymbols)
            {
                if (instFiedsOfSymbol.ContainsKey(symInst.Text))
                {
                    List<IQuoteField> fields = instFiedsOfSymbol[symInst.Text];
                    NotifyAllWatchedFieldsInMTABAndFund(symInst, fields.ToArray());
                }
            }
        }

        /// <summary>
        /// Replace mode: the request's symbols replace what is queued, and the fields of an already
        /// watched symbol are replaced. The extension controller may swap the field list through
        /// ref before it is used.
        /// </summary>
        internal void StartWatchingSymbols(IList<String> symbols, IList<int> fields, bool isSnapshot, bool isFlexRealTime)
        {
            _extensionController.FilterExtensionFields(symbols, ref fields);
            StartWatchingSymbols(symbols, fields, false, false, isSnapshot, isFlexRealTime);
        }

        /// <summary>
        /// Add mode: symbols join the current set and fields merge into the existing lists.
        /// </summary>
        internal void AddWatchingSymbols(IList<String> symbols, IList<int> fields, bool isSnapshot, bool isFlexRealTime)
        {
            _extensionController.FilterExtensionFields(symbols, ref fields);
            StartWatchingSymbols(symbols, fields, true, true, isSnapshot, isFlexRealTime);
        }

        /// <summary>
        /// Adds symbols, each with its own field list, always in add mode. It skips the extension
        /// field filter and the snapshot list and does not clear the queue, then pushes current
        /// values the same way StartWatchingSymbols does.
        /// </summary>
        internal void AddWatchingSymbolsWithDifferentFields(IDictionary<string, IList<int>> symbolFields)
        {
            SymbolCollection newSymbols = new SymbolCollection();
            newSymbols.IsAdditive = true;
            foreach (String symbol in symbolFields.Keys)
            {
                if (!newSymbols.Contains(symbol))
                {
                    newSymbols.Add(new Symbol(symbol, this.instHandler));
                }
                List<IQuoteField> currentInstFields = ConvertToInstFields(symbolFields[symbol]);
                AddSymbolFieldsToWatchedList(symbol, currentInstFields, true);
            }
            this.symbolQueue.Enqueue(newSymbols);
            //"AddValues" Making only sent 1
            AddValues = 1;
            ProcessSymbols();
            foreach (Symbol symInst in newSymbols)
            {
                if (instFiedsOfSymbol.ContainsKey(symInst.Text))
                {
                    List<IQuoteField> fields = instFiedsOfSymbol[symInst.Text];
                    NotifyAllWatchedFieldsInMTABAndFund(symInst, fields.ToArray());
                }
            }
        }

        /// <summary>
        /// A null or empty field list drops the symbol's whole snapshot entry; otherwise only the
        /// listed ids are removed, and ids not present are ignored. With isNotifyLastValue, each
        /// symbol that is still watched and still in the base collection gets a push of its current
        /// watched values.
        /// </summary>
        public void EndSnapshotSymbols(IList<String> removeSymbols, IList<int> removeFields, bool isNotifyLastValue)
        {
            foreach (string symbol in removeSymbols)
            {
                if (snapshotInstFieldsOfSymbol.ContainsKey(symbol))
                {
                    if (removeFields == null || removeFields.Count == 0)
                    {
                        snapshotInstFieldsOfSymbol[symbol].Clear();
                        snapshotInstFieldsOfSymbol.Remove(symbol);
                    }
                    else
                    {
                        foreach (int fieldId in removeFields)
                        {
                            if (snapshotInstFieldsOfSymbol[symbol].ContainsKey(fieldId))
                            {
                                snapshotInstFieldsOfSymbol[symbol].Remove(fieldId);
                            }
                        }
                    }
                }
            }
            if (isNotifyLastValue)
            {
                foreach (string symbol in removeSymbols)
                {
                    if (instFiedsOfSymbol.ContainsKey(symbol) && symbols.Contains(symbol))
                    {
                        List<IQuoteField> fields = instFiedsOfSymbol[symbol];
                        // A symbol that is in the field map but not in the base symbol
                        // collection is skipped.
                        NotifyAllWatchedFieldsInMTABAndFund(symbols[symbol], fields.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Snapshot entries are removed first, without a push. A null or empty field list removes
        /// each named symbol entirely: its fields, its base symbol and its extension subscription.
        /// </summary>
        public void EndWatchingSymbols(IList<String> removeSymbols, IList<int> removeFields)
        {
            EndSnapshotSymbols(removeSymbols, removeFields, false);

            if (removeFields == null || removeFields.Count == 0)
            {
                foreach (String symbol in removeSymbols)
                {
                    if (instFiedsOfSymbol.ContainsKey(symbol))
                    {
                        instFiedsOfSymbol[symbol].Clear();
                        instFiedsOfSymbol.Remove(symbol);
                    }
                    base.RemoveSymbol(symbol);
                    _extensionController.UnsubscribeExtension(symbol);
                }
            }
            else
            {
                // With a field list, the listed fields are removed from every watched symbol, not
                // only the named ones. Every watched symbol that has a list is then re-sent as one
                // replacing batch, after the queue and pending symbols are cleared.
                if (instFiedsOfSymbol.Count > 0)
                {
                    SymbolCollection newSymbols = new SymbolCollection();
                    newSymbols.IsAdditive = false;
                    foreach (String symbol in instFiedsOfSymbol.Keys)
                    {
                        if (instFiedsOfSymbol[symbol] != null)
                        {
                            foreach (int fieldId in removeFields)
                            {
                                // Ids that resolve to no field are skipped.
                                InstField removeField = InstField.GetInstField(fieldId);
                                if (removeField != null)
                                {
                                    instFiedsOfSymbol[symbol].Remove(removeField);
                                }
                            }
                            if (instFiedsOfSymbol[symbol].Count >= 0)
                            {
                                newSymbols.Add(new Symbol(symbol, instHandler));
                            }
                        }
                    }
                    
                    this.symbolQueue.Clear();
                    this.pendingSymbols = null;
                    this.symbolQueue.Enqueue(newSymbols);
                    ProcessSymbols();
                }
            }
        }

        /// <summary>
        /// Clears every field list, removes each symbol's extension, and empties both maps, the
        /// queue and the pending symbols before removing all base symbols.
        /// </summary>
        public void EndWatchingSymbols()
        {
            foreach (string symbol in instFiedsOfSymbol.Keys)
            {
                instFiedsOfSymbol[symbol].Clear();
                _extensionController.RemoveExtension(symbol);
            }

            foreach (string symbol in snapshotInstFieldsOfSymbol.Keys)
                snapshotInstFieldsOfSymbol[symbol].Clear();

            instFiedsOfSymbol.Clear();
            snapshotInstFieldsOfSymbol.Clear();
            symbolQueue.Clear();
            pendingSymbols = null;

            base.RemoveSymbols();
        }

        /// <summary>
        /// A child of a ranking uses the instrument's own actual symbol when it is non-empty;
        /// otherwise the extension controller maps it from the ranking and the lookup symbol.
        /// </summary>
        private string GetActualRankingSymbol(string mainRanking, IInstrument baseInst)
        {
            if ((baseInst.InstData != null) &&
                (baseInst.InstData.ActualSymbol != null) &&
                (baseInst.InstData.ActualSymbol.Length > 0))
            {
                return baseInst.InstData.ActualSymbol;
            }

            return _extensionController.GetActualRankingSymbol(mainRanking, baseInst.LookupSymbol);
        }

        private string GetActualSymbol(IInstrument baseInst)
        {
            if ((baseInst.LookupSymbol == null) || (baseInst.LookupSymbol.Length == 0)) return null;
            return _extensionController.GetMainSymbol(baseInst.LookupSymbol);
        }

        /// <summary>
        /// Handles instrument events. State changes send a QUOTE status response and call
        /// ProcessSymbols, and data changes send the changed fields that are not snapshot fields.
        /// </summary>
        protected override void OnInstChanged(object sender, InstEventArgs e)
        {
            IInstrument baseInst = e.BaseInst;
            InstEventArgs.ChangedVals whatChanged = e.WhatChanged;
            if (whatChanged == InstEventArgs.ChangedVals.STATE_CHANGED)
            {
                AspenSymbolResponse response;
                #region State or data changed
                // An event with the CHART_UNAUTHORIZED message is dropped with no response and no
                // processing.
                if (e.Message == "CHART_UNAUTHORIZED") return;

                // The initial state sends nothing. Any other state sends the status, with the
                // not-found reason only for NotFound.
                if (e.State != SelreVel.Core.API.Instruments.InstState.InitialState)
                {
                    response = new AspenSymbolResponse
                    {
                        MsgType = "QUOTE",
                        Symbol = GetActualSymbol(e.BaseInst),
                        State = e.State.ToString(),
                        //Don't return error message when state is "OK"
                        ErrorMessage = e.State == InstState.NotFound ? baseInst.NotFoundReason : "",
                    };

                    if (_quoteHub != null && response.Symbol != null)
                        _quoteHub.SendDataResponseToClient(response);
                }

                switch (e.State)
                {
                    case SelreVel.Core.API.Instruments.InstState.InitialState:
                        break;
                    case InstState.OK:
                        // For an instrument with an extension symbol, a true result from
                        // SubscribeExtension ends handling, and a false result calls
                        // ProcessSymbols and returns; either way the value push below is skipped.
                        if ((baseInst.InstData != null) && (baseInst.InstData.HasExtensionSymbol))
                        {
                            if (_extensionController.SubscribeExtension(baseInst.LookupSymbol, baseInst))
                                break;
                            ProcessSymbols();
                            return;
                        }
                        else
                        {
                            ProcessSymbols();
                        }

                        if(e.State == InstState.OK && instFiedsOfSymbol.ContainsKey(baseInst.Symbol) && symbols.Contains(baseInst.Symbol))
                        {
                            // fix for product request lots of data to subscribe to market list for initial to view
                            // , this is because AspenQuote will refesh if instrument is complete in retrieved after getting the quote data. Without this code, the product will not get the data.
                            List<IQuoteField> fields = instFiedsOfSymbol[baseInst.Symbol];
                            NotifyAllWatchedFieldsInMTABAndFund(symbols[baseInst.Symbol], fields.ToArray());
                        }

                        break;
                    case InstState.NotFound:
                    // Failed and not-found symbols also call ProcessSymbols.
                    case InstState.Error:
                        ProcessSymbols();
                        break;
                }
                #endregion
            }
            else if (whatChanged == InstEventArgs.ChangedVals.DATA_CHANGED)
            {
                #region Field updated
                // Updates are ignored for instruments in the error state, without data or of
                // unknown type.
                if (baseInst.State != InstState.Error && baseInst.InstData != null && baseInst.InstData.InstType != InstrumentType.UNKNOWN)
                {
                    Dictionary<int, string> updatedDataFields = new Dictionary<int, string>();
                    string symbol = GetActualSymbol(e.BaseInst);

                    foreach (InstFieldUpdate upd in e.WhatDataChanged)
                    {
                        if (upd.InstrumentField is InstField)
                        {
                            InstField instField = (InstField)upd.InstrumentField;
                            // Fields for which IsSnapshotField is true are left out of live
                            // updates; a field id repeated in one event would make Dictionary.Add
                            // throw.
                            if (!IsSnapshotField(symbol, instField))
                            {
                                string value = ConvertAMFieldValue(upd);
                                updatedDataFields.Add(instField.Id, value);
                            }
                        }
                    }

                    if (updatedDataFields.Count > 0)
                    {
                        AspenQuoteDataResponse resp = new AspenQuoteDataResponse();
                        resp.Symbol = symbol;
                        resp.UpdatedFieldValuePairs = updatedDataFields;
                        if (_quoteHub != null && resp.Symbol != null)
                        {
                            _quoteHub.SendDataResponseToClient(resp);
                            resp.Dispose();
                        }
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Handles ranking state changes only. A PENDING state sends nothing, and any other state
        /// sends a RANKING response, with the message only for NOT_FOUND.
        /// </summary>
        protected override void OnQMacroChanged(object sender, QMacroEventArgs e)
        {
            SelreVel.Core.API.Instruments.QMacro qMacro = e.MyQMacro;
            QMacroEventArgs.ChangedVals whatChanged = e.WhatChanged;
            if (whatChanged != QMacroEventArgs.ChangedVals.STATE_CHANGED) return;

            AspenSymbolResponse response = null;

            if (e.State != QMacro.QMacroState.PENDING)
            {
                response = new AspenSymbolResponse();
                response.MsgType = "RANKING";
                response.Symbol = e.MyQMacro.Symbol;
                response.State = e.State.ToString();
                response.ErrorMessage = e.State == QMacro.QMacroState.NOT_FOUND ? e.Message : "";
            }

            if (e.State == QMacro.QMacroState.FOUND)
            {
                // Only a ranking still among the pending symbols is expanded; otherwise the FOUND
                // response goes out without a child list.
                if ((pendingSymbols != null) && (pendingSymbols.Contains(qMacro.Symbol)))
                {
                    Symbol multilegSymbol = pendingSymbols[qMacro.Symbol];
                    // response is set here because FOUND is not PENDING.
                    response.QMacroSymbolList = new List<string>();
                    // The sorted instruments are copied in order onto the pending symbol, while
                    // only children with a resolved symbol go into the response list.
                    List<IInstrument> multilegInstruments = new List<IInstrument>(e.SortedInstruments.Count);
                    foreach (var inst in e.SortedInstruments)
                    {
                        multilegInstruments.Add(inst);
                        string childInst = GetActualRankingSymbol(qMacro.Symbol, inst);
                        if (childInst != null)
                        {
                            response.QMacroSymbolList.Add(childInst);
                        }
                    }
                    multilegSymbol.InstrumentList = multilegInstruments;

                    if (response.QMacroSymbolList.Count > 0)
                    {
                        // The children are watched in add mode, not as a snapshot, and as flex
                        // real-time. The null field list becomes the symbol and description fields
                        // in ConvertToInstFields unless the extension filter replaces it, and this
                        // runs before the response is sent.
                        AddWatchingSymbols(response.QMacroSymbolList, null, false, true);
                    }
                }
            }
            else if (e.State == QMacro.QMacroState.NOT_FOUND)
            {
                // A ranking that is not found calls ProcessSymbols.
                ProcessSymbols();
            }

            if (response != null && _quoteHub != null)
                _quoteHub.SendDataResponseToClient(response);
        }
    }
}
