/*
 * Static helpers for creating formulas from an id and a label. The two-argument CreateFormula
 * forwards with an empty code string. The full overload rejects a null id or label with
 * ArgumentNullException before doing anything else.
 */
using System;

using SelreVel.Core.API.Main;

using SelreVel.Studies;

using Microsoft.ClearScript;
using Microsoft.ClearScript.V8;

namespace SelreVel.Formulas
{
    public static class FormulaFactory
    {
        public static Formula CreateFormula(string id, string label)
        {
            return CreateFormula(id, label, string.Empty);
        }
        public static Formula CreateFormula(string id, string label, string code)
        {
            if (id == null) throw new ArgumentNullException("id");
            if (label == null) throw new ArgumentNullException("label");

            return null;
        }

        public static bool CheckFormulaName(string id)
        {
            return true;
        }
    }
}
