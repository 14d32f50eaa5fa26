/*
 * Runs one formula study script as a chart study with a single line. Each Calculate publishes the
 * StudyCache's bar series to this study's own FormulaEngine as named host objects, then evaluates
 * the script. The script can add to the preset output list or call study.plot to replace the line
 * data. The engine's Initialize callback adds the fn function library.
 */
using System;
using System.Collections.Generic;
using Microsoft.ClearScript.V8;
using SelreVel.Studies;
using SelreVel.Windows.Media;

namespace SelreVel.Formulas
{
    public class FormulaStudy : Study
    {
        private FormulaManager formulaManager;
        private FormulaStudyScript formula;
        private FormulaEngine engine;
        private Dictionary<string, Object> scriptObjects = new Dictionary<string, Object>();

        public FormulaStudy(FormulaManager formulaManager, FormulaStudyScript formula)
        {
            this.formulaManager = formulaManager;
            if (formula == null)
                throw new ArgumentNullException();
            this.formula = formula;
            Lines.Add(new StudyLine("Frm", 1.0, ThemeColor.DeepPink, PlotType.Line));
            this.engine = new FormulaEngine(formulaManager, Initialize);
            SetProperties();
        }

        private void Initialize(FormulaEngine engine)
        {
            engine.AddHostObject("fn", new Functions());
        }

        private void SetProperties()
        {
            string name = formula.Name;
            if (Name != name && !string.IsNullOrWhiteSpace(name))
            {
                Name = name;
                // Names of six or more characters are cut to five for the label, so "Momentum"
                // shows as "Momen" while "Trend" stays whole.
                Lines[0].Label = name.Length < 6 ? name : name.Substring(0, 5);
            }
            IsOverlay = formula.Overlay;
        }


        public override void Calculate(StudyCache cache)
        {
            if (cache.CloseSeries == null)
            {
                this.Line.DataArray = null;
                return;
            }

            int length = cache.CloseSeries.Count;
            this.Line.DataArray = new List<double>(length); ;

            // Name, label and overlay are read again from the shared script whenever it reports it
            // is not compiled.
            if (!formula.IsCompiled)
            {
                SetProperties();
            }

            // scriptObjects is reused across calls, and each key is overwritten with the current
            // cache's series before AddHostObjects.
            scriptObjects["high"] = cache.HighSeries;
            scriptObjects["low"] = cache.LowSeries;
            scriptObjects["open"] = cache.OpenSeries;
            scriptObjects["close"] = cache.CloseSeries;
            scriptObjects["opInt"] = cache.OpenInterestSeries;
            scriptObjects["vol"] = cache.VolumeSeries;
            scriptObjects["midPt"] = cache.MidPointSeries;
            scriptObjects["avg"] = cache.AverageSeries;
            scriptObjects["trueHigh"] = cache.TrueHighSeries;
            scriptObjects["trueLow"] = cache.TrueLowSeries;
            scriptObjects["trueRange"] = cache.TrueRangeSeries;

            scriptObjects["barCount"] = length;
            // output is the very list just set on the line, so items the script adds to it become
            // the plotted data.
            scriptObjects["output"] = this.Line.DataArray;
            scriptObjects["study"] = new ScriptFunctions(this);
            scriptObjects["sf"] = new StudyFunctions(cache);
            engine.AddHostObjects(scriptObjects);

            engine.Evaluate(formula);
        }

        public class ScriptFunctions
        {
            FormulaStudy study;

            public ScriptFunctions(FormulaStudy study)
            {
                this.study = study;
            }

            /// <summary>
            /// plot swaps in a new list from FormulaUtils.ConvertArray, so anything already in
            /// output is dropped.
            /// </summary>
            public void plot(Object output)
            {
                study.Line.DataArray = FormulaUtils.ConvertArray(output);
            }
        }
    }
}
