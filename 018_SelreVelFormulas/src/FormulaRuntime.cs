/*
 * Owns one V8 runtime from which scripts are compiled and engines are created, so a compiled
 * script can run in any engine made from it. The constructor swallows any failure to create the
 * runtime and leaves the field null.
 */
using System;

using Microsoft.ClearScript;
using Microsoft.ClearScript.V8;

namespace SelreVel.Formulas
{
    public class FormulaRuntime
    {
        V8Runtime runtime;

        public FormulaRuntime()
        {
            try
            {
                runtime = new V8Runtime();
            }
            catch
            {
                runtime = null;
            }
        }
        
        public V8Script Compile(string code)
        {
            return runtime.Compile(code);
        }

        public void Compile(FormulaScript formula)
        {
            try
            {
                // A formula that already carries an exception is not compiled again, and blank
                // code is left uncompiled without error.
                if (formula.Exception == null && 
                    !string.IsNullOrWhiteSpace(formula.Code))
                {
                    formula.Script = runtime.Compile(
                        formula.Code);
                }
            }
            catch (Exception ex)
            {
                // Errors are stored on the formula rather than thrown. Callers see the failure
                // through Exception, and because of the check above, later calls skip that
                // formula.
                formula.Exception = ex;
            }
        }

        public V8ScriptEngine GetScriptEngine()
        {
            return runtime.CreateScriptEngine(
                 V8ScriptEngineFlags.EnableDebugging | 0);
        }
        public V8ScriptEngine GetScriptEngine(bool debug)
        {
            V8ScriptEngineFlags flags = debug ? 
                V8ScriptEngineFlags.EnableDebugging : V8ScriptEngineFlags.None;
            return runtime.CreateScriptEngine(flags);
        }
    }
}
