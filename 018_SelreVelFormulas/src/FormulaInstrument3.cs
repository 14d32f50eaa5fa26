/*
 * Runs a formula once per bar rather than once per series. Each script pass yields one value, and
 * the passes together form a single LAST series published through instUpdate. $ routes every call
 * to fn.symb, which returns a ScriptInstrumentWrapper cached per symbol and tied to a shared
 * ListIndexer; each lookup lowers barCount to that instrument's bar count. Evaluate resets the
 * indexer, caches and state, then repeats three steps: run the script, record its number, advance
 * the indexer. The loop ends after the smallest looked-up bar count of passes, on a script error,
 * or after one pass if no instrument was looked up.
 */
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.TSC;
using SelreVel.Core.BaseCache.Instruments;
using Microsoft.ClearScript;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SelreVel.Formulas
{
    public class FormulaInstrument3 : IFormulaInstrument
    {
        // ############################################################
        // ############################################################
        #region STATIC MEMBERS

        private static int NextInstId = 1;

        private static FormulaScript coreScript;

        /// <summary>
        /// $ forwards its argument straight to fn.symb, so every call in every pass goes through
        /// GetInstrument and its barCount and instLookup bookkeeping.
        /// </summary>
        private static string coreCode = @"function $(s) {
            return fn.symb(s);
        }";

        static FormulaInstrument3()
        {
            coreScript = new FormulaScript();
            coreScript.Code = coreCode;
        }

        #endregion

        // ############################################################
        // ############################################################
        #region DATA MEMBERS

        private int id;

        private FormulaScript formula;

        private FormulaEngine engine;

        private List<IInstrument> instruments = new List<IInstrument>();

        /// <summary>
        /// Keyed by the symbol string as the script wrote it and cleared at each Evaluate. A symbol
        /// used on every pass is therefore resolved through the InstrumentManager once per
        /// Evaluate.
        /// </summary>
        private Dictionary<string, ScriptInstrumentWrapper> instrumentList = new Dictionary<string, ScriptInstrumentWrapper>();

        private Dictionary<string, Object> scriptObjects = new Dictionary<string, Object>();

        private InstrumentManager instMgr;

        private InstState state;

        private InstUpdate instUpdate;

        /// <summary>
        /// Shared by every wrapper this instance creates, so one Increment moves all instruments to
        /// the next bar together.
        /// </summary>
        ListIndexer indexer;

        /// <summary>
        /// Smallest bar count among instruments looked up in the current Evaluate. It starts at
        /// int.MaxValue each run and only goes down.
        /// </summary>
        int barCount;

        /// <summary>
        /// Set by GetInstrument. False after a pass means the script used no instrument, and the
        /// loop stops after that single value.
        /// </summary>
        bool instLookup;

        #endregion
        
        // ############################################################
        // ############################################################
        #region CONSTRUCTORS

        public FormulaInstrument3(FormulaManager formulaMgr, InstrumentManager instMgr)
        {
            this.instMgr = instMgr;
            this.instUpdate = new InstUpdate(this, null);
            this.indexer = new ListIndexer();
            this.id = Interlocked.Increment(ref NextInstId);
            formula = new FormulaScript();
            engine = new FormulaEngine(formulaMgr, Initialize);
        }

        void Initialize(FormulaEngine engine)
        {
            engine.AddHostObject("fn", new ScriptFunctions(this));
            engine.Evaluate(coreScript);
        }

        #endregion

        // ############################################################
        // ############################################################
        #region PROPERTIES

        public string Code
        {
            get { return formula.Code; }
            set { formula.Code = value; }
        }

        public IList<IInstrument> Instruments
        {
            get { return instruments; }
        }

        // ############################################################
        // ############################################################
        #region IPRIVATEINSTRUMENT IMPLEMENTATION

        public InstUpdate InstUpdate
        {
            get { return instUpdate; }
        }
        #endregion

        #endregion

        // ############################################################
        // ############################################################
        #region MEMBERS

        public void Compile()
        {
            engine.IncludeStoredFormulas();
            formula.Compile(engine);
            if (formula.HasError)
            {
                state = InstState.INVALID;
                engine.FormulaManager.ShowAlertMsg(formula.Error, 0);
            }                
        }

        public void Evaluate()
        {
            // Reset first, so the first pass reads every instrument at the indexer's start and no
            // barCount or lookup flag carries over from a previous run.
            instLookup = false;
            indexer.Reset();
            
            instrumentList.Clear();
            instruments.Clear();
            instUpdate.SeriesUpdates.Clear();
            state = default(InstState);

            List<double> output = new List<double>();
            if (!formula.IsCompiled)
            {
                Compile();
            }

            // When compilation did not succeed, nothing runs and nothing is published, leaving the
            // cleared lists and updates empty.
            if (!formula.IsCompiled)
            {
                return;
            }

            try
            {                
                // Example: instruments with 120 and 100 bars lower barCount to 100 during pass 0,
                // giving 100 passes and 100 values. An instrument with 0 bars still yields one
                // value, because barCount drops only after the check for pass 0 has passed.
                barCount = int.MaxValue;
                // Exclusive bound, so once barCount is lowered to N the script runs N times,
                // indices 0 through N-1.
                for (int i = 0; i < barCount; i++)
                {
                    Object result = engine.Evaluate(formula.Script);
                    // Any non-numeric result, including undefined or null, becomes NaN so output
                    // keeps one entry per pass; V8 hands whole numbers back as int.
                    if (result is double || result is int)
                    {
                        output.Add(Convert.ToDouble(result));
                    }
                    else
                    {
                        output.Add(Double.NaN);
                    }
                    // An error ends the loop after that pass's entry is recorded. The values
                    // collected so far are still published below before the instrument is marked
                    // INVALID.
                    if(formula.HasError)
                    {
                        break;
                    }
                    if(!instLookup)
                    {
                        break;
                    }
                    // Moves every wrapper to the next bar for the following pass.
                    indexer.Increment();
                }
                // Queues one LAST series update carrying one value per pass.
                UpdateData(output);
                
                if (formula.HasError)
                {
                    state = InstState.INVALID;
                    engine.FormulaManager.ShowAlertMsg(formula.Error, 0);
                }
            }
            catch (Exception e)
            {
                // An exception inside the loop skips UpdateData, so nothing is queued for that
                // run; the exception is printed and swallowed.
                Console.WriteLine(e);
            }
        }

        #endregion

        // ############################################################
        // ############################################################
        #region IINSTRUMENTUPDATE IMPLEMENTATION

        public void Update(DataEventArgs e)
        {
            // Each data update reruns the full pass loop, alerts included.
            Evaluate();
        }

        #endregion

        // ############################################################
        // ############################################################
        #region PRIVATE MEMBERS

        private void UpdateData(List<double> output)
        {
            var update = new SeriesUpdate(this, TSCDescriptor.LAST, output);
            instUpdate.Add(update);
        }

        /// <summary>
        /// Repeated lookups of a symbol within one Evaluate reuse the cached wrapper. The
        /// instrument is added to instruments only on the first lookup. Every call, cached or not,
        /// still applies the bar-count minimum and sets instLookup. If instMgr.GetInstrument
        /// throws, nothing is cached and the exception reaches symb.
        /// </summary>
        private ScriptInstrumentWrapper GetInstrument(string symbol)
        {
            ScriptInstrumentWrapper scriptInst;
            if (!instrumentList.TryGetValue(symbol, out scriptInst))
            {
                ScriptInstrument si = instMgr.GetInstrument(symbol);
                scriptInst = new ScriptInstrumentWrapper(si, indexer);
                instrumentList.Add(symbol, scriptInst);
                instruments.Add(si.Instrument);
            }

            // Example: after one instrument with 250 bars, a second with 180 lowers barCount to
            // 180, and looking up the first again leaves it at 180.
            int instbc = scriptInst.BarCount;
            if (instbc < barCount)
            {
                barCount = instbc;
            }
            instLookup = true; // Flag to indicate at least one instrument was looked up.
            return scriptInst;
        }

        #endregion

        // ############################################################
        // ############################################################
        #region OBJECT OVERRIDES

        public override int GetHashCode()
        {
            return -id;
        }

        #endregion

        // ############################################################
        // ############################################################
        #region IINSTRUMENT IMPLEMENTATION

        public int Id
        {
            get { return id; }
        }

        public String LookupSymbol
        {
            get { return formula.Code; }
        }

        public String Symbol
        {
            get
            {
                String code = formula.Code;
                if (code.Length > 5)
                {
                    return code.Substring(0, 5);
                }
                return code;
            }
        }

        public String Description
        {
            get { return formula.Code; }
        }

        public String NotFoundReason
        {
            get 
            {
                // Iterates instruments directly, without a lock. Returns the first INVALID
                // instrument's reason in lookup order, or an empty string.
                foreach (IInstrument inst in instruments)
                {
                    if (inst.State == InstState.INVALID)
                    {
                        return inst.NotFoundReason;
                    }
                }
                return String.Empty; 
            }
        }

        public InstState State
        {
            // A formula that failed is INVALID; otherwise INVALID wins at the first invalid
            // instrument; ON only when every instrument is ON, LOADING or PENDING; otherwise the
            // default. With no instruments the default is returned.
            get
            {
                if (this.state == InstState.INVALID)
                {
                    return InstState.INVALID;
                }
                InstState result = default(InstState);
                int valid = 0;
                foreach (IInstrument inst in instruments)
                {
                    InstState state = inst.State;
                    switch (state)
                    {
                        case InstState.INVALID:
                            {
                                result = InstState.INVALID;
                                break;
                            }
                        case InstState.ON:
                        case InstState.PENDING:
                            {
                                valid++;
                                break;
                            }
                    }
                    if (result == InstState.INVALID)
                    {
                        break;
                    }
                    // Example: with [ON, PENDING], valid reaches 2 on the second instrument and
                    // matches Count, so the result is ON. With [ON, another non-INVALID state],
                    // valid stops at 1 of 2 and the default is returned.
                    if (valid == instruments.Count)
                    {
                        result = InstState.ON;
                    }
                }
                return result;
            }
        }

        #endregion

        // ############################################################
        // ############################################################
        #region IINSTRUMENTPRIVATE IMPLEMENTATION

        public InstrumentData InstData
        {
            get { return null; }
        }

        #endregion

        // ############################################################
        // ############################################################
        #region IASPENDISPOSABLE IMPLEMENTATION

        public Boolean IsDisposed
        {
            get { return false; }
        }

        public void Dispose()
        {
            
        }
        #endregion

        // ############################################################
        // ############################################################
        #region SCRIPT FUNCTIONS

        

        public class ScriptFunctions
        {
            private FormulaInstrument3 formula;

            public ScriptFunctions(FormulaInstrument3 formula)
            {
                this.formula = formula;
            }

            /// <summary>
            /// A failed lookup prints the exception and gives the script null.
            /// </summary>
            public ScriptInstrumentWrapper symb(string symbol)
            {
                try
                {
                    return formula.GetInstrument(symbol);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                return null;
            }

            /// <summary>
            /// Reads any script array through dynamic length and index access and queues it as an
            /// extra LAST series update, beside the one Evaluate publishes. If an element cannot
            /// convert to double, the exception is caught and the whole plot is dropped.
            /// </summary>
            public void plot(Object obj)
            {
                try
                {
                    dynamic array = obj;
                    int len = array.length;
                    var data = new List<double>(len);
                    for (var i = 0; i < len; i++)
                    {
                        data.Add(array[i]);
                    }
                    formula.UpdateData(data);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        #endregion
    }
}
