/*
 * Resolves entered symbol text into either a macro or a single instrument through an
 * InstrumentHandler, and groups such symbols into a collection keyed by their text. Evaluate picks
 * the lookup from the text's macro form, and the state properties then read the macro's state when
 * a macro exists, otherwise the instrument's. The collection's IsPending, HasNotFound and Evaluate
 * combine these per-symbol answers into the set-level checks QuotePage uses to decide when a
 * request can be applied, while IsAdditive and IsFlexRealTime carry request options along with the
 * set.
 */
using System;
using System.Collections.Generic;
using SelreVel.Core.API.Instruments; 

using SelreVel.Core.API.GlobalEvent;
using SelreVel.Core.API.Main;

namespace SelreVel.Quotes
{
    public class Symbol : IDisposable
    {
        #region Members

        private string text;

        /// <summary>
        /// Set by Evaluate for non-macro text and left null for macros.
        /// </summary>
        private IInstrument instrument;
        private InstrumentHandler instHandler;

        /// <summary>
        /// Assigned from outside once a macro is ready; null until then, which
        /// SymbolCollection.IsPending treats as still waiting.
        /// </summary>
        private List<IInstrument> instrumentList;
        /// <summary>
        /// Set by Evaluate for macro text; whether it is null decides which state the properties
        /// read.
        /// </summary>
        private QMacro qmacro;

        #endregion

        #region Constructors

        public Symbol(string text, InstrumentHandler handler) 
        { 
            this.text = text;
            instHandler = handler;
        }

        /// <summary>
        /// Ends watching of the macro, drops the instrument reference and releases the handler. A
        /// second call does nothing because instHandler is then null, and Evaluate must not be
        /// called afterwards.
        /// </summary>
        public void Dispose()
        {
            if (instHandler != null)
            {
                if (qmacro != null)
                {
                    instHandler.EndWatchingQMacro(qmacro);
                }
                if (instrument != null)
                {
                    instrument = null;
                }
                instHandler = null;
            }
        }
        #endregion

        #region Methods

        public void Evaluate()
        {
            // The text's form alone picks the lookup, so one evaluation sets either qmacro or
            // instrument, never both.
            if (InstrumentHandler.IsQMacroSymbol(text))
            {
                qmacro = instHandler.FindQMacro(text);
            }
            else
            {
                instrument = instHandler.FindInstrument(text);
            }
        }

        public void Evaluate(bool forceFindSymbolFromServer)
        {
            if (InstrumentHandler.IsQMacroSymbol(text))
            {
                // The macro lookup passes true as FindQMacro's extra argument; instrument lookup
                // is the same as in Evaluate().
                qmacro = instHandler.FindQMacro(text, true);
            }
            else
            {
                instrument = instHandler.FindInstrument(text);
            }
        }
        #endregion

        #region Properties

        public IInstrument Instrument { get { return instrument; } }

        public List<IInstrument> InstrumentList { get { return instrumentList; } set { instrumentList = value; } }

        /// <summary>
        /// True once Evaluate has found a macro object, whatever that macro's state.
        /// </summary>
        public bool IsQMacro { get { return qmacro != null; } }

        /// <summary>
        /// FOUND, WATCHING and STALE_DATA all count as found. Calling this before Evaluate throws, because
        /// instrument is still null.
        /// </summary>
        public bool IsFound
        {
            get
            {
                if (qmacro != null) return qmacro.State == QMacro.QMacroState.FOUND;
                return (instrument.State == InstState.FOUND || instrument.State == InstState.WATCHING || instrument.State == InstState.STALE_DATA);
            }
        }

        /// <summary>
        /// Like IsFound, this reads the macro state first and throws if Evaluate has set neither
        /// the macro nor the instrument.
        /// </summary>
        public bool IsPending
        {
            get
            {
                if (qmacro != null) return qmacro.State == QMacro.QMacroState.PENDING;
                return (instrument.State == InstState.PENDING);
            }
        }

        public bool IsNotFound
        {
            get
            {
                if (qmacro != null) return qmacro.State == QMacro.QMacroState.NOT_FOUND;
                return (instrument.State == InstState.NOT_FOUND); 
            }
        }

        public QMacro QMacro { get { return qmacro; } }

        public string Text { get { return text; } }
        #endregion
    }

    /// <summary>
    /// Keyed by Symbol.Text, so Contains and the indexer take the text, and adding a second symbol
    /// with the same text throws.
    /// </summary>
    public class SymbolCollection : System.Collections.ObjectModel.KeyedCollection<string, Symbol>
    {
        #region Members

        private bool isAdditive;
        private bool isSnapshot;
        private bool isFlexRealTime; 
        #endregion

        #region Constructors

        #endregion

        #region Methods
        /// <summary>
        /// A new set is not a snapshot and is flex real-time, which ProcessSymbols turns into
        /// non-snapshot watching.
        /// </summary>
        public SymbolCollection() {
            isSnapshot = false;
            isFlexRealTime = true;
        }

        protected override string GetKeyForItem(Symbol item)
        {
            return item.Text;
        }
        #endregion

        #region Properties

        /// <summary>
        /// True as soon as any symbol reports NOT_FOUND; an empty set gives false.
        /// </summary>
        public bool HasNotFound
        {
            get
            {
                foreach (Symbol symbol in this)
                {
                    if (symbol.IsNotFound)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// A macro that is FOUND but has no InstrumentList yet still counts as pending, so the page
        /// waits for the ready event before applying the set.
        /// </summary>
        public bool IsPending
        {
            get
            {
                foreach (Symbol symbol in this )
                {
                    if ((symbol != null && symbol.IsPending) || (symbol.IsQMacro && symbol.InstrumentList == null && symbol.IsFound))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True when any symbol resolved to a macro; it only means something after Evaluate.
        /// </summary>
        public bool IsMacro
        {
            get
            {
                foreach (Symbol symbol in this)
                {
                    if (symbol != null && symbol.IsQMacro)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsAdditive
        {
            get { return isAdditive; }
            set { isAdditive = value; }
        }

        public bool IsSnapshot
        {
            get { return isSnapshot; }
            set { isSnapshot = value; }
        }

        public bool IsFlexRealTime 
        {
            get { return isFlexRealTime; }
            set { isFlexRealTime = value; }
        }

        /// <summary>
        /// Evaluates every symbol with the true argument; this is the form ProcessSymbols calls
        /// when it dequeues a set.
        /// </summary>
        public void Evaluate()
        {
            foreach (Symbol symbol in this)
            {
                symbol.Evaluate(true);
            }
        }

        public void Evaluate(bool forceSearchSymbol)
        {
            foreach (Symbol symbol in this)
            {
                symbol.Evaluate(forceSearchSymbol);
            }
        }
        #endregion
    }
}
