using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.Util;
using SelreVel.Core.BaseCache.Instruments;
using System.Reflection;
using SelreVel.Logging;

namespace SelreVel.Core.API.Instruments
{
    /// <summary>
    /// <para>
    /// The Q Server's basic conceptual unit of work is a "QMacro". It is a set of instruments
    /// that are subscribed to together. The QMacro type is really only visible through the QApi.
    /// Macro strings that do NOT have the prefixes "@"/"!"/"#" (see the QMacroString class in core)
    /// will be wrapped in a QMacro object when the client asks for an instrument (macro, in my
    /// earlier line of API evolution terms).
    /// </para>
    /// <para>
    /// This object can be queried to find out if quotes for a given client-specified macro string were
    /// found, whether the the quotes are "real"-time, have options, etc.
    /// The (expected to be rare) disappearance of instruments or the (expected to be not quite as rare)
    /// addition or instruments can also be performed - if the client registered an instrument
    /// handler on this object.
    /// </para>
    /// 
    /// </summary>
    public class QMacro : IAspenDisposable, IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

        /// <summary>
        /// Starts at 1 and is incremented before use, so the first id is 2. Interlocked keeps ids
        /// unique across threads.
        /// </summary>
        private static int NextQMacroId = 1;

        // Field widths of the QMacros request (QMacrosRqst): all-symbols, option-list and sort mode, 2 bytes each.
        internal const int ALLS_LEN = 2;
        internal const int OPTLIST_LEN = 2;
        internal const int SORT_LEN = 2;

        /// <summary>Possibles states of a QMacro</summary>
        public enum QMacroState { 
            /// <summary>Pending</summary>
            PENDING,
            /// <summary>Found</summary>
            FOUND, 
            /// <summary>Not found</summary>
            NOT_FOUND 
        }

        /// <summary>
        /// These markers mark XStat symbols wherever they occur in the symbol.
        /// </summary>
        private const string Gainers_str = "@GAINERS";
        private const string Losers_str = "@LOSERS";
        private const string Active_str = "@ACTIVE";

        private bool isXStat; // do we contain xstat
        private CoreMain coreMain;
        private int id;
        private String symbol;
        private QMacroState foundState;
        /// <summary>
        /// Holds the last list passed to ReplaceInstruments; that list is kept by reference, not
        /// copied.
        /// </summary>
        private List<IInstrument> instrumentArray;
        /// <summary>
        /// Null until the first handler is added. SendEvent, PresumeRealTime and ToString treat
        /// null as no handlers.
        /// </summary>
        private List<InstrumentHandlerI> instrumentHandlers;

        private bool isDisposed = false;

        /// <summary>
        /// Construct this QMacro by specifying its full symbol macro string.
        /// </summary>
        internal QMacro(CoreMain coreMain, String symbol)
        {
            this.coreMain = coreMain;
            // Ids are unique only within this process and give QMacro its identity for Equals and
            // GetHashCode.
            this.id = Interlocked.Increment(ref NextQMacroId);
            this.symbol = symbol;

            this.instrumentArray = new List<IInstrument>();

            this.foundState = QMacroState.PENDING;

            this.isXStat = IsXStatSymbol(symbol);
        }

