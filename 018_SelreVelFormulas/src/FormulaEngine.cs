/*
 * Runs formula scripts in one V8 engine per instance. Construction registers the instance with its
 * FormulaManager and then builds the engine in this order: a fresh V8 engine from the shared
 * runtime, the agcore host object plus a core script that defines the global include and log, an
 * optional caller hook, and finally every formula the manager holds. Reset repeats that build, so
 * objects added afterward by AddHostObject are lost unless the hook adds them again. Compiled
 * scripts can be evaluated once, or once per price bar with the bar history exposed as High, Low,
 * Open and Close lists.
 */
using System;
using System.Collections.Generic;

using SelreVel.Core.API.Main;

using SelreVel.Studies;

using Microsoft.ClearScript;
using Microsoft.ClearScript.V8;

namespace SelreVel.Formulas
{
    public class FormulaEngine : IDisposable
    {
        FormulaManager formulaManager;
        FormulaRuntime runtime;
        V8ScriptEngine engine;
        /// <summary>
        /// Only exposed through ScriptObjects; the methods here that add host objects never read
        /// it.
        /// </summary>
        Dictionary<string, object> hostObjects = new Dictionary<string, object>();

        /// <summary>
        /// Invoked on every build after the core script and before formulas load, so the globals it
        /// adds are visible to formula top-level code.
        /// </summary>
        Action<FormulaEngine> initHandler;

        bool isDisposed;

        static FormulaScript coreScript;
        static string coreCode;


        /// <summary>
        /// The core script is compiled lazily, like any other formula, the first time an engine
        /// evaluates it; its JS wrappers forward to agcore.
        /// </summary>
        static FormulaEngine()
        {
            coreCode = 
 @"function include(lib) { agcore.include(lib); }
                                           function log(s) { agcore.log(s); }";
            coreScript = new FormulaScript() { Code = coreCode };
        }
        
        // ----------------------------------------------------

        public FormulaEngine(FormulaManager formulaManager, Action<FormulaEngine> initHandler)
        {
            this.formulaManager = formulaManager;
            this.initHandler = initHandler;

            this.runtime = formulaManager.Runtime;

            // Registration happens before Initialize, so the manager already lists this engine
            // while its formulas are being loaded.
            formulaManager.RegisterEngine(this);

            Initialize();
        }

        public void Dispose()
        {
            // The flag makes repeated Dispose calls do nothing instead of unregistering twice or
            // disposing the V8 engine again.
            if (!isDisposed)
            {
                formulaManager.UnregisterEngine(this);
                engine.Dispose();
                isDisposed = true;
            }
        }

        // ----------------------------------------------------

        void Initialize()
        {
            // On Reset the previous engine is disposed, which drops every global and host object
            // it held.
            if (engine != null)
            {
                engine.Dispose();
            }
            engine = runtime.GetScriptEngine();
            // The include and log wrappers call agcore, so it is added before any script that
            // might invoke them.
            engine.AddHostObject("agcore", new CoreFunctions(this));
            Evaluate(coreScript);

            if (initHandler != null)
            {
                initHandler(this);
            }

            // Formulas load last, so each can use include, log and any objects the hook added.
            LoadFormulas();
        }

        void LoadFormulas()
        {
            foreach (var f in formulaManager.Formulas)
            {
                Evaluate(f);
            }
        }

        internal void Reset()
        {
            Initialize();
        }

        // ----------------------------------------------------

        internal FormulaManager FormulaManager { get { return this.formulaManager; } }
        /// <summary>
        /// Returns the live dictionary rather than a copy.
        /// </summary>
        public Dictionary<string, object> ScriptObjects { get { return hostObjects; } }

        // ----------------------------------------------------

        public void AddHostObject(string name, object obj)
        {
            // Primitive CLR values (bool, the integer and floating types, char) become plain
            // script values; anything else, strings included, is exposed as a host object. A null
            // obj throws here because GetType is called first.
            if (obj.GetType().IsPrimitive)
            {
                engine.Script[name] = obj;
            }
            else
            {
                engine.AddHostObject(name, obj);
            }
        }

