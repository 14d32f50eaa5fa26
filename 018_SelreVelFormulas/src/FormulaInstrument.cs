/*
 * Turns a user formula into an instrument whose script runs once per evaluation and pushes whole
 * series through the fn host object. Initialize exposes a ScriptFunctions bound to this instance
 * as fn and defines the $ helper. Scripts call $ or fn.symb to pull instruments from the
 * InstrumentManager, and the set* functions to queue SeriesUpdates on instUpdate. Eval runs under
 * lockObj. It clears the previous run's instruments and updates, compiles on first use, publishes
 * BarCount and Output to the script, and evaluates. State and NotFoundReason are derived from the
 * instruments the last run looked up.
 */
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.TSC;
using SelreVel.Core.BaseCache.Instruments;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SelreVel.Formulas
{
    public class FormulaInstrument : IFormulaInstrument
    {
        // ############################################################
        // ############################################################
        #region STATIC MEMBERS

        private static int NextInstId = 1;

        private static FormulaScript coreScript;

        /// <summary>
        /// $ passes non-strings through unchanged, so $(x) accepts either a symbol name or an
        /// object the script already holds. Only strings reach fn.symb.
        /// </summary>
        private static String coreCode = @"function $(s) {
            return typeof s === 'string' ? fn.symb(s) : s;
        }";

        static FormulaInstrument()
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

        /// <summary>
        /// Re-published before every evaluation; keys are overwritten, so the dictionary only ever
        /// holds BarCount and Output.
        /// </summary>
        private Dictionary<String, Object> scriptObjects = new Dictionary<String, Object>();

        private List<IInstrument> instruments = new List<IInstrument>();

        private InstrumentManager instMgr;

        private InstState state;

        private InstUpdate instUpdate;

    
        /// <summary>
        /// Guards instruments, state and the update list between Eval and the State and
        /// NotFoundReason getters.
        /// </summary>
        private Object lockObj = new Object();


        #endregion



        // ############################################################
        // ############################################################
        #region CONSTRUCTORS

        public FormulaInstrument(FormulaManager formulaMgr, InstrumentManager instMgr)
        {
            this.instMgr = instMgr;
            this.instUpdate = new InstUpdate(this, null);
            // Interlocked.Increment returns the new value, so the first instance gets id 2, the
            // next 3, and ids stay distinct across threads.
            this.id = Interlocked.Increment(ref NextInstId);
            formula = new FormulaScript();
            // Initialize is handed over as the engine's setup callback. It works on the engine
            // passed to it, not on this field, which is assigned only after the FormulaEngine
            // constructor returns.
            engine = new FormulaEngine(formulaMgr, Initialize);
        }

        void Initialize(FormulaEngine engine)
        {
            // fn is bound to this instance, so script calls land in its instruments and
            // instUpdate. The core script then defines $ in the engine.
            engine.AddHostObject("fn", new ScriptFunctions(this));
            engine.Evaluate(coreScript);
        }

        #endregion

        // ############################################################
        // ############################################################
        #region PROPERTIES

        public String Code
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
            // Runs before formula.Compile, so whatever IncludeStoredFormulas adds to the engine is
            // in place when the formula compiles.
            engine.IncludeStoredFormulas();
            formula.Compile(engine);
            // A compile error marks the instrument INVALID and always alerts, whatever flag Eval
            // was given.
            if(formula.HasError)
            {
                state = InstState.INVALID;
                engine.FormulaManager.ShowAlertMsg(formula.Error, 0);
            }                
        }

        public void Evaluate()
        {
            Eval(true);        
        }

        /// <summary>
        /// The lock is held for the whole run, including script callbacks into AddInstrument and
        /// UpdateData. The getters therefore see either the previous run's instrument list or the
        /// finished new one, never a half-built one.
        /// </summary>
        public void Eval(Boolean alert)
        {
            lock (lockObj)
            {
                // Each run starts from nothing. Instruments are re-collected from the script's
                // lookups and series updates from its set* calls. State returns to default, so an
                // INVALID from an earlier run does not stick.
                instruments.Clear();
                instUpdate.SeriesUpdates.Clear();
                state = default(InstState);


                // Define output for this step.
                List<double> output = new List<double>();

                // Compile formula if needed.
                if (!formula.IsCompiled)
                {
                    Compile();
                }

                // Evaluate formula.
                int barCount = instMgr.BarCount;
                // BarCount is the smallest bar count among every instrument cached in the
                // InstrumentManager, not only this formula's, or 0 if none are cached. It is read
                // before this run's lookups, so an instrument first looked up now counts only from
                // the next run.
                scriptObjects["BarCount"] = barCount;
                scriptObjects["Output"] = output;
                engine.AddHostObjects(scriptObjects);
                try
                {
                    engine.Evaluate(formula);
                    if (formula.HasError)
                    {
                        state = InstState.INVALID;
                        // Evaluation errors alert only when alert is true, so reruns through
                        // Update stay silent while Evaluate reports them.
                        if (alert)
                        {
                            engine.FormulaManager.ShowAlertMsg(formula.Error, 0);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Engine exceptions are printed and swallowed, and state keeps whatever this
                    // run had already set.
                    Console.WriteLine(e);
                }
            }
        }
        #endregion

        // ############################################################
        // ############################################################
        #region IINSTRUMENTUPDATE IMPLEMENTATION

        public void Update(DataEventArgs e)
        {
            // Data updates rerun the formula with alerts off for evaluation errors.
            Eval(false);
        }

        #endregion

        // ############################################################
        // ############################################################
        #region PRIVATE MEMBERS

        private void UpdateData(TSCDescriptor descriptor, List<double> output)
        {
            // Each set* call appends one SeriesUpdate, so calling the same setter twice in a run
            // queues two updates for that descriptor.
            var update = new SeriesUpdate(this, descriptor, output);
            instUpdate.Add(update);
        }

        private void AddInstrument(IInstrument inst)
        {
            // Keeps instruments free of duplicates when a script looks up the same symbol more
            // than once.
            if (!instruments.Contains(inst))
            {
                instruments.Add(inst);
            }
        }

        #endregion

        // ############################################################
        // ############################################################
        #region OBJECT OVERRIDES

        public override int GetHashCode()
        {
            // Example: the first instance has id 2, so its hash code is -2.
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
            // The first five characters of the code, so "close + 1" gives "close". Code of five
            // characters or fewer is returned whole.
            get 
            {
                String code = formula.Code;
                if(code.Length > 5)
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
                // Copies the list under the lock and queries states outside it, so Eval clearing
                // the list on another thread cannot disturb the enumeration. Returns the reason
                // from the first INVALID instrument in lookup order, or an empty string.
                List<IInstrument> insts;
                lock (lockObj)
                {
                    insts = new List<IInstrument>(instruments);
                }
                foreach(IInstrument inst in insts)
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
            // A formula marked INVALID wins outright. Otherwise the first INVALID instrument makes
            // the result INVALID. ON results only when every instrument is ON or PENDING, and any
            // other mix, or no instruments at all, gives the default. Example: [ON, PENDING]
            // counts valid 1 then 2, which equals Count, so the result is ON. [ON, another
            // non-INVALID state] stops at 1 of 2 and gives the default.
            get 
            {
                List<IInstrument> insts;
                lock (lockObj)
                {
                    if (this.state == InstState.INVALID)
                    {
                        return InstState.INVALID;
                    }
                    insts = new List<IInstrument>(instruments);
                }
                InstState result = default(InstState);
                int valid = 0;
                foreach (IInstrument inst in insts)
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
                    if(result == InstState.INVALID)
                    {
                        break;
                    }
                    if(valid == insts.Count)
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
            private FormulaInstrument formula;

            public ScriptFunctions(FormulaInstrument formula)
            {
                this.formula = formula;
            }

            /// <summary>
            /// Resolves the symbol through the InstrumentManager and records its instrument for
            /// State and NotFoundReason. A failed lookup is printed and the script receives null.
            /// </summary>
            public ScriptInstrument symb(String symbol)
            {
                try
                {
                    ScriptInstrument result = formula.instMgr.GetInstrument(symbol);
                    formula.AddInstrument(result.Instrument);
                    return result;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                return null;
            }

            public void setHigh(Object obj)
            {
                setData(TSCDescriptor.HIGH, obj);
            }

            public void setLow(Object obj)
            {
                setData(TSCDescriptor.LOW, obj);
            } 

            public void setOpen(Object obj)
            {
                setData(TSCDescriptor.OPEN, obj);
            } 

            /// <summary>
            /// Close values are queued under the LAST descriptor.
            /// </summary>
            public void setClose(Object obj)
            {
                setData(TSCDescriptor.LAST, obj);
            } 

            public void setVol(Object obj)
            {
                setData(TSCDescriptor.VOLUME, obj);
            }
         
            /// <summary>
            /// A value FormulaUtils.ConvertArray cannot convert is printed, and no update is queued
            /// for that call.
            /// </summary>
            private void setData(TSCDescriptor descriptor, Object obj)
            {
                try
                {
                    formula.UpdateData(descriptor, FormulaUtils.ConvertArray(obj));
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