        /// <summary>
        /// does symbol represent XStat data
        /// </summary>
        public static bool IsXStatSymbol(string symbol)
        {
            // A marker at index 0 counts too, so a symbol that starts with "@GAINERS" is XStat. A
            // null symbol throws.
            if ( symbol.ToUpper().IndexOf(Gainers_str) >= 0 ||
                symbol.ToUpper().IndexOf(Losers_str) >= 0 ||
                symbol.ToUpper().IndexOf(Active_str) >= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handlers are not called directly here; each delegate is enqueued on CoreDQ. A null
        /// handler means broadcast to every registered handler.
        /// </summary>
        private void SendEvent(QMacroEventArgs args,InstrumentHandlerI specifiedHandler)
        {
            if (specifiedHandler == null)
            {
                foreach (InstrumentHandlerI instHandler in this.instrumentHandlers ?? new List<InstrumentHandlerI>())
                {
                    coreMain.CoreDQ.Enqueue(instHandler.QMacroChangedDelegate, this, args);
                }
            }
            else
            {
                coreMain.CoreDQ.Enqueue(specifiedHandler.QMacroChangedDelegate, this, args);
            }
        }

        /// <summary>
        /// Each list is scanned once per item, so the cost is O(n*m). Matching uses Equals on the
        /// instruments.
        /// </summary>
        private void NotifyInstrumentHandlers(List<IInstrument> instruments, InstrumentHandlerI specifiedHandler)
        {
            List<IInstrument> addedInstruments = new List<IInstrument>();
            List<IInstrument> deletedInstruments = new List<IInstrument>();

            // this logic is the straightforward way of computing set differences.

            foreach (Instrument inst in instruments)
            {
                if (!this.instrumentArray.Contains(inst))
                {
                    addedInstruments.Add(inst);
                }
            }

            foreach (Instrument inst in this.instrumentArray)
            {
                if (!instruments.Contains(inst))
                {
                    deletedInstruments.Add(inst);
                }
            }

            // A diff is sent as STATE_CHANGED, carrying the new full list along with the added and
            // removed items.
            QMacroEventArgs args = null;
            args = new QMacroEventArgs(QMacroEventArgs.ChangedVals.STATE_CHANGED, 
                this.State,
                this, "New Instruments", instruments, addedInstruments,
                deletedInstruments);

            // Called before instrumentArray is replaced, so the diff is taken against the old
            // list.
            SendEvent(args, specifiedHandler);
        }

        internal void SetNotFound(string msg)
        {
            this.foundState = QMacroState.NOT_FOUND;

            QMacroEventArgs args = new QMacroEventArgs(QMacroEventArgs.ChangedVals.STATE_CHANGED, 
                this.foundState,
                this, msg);

            // Sends to every handler; nothing is sent if none were ever added.
            SendEvent(args, null);
        }

        internal void SetPendingRetry(string msg)
        {
            this.foundState = QMacroState.PENDING;

            // Unlike SetNotFound, this is tagged DATA_CHANGED even though only the state moves
            // back to PENDING.
            QMacroEventArgs args = new QMacroEventArgs(QMacroEventArgs.ChangedVals.DATA_CHANGED,
                this.foundState,
                this, msg);

            SendEvent(args, null);
        }

        internal void ReplaceInstruments(List<IInstrument> instruments)
        {
            this.foundState = QMacroState.FOUND;

            // The check skips the diff when no handlers are registered; the list is still
            // replaced.
            if (this.anyInstrumentHandlers)
            {
                NotifyInstrumentHandlers(instruments, null);
            }

            // The new list must be assigned after the notification, or the diff would compare the
            // list with itself and come out empty.
            this.instrumentArray = instruments;
        }

        internal void AddInstrumentHandler(InstrumentHandler instHandler)
        {
            if (this.instrumentHandlers == null)
            {
                this.instrumentHandlers = new List<InstrumentHandlerI>();
            }

            // Contains uses the handler's Equals, so a handler that is equal to one already
            // registered is not added again.
            if (!this.instrumentHandlers.Contains(instHandler)) // no duplicates possible
            {
                this.instrumentHandlers.Add(instHandler);
            }

        }

        internal bool RemoveInstrumentHandler(InstrumentHandler instHandler)
        {
            if (this.instrumentHandlers == null)
            {
                return false;
            }

            int index = this.instrumentHandlers.IndexOf(instHandler);

            if (index >= 0)
            {
                // Removing the last handler leaves an empty list rather than null, so later
                // broadcasts enqueue nothing.
                this.instrumentHandlers.RemoveAt(index);
            }

            return (index >= 0);
        }

        //----------------------------------------------------------------------
        // Public methods
        //----------------------------------------------------------------------

        /// <summary>
        /// does the macro contribute options instruments
        /// </summary>
        public bool HasOptions
        {
            get
            {
                // Every instrument must be a BaseInst, or the cast below throws.
                if (this.instrumentArray.Count == 0)
                {
                    return false;
                }

                foreach (IInstrument inst in this.instrumentArray)
                {
                    if (((BaseInst)inst).InstData.InstType.IsOpt)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        //----------------------------------------------------------------------
        // Public properties
        //----------------------------------------------------------------------

        /// <summary>
        /// whether the instruments are XStat
        /// </summary>
        public bool IsXStat
        {
            get
            {
                return this.isXStat;
            }
        }

        #region internal methods and properties

        private bool anyInstrumentHandlers
        {
            get
            {
                return this.instrumentHandlers != null && this.instrumentHandlers.Count > 0;
            }
        }
        
        /// <summary>
        /// presume the instruments are real time
        /// </summary>
        public bool PresumeRealTime
        {
            get
            {
                // Returns false if no handler was ever added.
                foreach (InstrumentHandlerI instHandler in this.instrumentHandlers ?? new List<InstrumentHandlerI>())
                {
                    if (instHandler.PresumeRealTime())
                    {
                        return true;
                    }
                }

                return false;
            }
        }
        /// <summary>This QMacro's client-scoped unique integer id.</summary>
        public int Id
        {
            get
            {
                return this.id;
            }
        }

        /// <summary>This QMacro's client-specified symbol string.</summary>
        public String Symbol
        {
            get
            {
                return this.symbol;
            }
        }

        /// <summary>This QMacro's server-maintained state.</summary>
        public QMacroState State
        {
            get
            {
                return this.foundState;
            }
        }

        /// <summary>This QMacro's list of quotes.</summary>
        internal List<IInstrument> Instruments
        {
            get
            {
                return this.instrumentArray;
            }
        }

        internal List<InstrumentHandlerI> InstrumentHandlers
        {
            get
            {
                return this.instrumentHandlers;
            }
        }

        #endregion

        /// <summary>
        /// A string containing a snapshot of this object's basic state - does NOT include the instruments.
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            // Reports zero handlers if no handler was ever added.
            StringBuilder sb = new StringBuilder("QMacro " + this.id + ", sym:" + this.symbol + ", state:" + this.foundState + 
                ", numInstHandlers:" + (this.instrumentHandlers == null ? 0 : this.instrumentHandlers.Count) + ", numInsts:" + this.instrumentArray.Count);

            return sb.ToString();
        }

        /// <summary>
        /// A string containing a snapshot of this object's state - which INCLUDES the instruments.
        /// </summary>
        /// <returns></returns>
        public String ToFullString()
        {
            StringBuilder sb = new StringBuilder(this.ToString());

            // Casts each item to Instrument; any other IInstrument implementation throws.
            foreach (Instrument inst in this.instrumentArray)
            {
                sb.Append(", " + inst.Symbol);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns whether the object is the same as 'this' instance.
        /// </summary>
        /// <param name="o">Object</param>
        /// <returns></returns>
        public override bool Equals(Object o)
        {
            QMacro rhs = o as QMacro;

            if (rhs == null)
            {
                return false;
            }

            // Identity is the id alone; two macros with the same symbol are still different.
            return (this.id == rhs.id);
        }

        /// <summary>
        /// Returns the object's hash code.
        /// </summary>
        public override int GetHashCode()
        {

            return this.id;
        }


        /// <summary>
        /// IAspenDisposable - provides an explicit isDispose check (see to End).
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                return this.isDisposed;
            }
        }

        /// <summary>
        /// IAspenDisposable - provides an explicit isDispose check (see to End).
        /// </summary>
        public void Dispose()
        {
            // Only sets the flag; handlers and instruments are not released and events can still
            // be sent.
            isDisposed = true;
        }

    }


    /// <summary>
    /// This is the argument to the instrument handlers when something (state or instrument changes) with the 
    /// macro occurs
    /// </summary>
    public class QMacroEventArgs
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// One shared empty list stands in for every null argument; a listener that adds to it
        /// changes it for all other events.
        /// </summary>
        private static readonly List<IInstrument> EmptyList = new List<IInstrument>(0);

        /// <summary>How we classify the change that occurred.</summary>
        public enum ChangedVals { 
            /// <summary>Instrument STATE changed</summary>
            STATE_CHANGED, 
            /// <summary>Instrument DATA changed</summary>
            DATA_CHANGED 
        }

        private ChangedVals whatChanged;
        private QMacro qMacro;
        private String message;
        private QMacro.QMacroState state;
        private List<IInstrument> sortedInstruments;
        private List<IInstrument> addedInstruments;
        private List<IInstrument> deletedInstruments;

        internal QMacroEventArgs(ChangedVals whatChanged, QMacro.QMacroState state, 
            QMacro qMacro, String message,
            List<IInstrument> sortedInstruments, List<IInstrument> addedInstruments, List<IInstrument> deletedInstruments)
        {
            this.whatChanged = whatChanged;
            this.state = state;
            this.qMacro = qMacro;
            this.message = message;

            // Null lists are replaced so that listeners and ToString can read Count without
            // checking for null.
            if (sortedInstruments == null)
            {
                this.sortedInstruments = EmptyList;
            }
            else
            {
                this.sortedInstruments = sortedInstruments;
            }

            if (addedInstruments == null)
            {
                this.addedInstruments = EmptyList;
            }
            else
            {
                this.addedInstruments = addedInstruments;
            }

            if (deletedInstruments == null)
            {
                this.deletedInstruments = EmptyList;
            }
            else
            {
                this.deletedInstruments = deletedInstruments;
            }

            // Building the string is skipped unless debug logging is on. qMacro.ToString is
            // reached from here.
            if (log.IsDebugEnabled)
            {
                log.Debug(ToString());
            }
        }

        internal QMacroEventArgs(ChangedVals whatChanged, QMacro.QMacroState state,
            QMacro qMacro, String message)
            : this(whatChanged, state, qMacro, message, null, null, null)
        {
            // no instruments passed
        }

        //----------------------------------------------------------------------
        // Public properties
        //----------------------------------------------------------------------

        /// <summary>
        /// State of the QMacro
        /// </summary>
        public QMacro.QMacroState State
        {
            get
            {
                return this.state;
            }
        }

        /// <summary>
        /// The QMacro the event changed.
        /// </summary>
        public QMacro MyQMacro
        {
            get
            {
                return this.qMacro;
            }
        }

        /// <summary>
        /// return the changed values to the instruments in the qmacro
        /// </summary>
        public ChangedVals WhatChanged
        {
            get
            {
                return this.whatChanged;
            }
        }

        /// <summary>
        /// return any messages sent from the Q server with respect to the qmacro request
        /// </summary>
        public String Message
        {
            get
            {
                return this.message;
            }
        }

        /// <summary>
        /// Returns the instruments (sorted based on its variation) in the QMacro.
        /// This collection might be empty.
        /// </summary>
        public List<IInstrument> SortedInstruments
        {
            get
            {
                return this.sortedInstruments;
            }
        }

        /// <summary>
        /// Lists of all added instruments as part of changed data 
        /// </summary>
        public List<IInstrument> AddedInstruments
        {
            get
            {
                return this.addedInstruments;
            }
        }

        /// <summary>
        /// Lists of all deleted instruments as part of changed data
        /// </summary>
        public List<IInstrument> DeletedInstruments
        {
            get
            {
                return this.deletedInstruments;
            }
        }

        /// <summary>
        /// A string containing state information about this object.
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            StringBuilder str = new StringBuilder("QMacroEventArgs, " + this.whatChanged + ", " + this.state +
                             (this.qMacro == null ? "" : ", [qMacro " + this.qMacro + "]") + 
                            ", sortedCount:" + this.sortedInstruments.Count + ", deletedCount:" + this.deletedInstruments.Count +
                            ", addedCount:" + this.addedInstruments.Count);
            // The message is left out when it is null or empty.
            if (this.message != null && this.message.Length > 0)
            {
                str.Append(", msg=" + this.message);
            }


            return str.ToString();
        }
    }
}
