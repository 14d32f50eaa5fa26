/*
 * Backs the script-side include and log functions. The engine exposes an instance as the agcore
 * host object. include evaluates a named stored script inside the same engine, and log writes
 * values to the console.
 */
using System;

namespace SelreVel.Formulas
{
    // This class provides the default most-essential functions inside the script engine's namespace (global context) 
    public class CoreFunctions
    {
        FormulaEngine engine;
        public CoreFunctions(FormulaEngine engine)
        {
            this.engine = engine;
        }

        public void include(string name)
        {
            var script = engine.FormulaManager.GetFormulaScript(name);
            // An unknown name is ignored without error.
            if (script != null)
            {
                engine.Evaluate(script);
            }
        }

        public void log(object obj)
        {
            if (obj != null)
                Console.WriteLine(obj.ToString());
        }
        /// <summary>
        /// Unlike the object overload, a null string is still passed to Console.WriteLine.
        /// </summary>
        public void log(string text)
        {
            Console.WriteLine(text);
        }
    }
}
