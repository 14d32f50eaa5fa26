/*
 * Keeps the set of quote symbols a page watches. It parses a comma-separated request into a
 * SymbolCollection and applies the set only once no symbol in it is still pending. SetSymbols
 * queues each parsed set, and ProcessSymbols moves one set at a time through pendingSymbols: it
 * applies the previous set once it has resolved, then dequeues and evaluates the next one and asks
 * the InstrumentHandler to watch its fields. Resolution arrives through OnInstChanged and
 * OnQMacroChanged, which call ProcessSymbols again. The applied state lives in symbols,
 * instruments and watchList, and failed lookups are reported as global alert events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Threading;

using SelreVel.Core.API.Instruments;

using SelreVel.Core.API.Main;
using SelreVel.Core.API.GlobalEvent;

namespace SelreVel.Quotes
{
    public class QuotePage
    {
        #region Members

        /// <summary>
        /// Created in the constructor with this page's two state-change callbacks; it finds
        /// instruments and macros and starts and ends watching them.
        /// </summary>
        protected InstrumentHandler instHandler;
        /// <summary>
        /// Parsed symbol sets waiting their turn; a non-additive request clears it, so only the
        /// latest replacement and any additive sets queued after it remain.
        /// </summary>
        protected Queue<SymbolCollection> symbolQueue = new Queue<SymbolCollection>();
        /// <summary>
        /// The set currently being resolved, or null when nothing is in flight; at most one set is
        /// held here at a time.
        /// </summary>
        protected SymbolCollection pendingSymbols;

        /// <summary>
        /// Symbols that have been applied; the Symbols getter and GetWatchedSymbol read from here,
        /// not from the pending set.
        /// </summary>
        protected SymbolCollection symbols = new SymbolCollection();
        /// <summary>
        /// AddSymbols puts the same instruments into instruments and watchList, except that
        /// watchList skips them when instHandler is null; the Instruments property exposes
        /// watchList.
        /// </summary>
        protected List<IInstrument> instruments = new List<IInstrument>();
        protected List<IInstrument> watchList = new List<IInstrument>();

        /// <summary>
        /// Fields to watch per symbol text; ProcessSymbols starts watching only symbols that have
        /// an entry here.
        /// </summary>
        protected Dictionary<string, List<IQuoteField>> instFiedsOfSymbol = new Dictionary<string, List<IQuoteField>>();
        /// <summary>
        /// Per symbol text, the ids of fields treated as snapshot fields; IsSnapshotField tests
        /// membership.
        /// </summary>
        protected Dictionary<string, Dictionary<int, IQuoteField>> snapshotInstFieldsOfSymbol = new Dictionary<string, Dictionary<int, IQuoteField>>();

        protected CoreMain coreMain;
        #endregion

        #region Constructors

        public QuotePage(CoreMain coreMain)
        {
            this.coreMain = coreMain;
            // The page's callbacks are handed over, so lookups started in ProcessSymbols report
            // back through OnInstChanged and OnQMacroChanged; the Dispatcher passed is the
            // property below, which returns null.
            instHandler = new InstrumentHandler(coreMain, new InstEventHandler(this.OnInstChanged), new QMacroEventHandler(this.OnQMacroChanged), this.Dispatcher);
        }

        public Dispatcher Dispatcher
        {
            get
            {
                return null;
            }
        }
        #endregion

        #region Methods and Properties

        public string Symbols
        {
            // Joins the applied symbols' texts with ", ", so symbols AAA and C give "AAA, C";
            // symbols that are still pending are not included.
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (Symbol symbol in symbols)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(symbol.Text);
                }
                return sb.ToString();
            }
            // Assigning parses and queues the text; the getter does not reflect it until
            // ProcessSymbols has applied the set.
            set
            {
                SetSymbols(value);
            }
        }

        /// <summary>
        /// Returns a new list of the applied symbol texts in collection order, empty when there are
        /// none.
        /// </summary>
        public List<string> GetWatchedSymbol()
        {
            List<string> result = new List<string >();
            if (symbols != null)
            {
                foreach (Symbol item in symbols)
                {
                    result.Add(item.Text);
                }
            }
            return result;
        }

        public string ExpandedSymbols
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                return sb.ToString();
            }
        }

        /// <summary>
        /// Splits the text on commas that lie outside round or square brackets. For "AAA, B(1,2),C"
        /// the pieces are "AAA", " B(1,2)" and "C": the comma inside the parentheses does not
        /// split, and the leading space is not trimmed.
        /// </summary>
        private void SetSymbols(string buf)
        {
            // Null or empty input leaves both the queue and the applied symbols untouched.
            if (buf == null || buf.Length == 0)
            {
                return;
            }

            List<string> symbolStrs = new List<string>();
            int brktCounter = 0, startPos = 0;
            // A leading comma marks the request as additive, so its symbols are added to the
            // current ones instead of replacing them.
            bool isAdd = buf[0] == ',';
            if (isAdd)
            {
                buf = buf.Substring(1);
            }

            int end = buf.Length;
            for (int i = 0; i < end; i++)
            {
                char c = buf[i];
                switch (c)
                {
                    case '(':
                    case '[':
                        {
                            brktCounter++;
                            break;
                        }

                    case ')':
                    case ']':
                        {
                            brktCounter--;
                            break;
                        }

                    case ',':
                        {
                            if (brktCounter == 0)
                            {
                                // Empty pieces, such as those between ",,", are skipped.
                                if (i > startPos)
                                {
                                    symbolStrs.Add(buf.Substring(startPos, i - startPos));
                                }
                                startPos = i + 1;
                            }
                            break;
                        }
                }
            }
            // The text after the last top-level comma becomes the final piece.
            if (startPos < end)
            {
                symbolStrs.Add(buf.Substring(startPos));
            }
            // Only the net balance is checked, so "A(B" discards the whole request while ")(" nets
            // to zero and passes.
            if (brktCounter == 0) // just in case of a mismatch, ignore
            {
                SymbolCollection newSymbols = new SymbolCollection();
                newSymbols.IsAdditive = isAdd;
                foreach (string symbolStr in symbolStrs)
                {
                    // A piece repeated within one request is added once; SymbolCollection is keyed
                    // by text and would reject the duplicate.
                    if (!newSymbols.Contains(symbolStr))
                    {
                        newSymbols.Add(new Symbol(symbolStr, instHandler));
                    }
                }
                // A replacement request drops every queued and in-flight set, additive ones
                // included, so only this request goes forward.
                if (!isAdd)
                {
                    symbolQueue.Clear();
                    pendingSymbols = null;
                }
                symbolQueue.Enqueue(newSymbols);
                // Starts evaluation at once if no set is in flight; otherwise this set waits in
                // the queue.
                ProcessSymbols();
            }
        }

        /// <summary>
        /// Merges a resolved set into the applied state, skipping symbols whose text is already
        /// present. A macro contributes every instrument in its InstrumentList and any other symbol
        /// its single Instrument, and both instrument lists stay free of duplicates.
        /// </summary>
        protected void AddSymbols(SymbolCollection newSymbols)
        {
            foreach (Symbol symbol in newSymbols)
            {
                if (!symbols.Contains(symbol.Text))
                {
                    symbols.Add(symbol);
                    if (symbol.IsQMacro)
                    {
                        foreach (IInstrument inst in symbol.InstrumentList)
                        {
                            AddInstrument(inst);
                            AddToWatchList(inst);
                        }
                    }
                    else
                    {
                        AddInstrument(symbol.Instrument);
                        AddToWatchList(symbol.Instrument);
                    }
                }
            }
        }

        /// <summary>
        /// Disposes every applied symbol, which ends any macro watching, then clears the symbols
        /// and ends watching of all instruments in the watch list.
        /// </summary>
        protected void RemoveSymbols()
        {
            foreach (Symbol symbol in symbols)
            {
                symbol.Dispose();
            }
            symbols.Clear();
            RemoveInstruments();
        }

        /// <summary>
        /// Ends watching the matching symbol's Instrument, drops it from both lists and disposes
        /// the symbol before removing it by key; an unknown text changes nothing.
        /// </summary>
        protected void RemoveSymbol(string symbolStr)
        {
            foreach (Symbol symbol in symbols)
            {
                if (symbol.Text == symbolStr)
                {
                    RemoveInstrument(symbol);
                    symbol.Dispose();
                }
            }
            symbols.Remove(symbolStr);
        }

        /// <summary>
        /// Returns a copy of the fields registered for the symbol text, or null when none are
        /// registered, which makes ProcessSymbols skip that symbol.
        /// </summary>
        protected IQuoteField[] GetFields(string symbol)
        {
            if (instFiedsOfSymbol.ContainsKey(symbol))
            {
                return instFiedsOfSymbol[symbol].ToArray();
            }
            return null;
        }

        /// <summary>
        /// True only when the symbol has a snapshot map and that map holds the field's id.
        /// </summary>
        protected bool IsSnapshotField(string symbol, InstField field)
        {
            if (snapshotInstFieldsOfSymbol.ContainsKey(symbol) && snapshotInstFieldsOfSymbol[symbol].ContainsKey(field.Id))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Advances the pipeline by one step and can be called repeatedly: while the in-flight set
        /// still has a pending symbol it does nothing. Otherwise it applies that set, then dequeues
        /// and evaluates the next one. A freshly evaluated set is applied only on a later call,
        /// which the state-change handlers make.
        /// </summary>
        protected void ProcessSymbols()
        {
            if (pendingSymbols == null || !pendingSymbols.IsPending)
            {
                if (pendingSymbols != null)
                {
                    // Not-found symbols are dropped; if none were found the set is discarded and,
                    // even for a replacement, the current symbols stay as they are.
                    if (pendingSymbols.HasNotFound)
                    {
                        SymbolCollection foundSymbols = new SymbolCollection();
                        foundSymbols.IsAdditive = pendingSymbols.IsAdditive;
                        foreach (Symbol symbol in pendingSymbols)
                        {
                            if (symbol.IsFound)
                            {
                                foundSymbols.Add(symbol);
                            }
                        }
                        pendingSymbols = foundSymbols.Count > 0 ? foundSymbols : null;
                    }
                    if (pendingSymbols != null)
                    {
                        // A replacement clears the old symbols and their watches before the new
                        // ones are added.
                        if (!pendingSymbols.IsAdditive)
                        {
                            RemoveSymbols();
                        }
                        AddSymbols(pendingSymbols);
                    }
                }

                if (symbolQueue.Count > 0)
                {
                    pendingSymbols = symbolQueue.Dequeue();
                    // Starts the lookups; their results may arrive later as state-change events.
                    pendingSymbols.Evaluate();

                    var instrumentFieldsMap = new Dictionary<IInstrument, IQuoteField[]>();

                    foreach (Symbol symbol in pendingSymbols)
                    {
                        IQuoteField[] fields = GetFields(symbol.Text);

                        // Only symbols that resolved to an instrument and have registered fields
                        // are watched here; a macro symbol's Instrument stays null, so macros are
                        // skipped.
                        if (symbol.Instrument != null && fields != null)
                        {
                            instHandler.SetFlexRealTime(symbol.Instrument, pendingSymbols.IsFlexRealTime);
                            instrumentFieldsMap.Add(symbol.Instrument, fields);

                            // Runs for each such symbol before StartWatching is called for the
                            // whole map.
                            NotifyAllWatchedFieldsInMTABAndFund(symbol, fields);
                        }
                    }

                    if (instrumentFieldsMap.Count > 0)
                    {
                        // Snapshot mode is the inverse of flex real-time; a new SymbolCollection
                        // defaults to flex real-time, so this is false unless that flag was
                        // changed.
                        bool anySnapshot = !pendingSymbols.IsFlexRealTime;
                        instHandler.StartWatching(instrumentFieldsMap, anySnapshot);
                    }
                }
                else
                {
                    // Nothing is left to evaluate, so the pipeline goes idle until SetSymbols
                    // queues another set.
                    pendingSymbols = null;
                }
            }
        }

        /// <summary>
        /// Returns an array copy, so callers cannot change the page's watch list through it.
        /// </summary>
        public IInstrument[] Instruments
        {
            get
            {
                return watchList.ToArray();
            }
        }

        private void AddInstrument(IInstrument inst)
        {
            if (!instruments.Contains(inst))
            {
                instruments.Add(inst);
            }
        }

        /// <summary>
        /// Returns at once when there is no handler, leaving the instrument only in instruments.
        /// </summary>
        private void AddToWatchList(IInstrument inst)
        {
            if (instHandler == null) return;
            if (!watchList.Contains(inst))
            {
                watchList.Add(inst);
            }
        }

        /// <summary>
        /// Does nothing without a handler; otherwise it ends watching the symbol's single
        /// Instrument and removes it from both lists.
        /// </summary>
        private void RemoveInstrument(Symbol symbol)
        {
            if (instHandler != null)
            {
                instHandler.EndWatching(symbol.Instrument);
                watchList.Remove(symbol.Instrument);
                instruments.Remove(symbol.Instrument);
            }
        }

        private void RemoveInstruments()
        {
            if (instHandler != null)
            {
                // A copy is passed so the handler gets its own list, unaffected by the Clear
                // below.
                instHandler.EndWatching(new List<IInstrument>(watchList));
            }
            watchList.Clear();
            instruments.Clear();
        }

        /// <summary>
        /// Subclasses can override this to act on a symbol's fields; the base version does nothing.
        /// </summary>
        protected virtual void NotifyAllWatchedFieldsInMTABAndFund(Symbol symInst, IQuoteField[] instFields) { }
        #endregion

        #region Event Handler

        /// <summary>
        /// Only state-change notifications (STATE_CHANGED) matter. A resolved or failed lookup may complete
        /// the pending set, so the queue is retried; failures also raise an alert.
        /// </summary>
        protected virtual void OnInstChanged(object sender, InstEventArgs e)
        {
            IInstrument inst = e.BaseInst;
            InstEventArgs.ChangedVals whatChanged = e.WhatChanged;
            switch (whatChanged)
            {
                case InstEventArgs.ChangedVals.STATE_CHANGED:
                    {
                        switch (e.State)
                        {
                            // A symbol that is still pending cannot complete the set, so nothing
                            // is retried.
                            case InstState.PENDING:
                                break;
                            case InstState.NOT_FOUND:
                                // The set is retried before the alert is raised; the instrument's
                                // NotFoundReason becomes the alert text with timeout 0.
                                ProcessSymbols();
                                ShowAlertMsg(inst.NotFoundReason, 0);
                                break;
                            case InstState.FOUND:
                            case InstState.WATCHING:
                            case InstState.STALE_DATA:
                                ProcessSymbols();
                                break;
                            default:
                                break;
                        }
                        break;
                    }
                default:
                    break;
            }
        }
        #endregion

        #region QMacro

        /// <summary>
        /// Checks the text's form only; no lookup is made.
        /// </summary>
        public bool IsQMacro(string str)
        {
            return InstrumentHandler.IsQMacroSymbol(str);
        }

        /// <summary>
        /// A ready macro in the pending set gets its sorted instruments stored on its symbol, which
        /// can end the set's pending state; a failed macro retries the queue and raises an alert
        /// with the event's message.
        /// </summary>
        protected virtual void OnQMacroChanged(object sender, QMacroEventArgs e)
        {
            QMacro qmacro = e.MyQMacro;
            QMacroEventArgs.ChangedVals whatChanged = e.WhatChanged;
            switch (whatChanged)
            {
                case QMacroEventArgs.ChangedVals.STATE_CHANGED:
                    {
                        switch (e.State)
                        {
                            case SelreVel.Core.API.Instruments.QMacro.QMacroState.FOUND:
                                // Ready events for macros not in the pending set are ignored, as
                                // are those arriving when no set is pending.
                                if (pendingSymbols != null && pendingSymbols.Contains(qmacro.Symbol))
                                {
                                    Symbol symbol = pendingSymbols[qmacro.Symbol];
                                    // Copies the sorted instruments into a new list owned by the
                                    // symbol.
                                    List<IInstrument> insts = new List<IInstrument>(e.SortedInstruments.Count);
                                    foreach (IInstrument inst in e.SortedInstruments)
                                    {
                                        insts.Add(inst);
                                    }
                                    symbol.InstrumentList = insts;
                                    ProcessSymbols();
                                }
                                break;
                            case QMacro.QMacroState.NOT_FOUND:
                                ProcessSymbols();
                                ShowAlertMsg(e.Message, 0);
                                break;
                            default:
                                break;
                        }
                        break;
                    }
            }
        }
        #endregion
        #region Update Fields

        /// <summary>
        /// Optional callback run by Update; while it is null, Update does nothing.
        /// </summary>
        public Action UpdateHandler { get; set; }

        internal void Update()
        {
            if (UpdateHandler != null)
            {
                UpdateHandler();
            }
        }
        #endregion 

        #region Alerts

        /// <summary>
        /// Raises an ALERT_MSG global event through coreMain with the given text and timeout; the
        /// handlers here pass a timeout of 0.
        /// </summary>
        internal void ShowAlertMsg(string msg, int timeout)
        {
            coreMain.GlobalEvents.RaiseEvent(GlobalEvents.EventVals.ALERT_MSG, new AlertMsgEventArgs(msg, timeout, false));
        }
        #endregion
    }
}
