using System.Collections.Generic;

namespace SelreVel.Formulas
{
    /// <summary>
    /// What $(symbol) hands a FormulaInstrument3 script: the instrument's series read relative to
    /// the shared bar cursor, so [0] is the bar being evaluated and [1] the one before.
    /// </summary>
    public class ScriptInstrumentWrapper
    {
        private ScriptInstrument inst;
        private ListIndexer indexer;

        public ScriptInstrumentWrapper(ScriptInstrument inst, ListIndexer indexer)
        {
            this.inst = inst;
            this.indexer = indexer;
        }

        public int BarCount { get { return inst.BarCount; } }
        public string Symbol { get { return inst.Symbol; } }
        public FormulaList<double> High { get { return new FormulaList<double>(inst.High, indexer); } }
        public FormulaList<double> Low { get { return new FormulaList<double>(inst.Low, indexer); } }
        public FormulaList<double> Open { get { return new FormulaList<double>(inst.Open, indexer); } }
        public FormulaList<double> Close { get { return new FormulaList<double>(inst.Close, indexer); } }
        public FormulaList<double> Vol { get { return new FormulaList<double>(inst.Vol, indexer); } }
        public FormulaList<double> OpInt { get { return new FormulaList<double>(inst.OpInt, indexer); } }
    }
}