        public void AddHostObjects(Dictionary<string, object> hostObjects)
        {
            foreach (var hostObject in hostObjects)
            {
                var obj = hostObject.Value;
                // Null entries are skipped, unlike in the Evaluate overload that takes a
                // dictionary.
                if (obj != null)
                {
                    if (obj.GetType().IsPrimitive)
                    {
                        engine.Script[hostObject.Key] = obj;
                    }
                    else
                    {
                        engine.AddHostObject(hostObject.Key, obj);
                    }
                }
            }
        }

        // ----------------------------------------------------

        public void Compile(FormulaScript formula)
        {
            formula.Compile(runtime);
        }

        public V8Script Compile(string code)
        {
            return runtime.Compile(code);
        }

        /// <summary>
        /// Compile and evaluate formula
        /// </summary>
        /// <param name="formula"></param>
        public void Evaluate(FormulaScript formula)
        {
            // Compiles on first use. FormulaRuntime.Compile records any failure on the formula
            // instead of throwing.
            if (!formula.IsCompiled)
            {
                formula.Compile(runtime);
            }

            // Evaluation is skipped when the compile attempt left the formula uncompiled.
            if (formula.IsCompiled)
            {
                formula.Evaluate(this);
            }
        }

        public object Evaluate(V8Script script)
        {
            return engine.Evaluate(script);
        }

        /// <summary>
        /// Pushes the given values into the engine's globals before running, so they stay there
        /// afterward. Every value must be non-null because GetType is called on each.
        /// </summary>
        public void Evaluate(V8Script script, Dictionary<string, object> hostObjects)
        {
            foreach (var hostObject in hostObjects)
            {
                var obj = hostObject.Value;
                if (obj.GetType().IsPrimitive)
                {
                    engine.Script[hostObject.Key] = obj;
                }
                else
                {
                    engine.AddHostObject(hostObject.Key, obj);
                }
            }

            engine.Evaluate(script);
        }

        public IList<double> Evaluate(V8Script script, IFormulaInstrument formula)
        {
            int size = 0;
            var result = new List<double>(size);

            for (int i = 0; i < size; i++)
            {
                var value = engine.Evaluate(script);
                // V8 hands whole numbers back as int.
                if (value is double || value is int)
                {
                    result.Add(Convert.ToDouble(value));
                }
                else
                {
                    result.Add(double.NaN);
                }
            }

            return result;
        }

        public IList<double> Evaluate(V8Script script, StudyCache cache)
        {
            // High, low and open are read at the same indices as close, so each must hold at least
            // as many entries as close.
            var highArray = cache.HighSeries;
            var lowArray = cache.LowSeries;
            var openArray = cache.OpenSeries;
            var closeArray = cache.CloseSeries;

            // Without a close series the result is null, not an empty list.
            if (closeArray == null) return null;
            int size = closeArray.Count;

            var result = new List<double>(size);

            var high = new List<double>(size);
            var low = new List<double>(size);
            var open = new List<double>(size);
            var close = new List<double>(size);

            // The lists are exposed while still empty; the script sees them grow because the same
            // instances are changed on each bar.
            engine.AddHostObject("High", high);
            engine.AddHostObject("Low", low);
            engine.AddHostObject("Open", open);
            engine.AddHostObject("Close", close);

            for (int i = 0; i < size; i++)
            {
                // Inserting at the front keeps index 0 on the current bar: after bars 0, 1 and 2,
                // Close is [c2, c1, c0], so Close[1] is the previous bar.
                high.Insert(0, highArray[i]);
                low.Insert(0, lowArray[i]);
                open.Insert(0, openArray[i]);
                close.Insert(0, closeArray[i]);
                
                var value = engine.Evaluate(script);
                // V8 hands whole numbers back as int.
                if (value is double || value is int)
                {
                    result.Add(Convert.ToDouble(value));
                }
                else
                {
                    // Non-numeric results, such as undefined or a string, become NaN, so the
                    // output keeps exactly one value per bar.
                    result.Add(double.NaN);
                }
            }
            return result;
        }

        public void IncludeStoredFormulas()
        {
            // Stored formulas are evaluated into this engine in the manager's order, and Evaluate
            // skips any that fail to compile.
            foreach (var script in formulaManager.StoredFormulas)
                Evaluate(script);
        }
    }
}
