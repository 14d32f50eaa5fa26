using System;
using System.Collections.Generic;

namespace SelreVel.Formulas
{
    /// <summary>
    /// Conversion helpers for values handed back by scripts.
    /// </summary>
    public static class FormulaUtils
    {
        public static List<double> ConvertArray(Object obj)
        {
            return FormulaManager.ConvertArray(obj);
        }
    }
}
