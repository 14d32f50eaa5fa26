/*
 * Chart study that compiles its Code once into a V8Script and has the FormulaEngine evaluate that
 * script against each StudyCache, using the result as its line data.
 */
using System;
using System.Collections.Generic;
using Microsoft.ClearScript.V8;
using SelreVel.Windows.Media;
using SelreVel.Studies;


namespace SelreVel.Formulas
{
    public class FormulaStudy2 : Study
    {
        private string code;
        private V8Script script;
        private FormulaEngine engine;
        private Dictionary<string, Object> scriptObjects = new Dictionary<string, Object>();

        public FormulaStudy2(FormulaManager formulaMgr)
        {
            // A null initializer is passed, unlike FormulaStudy, which adds fn through its own.
            this.engine = this.engine = new FormulaEngine(formulaMgr, null);
            this.Lines.Add(new StudyLine("Frm2", 1.0, ThemeColor.Cyan, PlotType.Line));
            this.code = "";
        }

        public string Code
        {
            get { return this.code; }
            set
            {
                this.code = value;
            }
        }

        public override void Calculate(StudyCache cache)
        {
            if (cache.CloseSeries == null)
            {
                this.Line.DataArray = null;
                return;
            }

            // Compiles only while script is null, so a Code change after a successful compile
            // takes effect only when Compile is called again; blank code leaves script null and
            // the line data unchanged.
            if (this.script == null)
            {
                Compile();
            }

            if (this.script != null)
            {
                this.Line.DataArray = this.engine.Evaluate(this.script, cache);
            }
        }

        public void Compile()
        {
            if (string.IsNullOrWhiteSpace(this.code))
            {
                return;
            }
            this.script = this.engine.Compile(this.code);
        }
    }
}
