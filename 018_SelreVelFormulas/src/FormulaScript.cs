using System;
using Microsoft.ClearScript.V8;

namespace SelreVel.Formulas
{
    /// <summary>
    /// A named piece of script code with its compiled form and the last error it raised; new code
    /// drops both, so the next evaluation compiles it again.
    /// </summary>
    public class FormulaScript
    {
        private string code = "";

        public string Name { get; set; }

        public string Code
        {
            get { return code; }
            set
            {
                code = value;
                Script = null;
                Exception = null;
            }
        }

        public V8Script Script { get; set; }

        public Exception Exception { get; set; }

        public bool IsCompiled { get { return Script != null; } }

        public bool HasError { get { return Exception != null; } }

        public string Error { get { return Exception == null ? null : Exception.Message; } }

        public void Compile(FormulaRuntime runtime)
        {
            runtime.Compile(this);
        }

        public void Compile(FormulaEngine engine)
        {
            engine.Compile(this);
        }

        /// <summary>
        /// Runs the compiled script in the engine; an error it throws is kept on the formula.
        /// </summary>
        public void Evaluate(FormulaEngine engine)
        {
            try
            {
                Exception = null;
                engine.Evaluate(Script);
            }
            catch (Exception ex)
            {
                Exception = ex;
            }
        }
    }

    /// <summary>
    /// A formula drawn as a study, over the price panel when Overlay is set.
    /// </summary>
    public class FormulaStudyScript : FormulaScript
    {
        public bool Overlay { get; set; }
    }
}
